// The library's one short example: what a download tool does with the links it is given.
using System;
using System.Collections.Generic;
using System.Data;
using AppNetworkUtility;
using Sqlite;
using static AppNetworkUtility.NetworkUrl;

// With no links there is nothing to do, so it prints the usage line and stops.
if (args.Length == 0)
{
    Console.WriteLine("usage: dotnet run --project example -- LINK...");
    return;
}
// With no path, SqliteCore uses the Backups file in the Record folder, which persists between
// runs; this is why the table is created only if missing.
SqliteCore db = new SqliteCore();
db.ExecuteNonQuery("create table if not exists links (url text, kind text)");
foreach (string url in args)
{
    UrlType kind = GetUrlType(url);
    // Only the three protocol kinds are unwrapped; any other link is used as given.
    string real = kind switch
    {
        UrlType.Thunder => UrlProtocolToReal.ThunderToReal(url),
        UrlType.Flashget => UrlProtocolToReal.FlashgetToReal(url),
        UrlType.QQdl => UrlProtocolToReal.QQdlToReal(url),
        _ => url
    };
    Console.WriteLine($"{url}\n  kind: {kind}");
    if (real != url)
        Console.WriteLine($"  real link: {real}");
    // The file name and the reachability check both use the unwrapped link, not the wrapped one.
    Console.WriteLine($"  file name: {GetUrlFilename(real)}\n  reachable: {NetworkRequest.GetUrlAvailable(real)}");
    // The original link and its kind name are stored through bound parameters.
    db.ExecuteNonQuery("insert into links (url, kind) values (@url, @kind)", new Dictionary<string, string> { ["url"] = url, ["kind"] = kind.ToString() });
}
int pagecount = 0;
// ExecutePager fills pagecount through ref; page 1 holds up to 10 unfiltered rows, newest first,
// and carries the personid column the pager adds.
DataTable page = db.ExecutePager(ref pagecount, 1, 10, null, "links").Tables[0];
Console.WriteLine($"kept links, newest first, page 1 of {pagecount}:");
foreach (DataRow row in page.Rows)
    Console.WriteLine($"  {row["personid"]} {row["kind"]} {row["url"]}");
Console.WriteLine($"public IP: {NetworkIP.PublicIP} ({NetworkIP.PublicIPLocation})");
