/*
 * Provides static helpers for web requests. TryWebClient downloads a URL and decodes the bytes
 * with the given encoding, otherwise the charset named in Content-Type or a meta tag, otherwise
 * UTF-8. On any failure it returns the exception message as if it were content. GetUrlAvailable
 * reports reachability as a bool.
 */
using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace AppNetworkUtility
{
    /// <summary>
    ///     网络请求相关
    /// </summary>
    public abstract class NetworkRequest
    {
        /// <summary>
        ///     注册 GBK、GB2312 等代码页编码，程序集加载时运行一次
        /// </summary>
        [ModuleInitializer]
        internal static void RegisterEncodings()
        {
            // Without this, Encoding.GetEncoding("GBK") or "gb2312" throws on .NET Core and later,
            // both here and in NetworkIP's string reading.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        ///     通过 WebClient 获取网页内容，出错时返回 Exception.Message
        /// </summary>
        /// <param name="url">请求的网页 URL</param>
        /// <param name="encoding">网页字符编码，留空则检测</param>
        /// <returns></returns>
        public static string TryWebClient(string url, Encoding encoding = null)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    byte[] data = client.DownloadData(url);
                    if (encoding == null)
                    {
                        // 依次取 Content-Type 头、网页 <meta> 标签中的 charset，都没有则为 UTF-8
                        const string charset = @"charset\s*=\s*[""']?([\w.:-]+)";
                        // For example, "text/html; charset=gb2312" captures "gb2312"; a missing
                        // header matches against an empty string and fails.
                        Match match = Regex.Match(client.ResponseHeaders?[HttpResponseHeader.ContentType] ?? "", charset, RegexOptions.IgnoreCase);
                        // Non-ASCII bytes turn into '?', but the meta tag itself is ASCII, so it
                        // can still be found.
                        if (!match.Success)
                            match = Regex.Match(Encoding.ASCII.GetString(data), "<meta[^>]*" + charset, RegexOptions.IgnoreCase);
                        // An unrecognised charset name throws, and the catch below returns that
                        // message.
                        encoding = match.Success ? Encoding.GetEncoding(match.Groups[1].Value) : Encoding.UTF8;
                    }
                    return encoding.GetString(data);
                }
            }
            catch (Exception e)
            {
                // Callers cannot tell error text from a page, which is why GetPublicIP checks the
                // reply.
                return e.Message;
            }
        }

        /// <summary>
        ///     返回指定 Url 是否可访问
        /// </summary>
        /// <param name="url"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static bool GetUrlAvailable(string url, int timeout = 5000)
        {
            try
            {
                WebRequest request = WebRequest.Create(url);
                // Milliseconds, so the default of 5000 is five seconds.
                request.Timeout = timeout;
                // 错误状态（400 及以上）、拒绝连接与超时都会抛出异常
                using (WebResponse response = request.GetResponse())
                    return !(response is HttpWebResponse http) || (int)http.StatusCode < 400;
            }
            catch (Exception)
            {
                // Malformed URLs, unsupported schemes and network errors all end here.
                return false;
            }
        }
    }
}
