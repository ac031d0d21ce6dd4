using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace AppNetworkUtility
{
    public class NetworkUrl
    {
        /// <summary>
        /// Each member is given an explicit number from 0 to 9. Anything that stores these values
        /// or casts them from int depends on these numbers staying as they are.
        /// </summary>
        public enum UrlType
        {
            /// <summary>
            ///     HTTP 协议
            /// </summary>
            HTTP = 0,

            /// <summary>
            ///     HTTPS 协议
            /// </summary>
            HTTPS = 1,

            /// <summary>
            ///     FTP 协议
            /// </summary>
            FTP = 2,

            /// <summary>
            ///     SFTP 协议
            /// </summary>
            SFTP = 3,

            /// <summary>
            ///     磁力链接
            /// </summary>
            Magnet = 4,

            /// <summary>
            ///     迅雷
            /// </summary>
            Thunder = 5,

            /// <summary>
            ///     快车
            /// </summary>
            Flashget = 6,

            /// <summary>
            ///     QQ 旋风
            /// </summary>
            QQdl = 7,

            /// <summary>
            ///     无法识别但存在常见协议
            /// </summary>
            Other = 8,

            /// <summary>
            ///     URL 无效
            /// </summary>
            Unknow = 9
        }

        /// <summary>
        ///     判断一个 URL 的类型。（这个方法可以判断一些带乱码的 URL，但是仍不建议使用带乱码的 URL）
        /// </summary>
        /// <param name="url">要判断的 URL</param>
        /// <returns></returns>
        public static UrlType GetUrlType(string url)
        {
            // 文本中第一个出现的协议决定类型，前后的空白和乱码不影响判断
            Match match = Regex.Match(url ?? "", @"magnet:\?|[a-z][a-z0-9+.\-]*://", RegexOptions.IgnoreCase);
            if (!match.Success)
                return UrlType.Unknow;
            switch (match.Value.ToLowerInvariant())
            {
                case "http://": return UrlType.HTTP;
                case "https://": return UrlType.HTTPS;
                case "ftp://": return UrlType.FTP;
                case "sftp://": return UrlType.SFTP;
                case "magnet:?": return UrlType.Magnet;
                case "thunder://": return UrlType.Thunder;
                case "flashget://": return UrlType.Flashget;
                case "qqdl://": return UrlType.QQdl;
                default: return UrlType.Other;
            }
        }

        /// <summary>
        ///     获取 URL 中的文件名（包含后缀，例如路径为目录则返回空白）
        /// </summary>
        /// <param name="url">需要操作的 URL</param>
        /// <returns></returns>
        public static string GetUrlFilename(string url)
        {
            string link = url.Trim();
            int start = link.IndexOf("://");
            if (start < 0)
                return "";
            // 去掉协议、查询与片段，主机后没有路径即为目录
            link = link.Substring(start + 3).Split('?', '#')[0];
            if (link.IndexOf('/') < 0)
                return "";
            // 路径中的 + 是字符本身，不是空格
            return HttpUtility.UrlDecode(link.Substring(link.LastIndexOf('/') + 1).Replace("+", "%2B"));
        }

        /// <summary>
        /// Because this class is abstract it cannot be created. Its members are static and are
        /// called through the type, as NetworkUrl.UrlProtocolToReal.ThunderToReal(url).
        /// </summary>
        public abstract class UrlProtocolToReal
        {
            /// <summary>
            ///     尝试将 Thunder URL 转换为普通下载链接
            /// </summary>
            /// <param name="url">要操作的 Thunder URL</param>
            /// <returns>正常下载 URL</returns>
            public static string ThunderToReal(string url)
            {
                return Unwrap(url, "thunder://", "AA", "ZZ");
            }

            /// <summary>
            ///     尝试将 Flashget URL 转换为普通下载链接
            /// </summary>
            /// <param name="url">要操作的 Flashget URL</param>
            /// <returns>正常下载 URL</returns>
            public static string FlashgetToReal(string url)
            {
                return Unwrap(url, "flashget://", "[FLASHGET]", "[FLASHGET]");
            }

            /// <summary>
            ///     尝试将 QQdl URL 转换为普通下载链接
            /// </summary>
            /// <param name="url">要操作的 QQdl URL</param>
            /// <returns>正常下载 URL</returns>
            public static string QQdlToReal(string url)
            {
                return Unwrap(url, "qqdl://", "", "");
            }

            /// <summary>
            ///     解码 协议 + Base64(头 + 链接 + 尾) 形式的 URL（其后可跟 &amp; 与其他内容），不是此形式则原样返回
            /// </summary>
            private static string Unwrap(string url, string scheme, string head, string tail)
            {
                string link = url.Trim();
                if (link.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        string real = Encoding.UTF8.GetString(Convert.FromBase64String(link.Substring(scheme.Length).Split('&')[0]));
                        if (real.Length >= head.Length + tail.Length && real.StartsWith(head) && real.EndsWith(tail))
                            return real.Substring(head.Length, real.Length - head.Length - tail.Length);
                    }
                    catch (FormatException)
                    {
                    }
                }
                return url;
            }
        }
    }
}
