/*
 * Finds the machine's public IPv4 address by asking a fixed list of web services in turn, then
 * turns that address into a country and area string using an embedded binary database. Each read
 * of PublicIP or PublicIPLocation makes fresh network requests, because both properties call their
 * getter every time. A location lookup builds a new QQwryDataHelper, which loads the whole
 * resource, reads the index table named in its header, binary-searches it for the address, then
 * follows 3-byte little-endian offsets to the record and its zero-terminated GBK strings. The
 * helper keeps the sought address, the index start and the stream position as shared state, so
 * Lookup has to set these before the other read methods run.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace AppNetworkUtility
{
    /// <summary>
    ///     IP 相关
    /// </summary>
    public abstract class NetworkIP
    {
        /// <summary>
        /// Services are tried in list order, and the first valid reply is used.
        /// </summary>
        private static readonly List<string> IPUrls;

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

        private static List<string> IPUrlList => IPUrls;

        private static string GetPublicIP()
        {
            foreach (string url in IPUrlList)
            {
                string reply = NetworkRequest.TryWebClient(url).Trim();
                // 只接受标准的点分 IPv4 地址，出错时返回的异常信息不会通过
                if (IPAddress.TryParse(reply, out IPAddress address) && address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && address.ToString() == reply)
                    return reply;
            }
            // An empty string means that no service gave a valid address.
            return "";
        }

        private static string GetPublicIPLocation()
        {
            // This makes a new round of requests, and an empty result skips the database lookup.
            string ip = PublicIP;
            if (ip == "")
                return "";
            QQwryDataHelper.IPLocation location = new QQwryDataHelper().Lookup(ip);
            // If neither part is found, both are null and concatenate to an empty string, and Trim
            // removes the leftover space when only one part exists.
            return (location.GetCountry() + " " + location.GetArea()).Trim();
        }

        private class QQwryDataHelper
        {
            /// <summary>
            /// Each helper has its own stream over the resource bytes, and every read method moves
            /// the same stream position.
            /// </summary>
            private readonly Stream dataStream = new MemoryStream(Properties.Resources.qqwry);
            /// <summary>
            /// ReadIndex sets this to the offset of the first 7-byte index entry, and Lookup uses
            /// it to seek back into the index.
            /// </summary>
            private long indexStart;

            /// <summary>
            ///     要查找的地址
            /// </summary>
            private long ip;

            private Stream DataStream => dataStream;

            internal IPLocation Lookup(string ip)
            {
                // The address must be stored first, because SearchIndex compares the entries
                // against this field.
                this.ip = IpToLong(ip);
                long[] index = ReadIndex(ReadBytes());
                int found = SearchIndex(index, 0, index.Length - 1);
                IPLocation location = new IPLocation();
                if (found < 0)
                    return location;
                // Each index entry holds a 4-byte start address followed by a 3-byte record
                // offset, so found = 2 seeks to indexStart + 18.
                DataStream.Position = indexStart + 7L * found + 4;
                long record = ReadOffset(3);
                DataStream.Position = record;
                // 记录以范围的结束地址开头，地址超出则不在任何范围内
                if (ReadOffset(4) < this.ip)
                    return location;
                // 0x01：整个地点在别处（那里可能是 0x02 形式）；0x02：国家在别处，地区紧随其后
                long place = record + 4;
                // A leading 0x01 redirects the whole location to a 3-byte offset.
                if (DataStream.ReadByte() == 0x01)
                    place = ReadOffset(3);
                DataStream.Position = place;
                long area;
                // With 0x02, the country is behind a pointer and the area starts 4 bytes after
                // place (1 mode byte and 3 pointer bytes).
                if (DataStream.ReadByte() == 0x02)
                {
                    location.SetCountry(ReadString((int)ReadOffset(3)));
                    area = place + 4;
                }
                else
                {
                    location.SetCountry(ReadString((int)place));
                    // ReadString stops just after the country's zero byte, so the area follows it
                    // inline.
                    area = DataStream.Position;
                }
                DataStream.Position = area;
                int mode = DataStream.ReadByte();
                // The area may also be redirected by a 0x01 or 0x02 byte followed by a 3-byte
                // offset.
                location.SetArea(mode == 0x01 || mode == 0x02 ? ReadString((int)ReadOffset(3)) : ReadString((int)area));
                return location;
            }

            private long IpToLong(string ip)
            {
                byte[] bytes = IPAddress.Parse(ip).GetAddressBytes();
                return ((long)bytes[0] << 24) | ((long)bytes[1] << 16) | ((long)bytes[2] << 8) | bytes[3];
            }

            /// <summary>
            ///     由文件头读出索引区，返回每个索引项的起始地址
            /// </summary>
            private long[] ReadIndex(byte[] data)
            {
                indexStart = BinaryPrimitives.ReadUInt32LittleEndian(data);
                // The header's two 4-byte values are the first and last entry offsets, so 100 and
                // 114 give (114 − 100) / 7 + 1 = 3 entries.
                long[] index = new long[(BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(4)) - indexStart) / 7 + 1];
                for (int i = 0; i < index.Length; i++)
                    index[i] = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan((int)indexStart + 7 * i));
                return index;
            }

            /// <summary>
            ///     二分查找起始地址不大于要查找地址的最后一项，没有则返回 -1
            /// </summary>
            private int SearchIndex(long[] index, int low, int high)
            {
                // This relies on the index being sorted ascending by start address.
                while (low <= high)
                {
                    int middle = (low + high) / 2;
                    if (index[middle] <= ip)
                        low = middle + 1;
                    else
                        high = middle - 1;
                }
                // After the loop, high is the last entry whose start is at most ip, or −1 when ip
                // is below every start.
                return high;
            }

            private byte[] ReadBytes()
            {
                // The whole resource is copied on every lookup.
                byte[] data = new byte[DataStream.Length];
                DataStream.Position = 0;
                DataStream.ReadExactly(data);
                return data;
            }

            /// <summary>
            ///     从当前位置读取 count 字节的小端数
            /// </summary>
            private long ReadOffset(int count)
            {
                long offset = 0;
                for (int i = 0; i < count; i++)
                    offset |= (long)DataStream.ReadByte() << (8 * i);
                return offset;
            }

            /// <summary>
            ///     读取 offset 处以 0 结尾的 GBK 字符串，读完后停在结尾之后
            /// </summary>
            private string ReadString(int offset)
            {
                DataStream.Position = offset;
                List<byte> bytes = new List<byte>();
                int b;
                // Reading stops at the zero terminator or at the end of the stream.
                while ((b = DataStream.ReadByte()) > 0)
                    bytes.Add((byte)b);
                return Encoding.GetEncoding("GBK").GetString(bytes.ToArray());
            }

            /// <summary>
            /// A default instance has null fields, which is what Lookup returns when no range
            /// matches.
            /// </summary>
            internal struct IPLocation
            {
                private string country;
                private string area;

                internal string GetCountry()
                {
                    return country;
                }

                internal void SetCountry(string value)
                {
                    country = value;
                }

                internal string GetArea()
                {
                    return area;
                }

                internal void SetArea(string value)
                {
                    area = value;
                }
            }
        }
    }
}
