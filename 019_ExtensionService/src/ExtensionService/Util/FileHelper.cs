/*
 * File utilities that give the MD5 digest of a file as lowercase hex and extract the numeric part
 * of a version label.
 */
namespace ExtensionService.Util
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    using ExtensionService.ExtensionsException;

    public static class FileHelper
    {
        /// <summary>
        /// 文件的MD5值(小写十六进制)
        /// </summary>
        public static string FetchMd5(string path)
        {
            // Any failure while opening or hashing the file, including a missing path, becomes an
            // ExtensionException of kGetFileMD5Fail, and the original exception is dropped.
            try
            {
                using (var md5 = MD5.Create())
                using (var stream = File.OpenRead(path))
                {
                    var builder = new StringBuilder();
                    foreach (byte b in md5.ComputeHash(stream))
                    {
                        builder.Append(b.ToString("x2"));
                    }
                    return builder.ToString();
                }
            }
            catch (Exception)
            {
                throw new ExtensionException(ExceptionType.kGetFileMD5Fail, "");
            }
        }

        /// <summary>
        /// 从版本文字(如"V2.3.1")中取出数字版本号("2.3.1")
        /// </summary>
        public static string FetchVerion(string versionText)
        {
            int start = 0;
            while (start < versionText.Length && !char.IsDigit(versionText[start]))
            {
                start++;
            }

            int end = start;
            while (end < versionText.Length && (char.IsDigit(versionText[end]) || versionText[end] == '.'))
            {
                end++;
            }

            // For example, "V2.3.1 beta" skips the "V" and stops at the space, giving "2.3.1", and
            // "v1.0." becomes "1.0" after TrimEnd. Text with no digit leaves start and end at
            // Length and returns an empty string.
            return versionText.Substring(start, end - start).TrimEnd('.');
        }
    }
}
