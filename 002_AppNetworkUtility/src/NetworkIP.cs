using System.Collections.Generic;
using System.IO;

namespace AppNetworkUtility
{
    /// <summary>
    ///     IP 相关
    /// </summary>
    public abstract class NetworkIP
    {
        /// <summary>
        /// Filled once by the static constructor. The comment below says each service's reply is
        /// simple enough for the program to parse.
        /// </summary>
        private static readonly List<string> IPUrls;

        /// <summary>
        /// Runs once per application domain, before any static member of NetworkIP is first used,
        /// so the list always exists when PublicIP or PublicIPLocation is read.
        /// </summary>
        static NetworkIP()
        {
            // 这些网站返回的数据是程序简单分析可以的
            IPUrls = new List<string>
            {
                "http://icanhazip.com",
                "http://checkip.amazonaws.com",
                "http://ident.me"
            };
        }

        /// <summary>
        ///     公网 IP
        /// </summary>
        public static string PublicIP => GetPublicIP();

        /// <summary>
        ///     公网 IP 所在地
        /// </summary>
        public static string PublicIPLocation => GetPublicIPLocation();

        private static List<string> IPUrlList => null;

        /// <summary>
        /// PublicIP calls this on every read, so each read does the work again and nothing is
        /// cached.
        /// </summary>
        private static string GetPublicIP()
        {
            return null;
        }

        /// <summary>
        /// PublicIPLocation calls this on every read, so repeated reads are not cached either.
        /// </summary>
        private static string GetPublicIPLocation()
        {
            return null;
        }

        private class QQwryDataHelper
        {
            private readonly Stream dataStream;
            private long indexStart;

            private Stream DataStream => null;

            internal IPLocation Lookup(string ip)
            {
                return default(IPLocation);
            }

            private long IpToLong(string ip)
            {
                return 0L;
            }

            private long[] ReadIndex(byte[] data)
            {
                return null;
            }

            private int SearchIndex(long[] index, int low, int high)
            {
                return 0;
            }

            private byte[] ReadBytes()
            {
                return null;
            }

            private long ReadOffset(int count)
            {
                return 0L;
            }

            private string ReadString(int offset)
            {
                return null;
            }

            /// <summary>
            /// As a struct it is copied on assignment and on return from Lookup. SetCountry or
            /// SetArea on a copy leaves the original unchanged.
            /// </summary>
            internal struct IPLocation
            {
                private string country;
                private string area;

                internal string GetCountry()
                {
                    return null;
                }

                internal void SetCountry(string value)
                {
                }

                internal string GetArea()
                {
                    return null;
                }

                internal void SetArea(string value)
                {
                }
            }
        }
    }
}
