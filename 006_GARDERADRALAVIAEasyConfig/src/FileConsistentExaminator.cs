/*
 * Produces a SHA-1 fingerprint of a string: the text is encoded as UTF-16 little-endian bytes,
 * hashed, and rendered by BitConverter as hyphen-separated hex pairs.
 */
using System;
using System.Security.Cryptography; 
using System.Text;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 文件一致性校验工具
    /// </summary>
    public static class FileConsistentExaminator
    {
        /// <summary>
        /// 计算Hash值
        /// </summary>
        /// <param name="fileBytes"></param>
        /// <returns></returns>
        private static byte[] ComputeHashValue(byte[] fileBytes)
        {
            using (SHA1Managed sha1 = new SHA1Managed())
            {
                return sha1.ComputeHash(fileBytes);
            }
        }

        /// <summary>
        /// 获取Hash字符串
        /// </summary>
        /// <param name="fileContent"></param>
        /// <returns></returns>
        public static string GetHashString(string fileContent)
        {
            byte[] tempBytes = Encoding.Unicode.GetBytes(fileContent);
            byte[] hashBytes = ComputeHashValue(tempBytes);
            // The 20-byte SHA-1 result becomes a 59-character string of 40 hex digits and 19
            // hyphens, in the form "0A-1B-...".
            return BitConverter.ToString(hashBytes);
        }
    }
}
