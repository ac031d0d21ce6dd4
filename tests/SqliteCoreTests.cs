/*
 * Tests SqliteCore against a fresh database file for each test. xUnit builds a new instance per
 * test, so the constructor creates the file with an empty link table and Dispose deletes it.
 * Insert adds rows whose url ends in their insertion number, which lets the ordering and paging
 * assertions name exact rows. The last test uses the default Backups file in the Record folder
 * instead, and that file outlives the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sqlite;
using Xunit;

public class SqliteCoreTests : IDisposable
{
    readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
    readonly SqliteCore db;

    public SqliteCoreTests()
    {
        db = new SqliteCore(path);
        db.ExecuteNonQuery("create table link (url text, kind text)");
    }

    public void Dispose() => File.Delete(path);

    void Insert(int count)
    {
        for (int i = 1; i <= count; i++)
            db.ExecuteNonQuery("insert into link values (@url, @kind)", new Dictionary<string, string> { ["url"] = "http://a/" + i, ["kind"] = "HTTP" });
    }

    [Fact]
    public void NonQueryBindsParametersAndScalarCounts()
    {
        // The value holds a quote and parameter-like text, and it is stored and matched exactly as
        // given, which holds only if it is bound rather than spliced into the SQL.
        int changed = db.ExecuteNonQuery("insert into link values (@url, @kind)", new Dictionary<string, string> { ["url"] = "it's @url", ["kind"] = "HTTP" });
        Assert.Equal(1, changed);
        // SQLite returns count(*) as a 64-bit integer, hence the long expectations.
        Assert.Equal(1L, db.ExecuteScalar("select count(*) from link where url = @url", new Dictionary<string, string> { ["url"] = "it's @url" }));
        Assert.Equal(0L, db.ExecuteScalar("select count(*) from link where kind = @kind", new Dictionary<string, string> { ["kind"] = "FTP" }));
    }

    [Fact]
    public void DatasetTableAndRowReadTheRows()
    {
        Insert(2);
        Assert.Equal(2, db.ExecuteDataset("select * from link").Tables[0].Rows.Count);
        Assert.Equal(2, db.ExecuteDataTable("select * from link").Rows.Count);
        Assert.Equal("http://a/2", db.ExecuteDataRow("select url from link order by rowid desc")["url"]);
        // With no rows, ExecuteDataRow throws IndexOutOfRangeException rather than returning null.
        Assert.Throws<IndexOutOfRangeException>(() => db.ExecuteDataRow("select * from link where kind = 'FTP'"));
    }

    [Fact]
    public void ReaderStepsThroughRows()
    {
        Insert(3);
        var urls = new List<string>();
        using (var reader = db.ExecuteReader("select url from link order by rowid"))
            while (reader.Read())
                urls.Add(reader.GetString(0));
        Assert.Equal(new[] { "http://a/1", "http://a/2", "http://a/3" }, urls);
    }

    /// <summary>
    /// Page counts round up and are never below one: at 10 per page, 0 rows gives 1 page, 20 gives
    /// 2 and 25 gives 3.
    /// </summary>
    [Theory]
    [InlineData(0, 1)]
    [InlineData(20, 2)]
    [InlineData(25, 3)]
    public void PagerCountsPagesAndPagesNewestFirst(int rows, int pages)
    {
        Insert(rows);
        int pagecount = 0;
        var first = db.ExecutePager(ref pagecount, 1, 10, null, "link").Tables[0];
        Assert.Equal(pages, pagecount);
        Assert.Equal(Math.Min(rows, 10), first.Rows.Count);
        if (rows == 0)
            return;
        // Page 1 starts with the last row inserted.
        Assert.Equal("http://a/" + rows, first.Rows[0]["url"]);
        var second = db.ExecutePager(ref pagecount, 2, 10, null, "link").Tables[0];
        // Page 2 starts at a personid of rows minus 10, so with 25 rows it begins at 15.
        Assert.Equal((long)(rows - 10), second.Rows[0]["personid"]);
    }

    [Fact]
    public void PagerCountsAndPagesOnlyTheFilteredRows()
    {
        Insert(25);
        db.ExecuteNonQuery("insert into link values ('ftp://a/1', 'FTP')");
        int pagecount = 0;
        // The filter text refers to the table as t, and its parameters are bound like any other
        // query; of the 26 rows, only the one FTP row is counted and returned.
        var page = db.ExecutePager(ref pagecount, 1, 10, "where t.kind = @kind", "link", new Dictionary<string, string> { ["kind"] = "FTP" }).Tables[0];
        Assert.Equal(1, pagecount);
        Assert.Equal("ftp://a/1", Assert.Single(page.Select())["url"]);
    }

    [Fact]
    public void QueriesKeepOneConnectionOpen()
    {
        Insert(5);
        db.ExecuteDataTable("select * from link");
        int open = 0;
        // Counts this process's open descriptors that point at the database file, which needs
        // Linux's /proc; after inserts and a query exactly one must remain, so queries reuse a
        // single connection.
        foreach (string fd in Directory.GetFiles("/proc/self/fd"))
            if (new FileInfo(fd).LinkTarget == path)
                open++;
        Assert.Equal(1, open);
    }

    [Fact]
    public void ResetOpensTheChangedDataSource()
    {
        string other = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        try
        {
            // Setting DataSource alone is not enough; ResetDataBass opens the new path and creates
            // an empty database there.
            db.DataSource = other;
            db.ResetDataBass();
            Assert.True(File.Exists(other));
            Assert.Equal(0L, db.ExecuteScalar("select count(*) from sqlite_master"));
        }
        finally
        {
            File.Delete(other);
        }
    }

    [Fact]
    public void NoPathOpensBackupsInTheRecordFolder()
    {
        var record = new SqliteCore();
        // The expected path joins the folder with a literal backslash, not the platform separator.
        Assert.Equal(AppRecord.Record.GetAppRecord() + @"\Backups.sqlite", record.DataSource);
        Assert.True(Directory.Exists(AppRecord.Record.GetAppRecord()));
        // The Backups file persists across runs, so the table is created only if missing and the
        // count is checked as above zero rather than exactly one.
        record.ExecuteNonQuery("create table if not exists probe (x)");
        record.ExecuteNonQuery("insert into probe values (@x)", new Dictionary<string, string> { ["x"] = "1" });
        Assert.True((long)record.ExecuteScalar("select count(*) from probe") > 0);
    }
}
