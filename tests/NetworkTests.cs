/*
 * Exercises the network helpers against servers the tests start themselves on loopback ports.
 * Serve runs an HttpListener in a background task that answers requests one after another, and
 * FreePort picks a port. A port taken from FreePort and never listened on serves as a refused
 * address. The public-IP test starts a separate echo assembly and routes default web requests
 * through it. The place test reaches a non-public lookup helper by reflection.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AppNetworkUtility;
using Xunit;

public class NetworkTests
{
    static int FreePort()
    {
        // Binding port 0 lets the operating system choose an unused port; the listener is stopped
        // at once so the port can be given to another listener or left closed.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // Serves /gbk, a page in GBK whose charset stands only in its meta tag, and 404 for the rest.
    static string Serve()
    {
        // HttpListener prefixes must end with a slash, and the returned url keeps it, so callers
        // append only the path.
        string url = $"http://127.0.0.1:{FreePort()}/";
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        // The body bytes are not ASCII and the response header names no charset, so a correct
        // decode has to come from the meta tag.
        byte[] page = Encoding.ASCII.GetBytes("<html><head><meta charset=\"gbk\"></head><body>")
            .Concat(new byte[] { 0xD6, 0xD0, 0xCE, 0xC4 }).Concat(Encoding.ASCII.GetBytes("</body></html>")).ToArray();
        Task.Run(() =>
        {
            // Loops for the life of the test process, handling one request at a time; each
            // response is closed so the client sees it end.
            while (true)
            {
                var context = listener.GetContext();
                if (context.Request.Url.AbsolutePath == "/gbk")
                {
                    context.Response.ContentType = "text/html";
                    context.Response.OutputStream.Write(page);
                }
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
            }
        });
        return url;
    }

    [Fact]
    public void TryWebClientDecodesByMetaCharsetOrReturnsTheError()
    {
        string url = Serve();
        Assert.Contains("<body>中文</body>", NetworkRequest.TryWebClient(url + "gbk"));
        // Nothing listens on a fresh port, so the call is expected to return an error text
        // containing "refused" rather than throw.
        Assert.Contains("refused", NetworkRequest.TryWebClient($"http://127.0.0.1:{FreePort()}/"), StringComparison.OrdinalIgnoreCase);
    }

    [Fact]
    public void GetUrlAvailableOnlyForAnAnsweredPage()
    {
        string url = Serve();
        Assert.True(NetworkRequest.GetUrlAvailable(url + "gbk"));
        Assert.False(NetworkRequest.GetUrlAvailable(url + "missing"));
        // Nothing listens on this port, so the check must report false; the second argument is
        // 2000.
        Assert.False(NetworkRequest.GetUrlAvailable($"http://127.0.0.1:{FreePort()}/", 2000));
    }

    [Fact]
    public void PublicIPComesThroughTheEchoProxyAndIsPlaced()
    {
        int port = FreePort();
        // The echo assembly's entry point gets the port as its only argument and runs in the
        // background; the default proxy then sends the lookup through it, so the address seen is
        // loopback.
        Task.Run(() => Assembly.Load("IpEcho").EntryPoint.Invoke(null, new object[] { new[] { port.ToString() } }));
        WebRequest.DefaultWebProxy = new WebProxy($"http://127.0.0.1:{port}", true);
        string ip = NetworkIP.PublicIP;
        // The proxy may not be listening yet, so the property is read again every 100 ms, up to 50
        // times, while it still reads empty.
        for (int i = 0; i < 50 && ip == ""; i++)
        {
            Thread.Sleep(100);
            ip = NetworkIP.PublicIP;
        }
        Assert.Equal("127.0.0.1", ip);
        Assert.Equal("本机地址 回环地址", NetworkIP.PublicIPLocation);
    }

    [Theory]
    [InlineData("0.0.0.0", "IANA 保留地址")]
    [InlineData("255.255.255.255", "IANA 保留地址")]
    [InlineData("192.168.1.1", "局域网 私有地址")]
    [InlineData("172.20.0.1", "局域网 私有地址")]
    [InlineData("224.0.0.1", "IANA 组播地址")]
    [InlineData("8.8.8.8", "")]
    public void LookupReadsEveryFormOfPlace(string ip, string place)
    {
        // Plain strings; 0x01 to plain strings; 0x01 to a 0x02 form; 0x02 with an area pointer;
        // 0x02 with the area after it; an address between two ranges.
        Type helper = typeof(NetworkIP).GetNestedType("QQwryDataHelper", BindingFlags.NonPublic);
        // Lookup is called on an instance made through the helper's non-public constructor, and
        // its result is read through its own non-public getters.
        object location = helper.GetMethod("Lookup", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(Activator.CreateInstance(helper, true), new object[] { ip });
        string Get(string name) => (string)location.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(location, null);
        // Country and area are joined by a space and trimmed, so an empty area leaves just the
        // country, and an address with no place gives the empty string, as for 8.8.8.8.
        Assert.Equal(place, (Get("GetCountry") + " " + Get("GetArea")).Trim());
    }
}
