/*
 * Gives the program a Record folder beside its base directory, creating it when missing.
 */
using System;
using System.IO;

namespace AppRecord
{
    /// <summary>
    ///     程序记录相关
    /// </summary>
    public static class Record
    {
        /// <summary>
        ///     获取程序记录文件夹（程序所在目录下的 Record，不存在则创建，末尾不带分隔符）
        /// </summary>
        /// <returns>记录文件夹路径</returns>
        public static string GetAppRecord()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Record");
            // CreateDirectory leaves an existing folder as it is, so repeated calls return the
            // same path without failing.
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
