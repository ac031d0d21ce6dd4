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
            return UrlType.Unknow;
        }

        /// <summary>
        ///     获取 URL 中的文件名（包含后缀，例如路径为目录则返回空白）
        /// </summary>
        /// <param name="url">需要操作的 URL</param>
        /// <returns></returns>
        public static string GetUrlFilename(string url)
        {
            return null;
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
                return null;
            }

            /// <summary>
            ///     尝试将 Flashget URL 转换为普通下载链接
            /// </summary>
            /// <param name="url">要操作的 Flashget URL</param>
            /// <returns>正常下载 URL</returns>
            public static string FlashgetToReal(string url)
            {
                return null;
            }

            /// <summary>
            ///     尝试将 QQdl URL 转换为普通下载链接
            /// </summary>
            /// <param name="url">要操作的 QQdl URL</param>
            /// <returns>正常下载 URL</returns>
            public static string QQdlToReal(string url)
            {
                return null;
            }
        }
    }
}
