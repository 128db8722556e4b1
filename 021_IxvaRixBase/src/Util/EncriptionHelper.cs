/*
 * Produces hex digests (MD5 of a file or of a UTF-8 string, SHA-256 of a UTF-8 string) and Base64
 * of UTF-8 text. The string methods return an empty string for null input, GetBase64Value also for
 * empty input, and file hashing returns an empty string when opening or reading throws.
 */
namespace IxvaRix.Base.Src.Util
{
    using System.IO;
    using System.Security.Cryptography;

    public static class EncriptionHelper
    {
        #region Md5
       
        //计算文件的MD5值
        public static string CalculateMd5(string filePath)
        {
            string md5;
            try
            {
                var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                var md5CryptoServiceProvider = new MD5CryptoServiceProvider();
                var retVal = md5CryptoServiceProvider.ComputeHash(fileStream);
                var hash = System.BitConverter.ToString(retVal);
                // BitConverter yields uppercase byte pairs joined by dashes, such as "0A-1B";
                // removing the dashes leaves 32 uppercase hex characters, unlike the lowercase
                // output of Md5Encode.
                md5 = hash.Replace("-", "");
                fileStream.Close();
            }
            catch(System.Exception)
            {
                md5 = "";
            }
            return md5;
        }

        // MD5 加密
        public static string Md5Encode(string input)
        {
            if(input == null)
                return string.Empty;

            var md5 = new MD5CryptoServiceProvider();
            var hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
            var sb = new System.Text.StringBuilder(32);
            foreach (var t in hash) 
            {
                // "x" drops the leading zero of bytes below 16, so PadLeft restores two digits:
                // 0x0A becomes "a", then "0a".
                sb.Append(t.ToString("x").PadLeft(2, '0'));
            }

            return sb.ToString(); 
        }

        #endregion
        
        // SHA256 哈希
        public static string GetHash256Value(string input)
        {
            if(input == null)
                return string.Empty;

            using (var hash = SHA256.Create())
            {
                var hashValue = hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
                var builder = new System.Text.StringBuilder();
                foreach (var b in hashValue)
                {
                    // "x2" always gives two lowercase digits per byte, 64 characters in all.
                    builder.Append(b.ToString("x2"));
                }

                return builder.ToString();
            }
        }

        // 先获得文本的utf-8的byte数组， 然后用base64编码
        public static string GetBase64Value(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            var asciiValue = System.Text.Encoding.UTF8.GetBytes(input);
            return System.Convert.ToBase64String(asciiValue);
        }
    }
}
