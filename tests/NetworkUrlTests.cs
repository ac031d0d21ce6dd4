/*
 * Checks the link helpers on fixed strings, with no network involved. Wrap builds a protocol link
 * by Base64-encoding a UTF-8 body after a scheme, so each converter test can state the plain link
 * it should recover.
 */
using System;
using System.Text;
using AppNetworkUtility;
using Xunit;
using static AppNetworkUtility.NetworkUrl;

public class NetworkUrlTests
{
    static string Wrap(string scheme, string body) => scheme + Convert.ToBase64String(Encoding.UTF8.GetBytes(body));

    /// <summary>
    /// Case and surrounding spaces do not change the kind, and text before a thunder scheme is
    /// passed over. An unlisted scheme is Other, and text with no scheme, empty text or null is
    /// Unknow.
    /// </summary>
    [Theory]
    [InlineData("http://example.com/a.zip", UrlType.HTTP)]
    [InlineData("  HTTPS://example.com/ ", UrlType.HTTPS)]
    [InlineData("ftp://host/file", UrlType.FTP)]
    [InlineData("sftp://host/file", UrlType.SFTP)]
    [InlineData("magnet:?xt=urn:btih:abc", UrlType.Magnet)]
    [InlineData("乱码 thunder://QUFodHRwOi8vYS9iWlo=", UrlType.Thunder)]
    [InlineData("Flashget://abc&1", UrlType.Flashget)]
    [InlineData("qqdl://aHR0cDovL2E=", UrlType.QQdl)]
    [InlineData("ed2k://|file|a|1|", UrlType.Other)]
    [InlineData("example.com/a.zip", UrlType.Unknow)]
    [InlineData("", UrlType.Unknow)]
    [InlineData(null, UrlType.Unknow)]
    public void GetUrlTypeReadsTheFirstScheme(string url, UrlType type)
    {
        Assert.Equal(type, GetUrlType(url));
    }

    /// <summary>
    /// The name is percent-decoded with the query and fragment dropped; a path ending in a slash,
    /// no path at all, or text that is not a link gives the empty string.
    /// </summary>
    [Theory]
    [InlineData("http://example.com/dir/My%20File.tar.gz?x=1#top", "My File.tar.gz")]
    [InlineData("ftp://host/c++.pdf", "c++.pdf")]
    [InlineData("https://example.com/dir/", "")]
    [InlineData("https://example.com", "")]
    [InlineData("no link", "")]
    public void GetUrlFilenameTakesTheLastPathPart(string url, string name)
    {
        Assert.Equal(name, GetUrlFilename(url));
    }

    [Fact]
    public void ConvertersUnwrapTheirOwnKindAndLeaveOthers()
    {
        const string real = "http://example.com/a.zip";
        // Thunder bodies carry an AA prefix and a ZZ suffix, Flashget bodies sit between
        // [FLASHGET] markers with any &-suffix after the Base64 ignored, and QQdl bodies are the
        // bare link.
        Assert.Equal(real, UrlProtocolToReal.ThunderToReal(Wrap("thunder://", "AA" + real + "ZZ")));
        Assert.Equal(real, UrlProtocolToReal.FlashgetToReal(Wrap("flashget://", "[FLASHGET]" + real + "[FLASHGET]") + "&abc=1"));
        Assert.Equal(real, UrlProtocolToReal.QQdlToReal(Wrap("qqdl://", real)));
        // Each converter returns its input unchanged when the link is not its own kind, is not
        // valid Base64, or, for Thunder, lacks the AA and ZZ frame.
        Assert.Equal(real, UrlProtocolToReal.ThunderToReal(real));
        Assert.Equal("thunder://not base64!", UrlProtocolToReal.ThunderToReal("thunder://not base64!"));
        Assert.Equal(Wrap("thunder://", real), UrlProtocolToReal.ThunderToReal(Wrap("thunder://", real)));
        Assert.Equal(Wrap("qqdl://", real), UrlProtocolToReal.FlashgetToReal(Wrap("qqdl://", real)));
    }
}
