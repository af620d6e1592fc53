/*
 * Hashes a stream with MD5 from its current position to the end and returns 32 lowercase hex
 * characters.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace MicroCourse.Utils
{
    public static class Md5Helper
    {
        /// <summary>
        /// 取得整个流的Md5（小写十六进制），并关闭流
        /// </summary>
        public static string GetStreamMd5(Stream stream)
        {
            // The stream is disposed even when hashing throws, so callers cannot reuse it.
            using (stream)
            {
                return Convert.ToHexString(MD5.HashData(stream)).ToLowerInvariant();
            }
        }
    }
}
