using System;
using System.Net;
using System.Text;

namespace AppNetworkUtility
{
    /// <summary>
    ///     网络请求相关
    /// </summary>
    public abstract class NetworkRequest
    {
        /// <summary>
        ///     通过 WebClient 获取网页内容，出错时返回 Exception.Message
        /// </summary>
        /// <param name="url">请求的网页 URL</param>
        /// <param name="encoding">网页字符编码，留空则检测</param>
        /// <returns></returns>
        public static string TryWebClient(string url, Encoding encoding = null)
        {
            return null;
        }

        /// <summary>
        ///     返回指定 Url 是否可访问
        /// </summary>
        /// <param name="url"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static bool GetUrlAvailable(string url, int timeout = 5000)
        {
            return true;
        }
    }
}
