/*
 * Verifies a zip by rebuilding a manifest of its entries and checking the Base64 zip comment
 * against that manifest with the RSA public key from settings. Only the entry names, CRCs and
 * uncompressed sizes recorded in the archive go into the manifest.
 */
namespace ExtensionMangerExtensions
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    using ExtensionService.Properties;

    /// <summary>
    /// 校验扩展包(.ext)的签名：签名以Base64写在zip的注释中，是对各条目(按名称排序的名称、CRC和长度)
    /// 的RSA-SHA256签名，用设置中的发布者公钥(ExtensionPublicKey, RSA XML)校验
    /// </summary>
    public static class SignatureHelper
    {
        /// <summary>
        /// 没有签名返回null，签名有效返回true，签名无效(或没有可用的公钥)返回false
        /// </summary>
        public static bool? VerifyFile(string path)
        {
            using (var zipFile = Ionic.Zip.ZipFile.Read(path))
            {
                if (string.IsNullOrWhiteSpace(zipFile.Comment))
                {
                    return null;
                }

                string publicKey = Settings.Default.ExtensionPublicKey;
                if (string.IsNullOrWhiteSpace(publicKey))
                {
                    return false;
                }

                var content = new StringBuilder();
                // The ordinal sort makes the manifest independent of the entry order in the
                // archive. Each line is the name, the CRC as eight uppercase hex digits and the
                // size, as in "a.dll|0000ABCD|1024\n".
                foreach (var entry in zipFile.Entries.OrderBy(e => e.FileName, StringComparer.Ordinal))
                {
                    content.AppendFormat("{0}|{1:X8}|{2}\n", entry.FileName, entry.Crc, entry.UncompressedSize);
                }

                byte[] signature;
                try
                {
                    // Whitespace around the comment is trimmed before decoding, and malformed
                    // Base64 counts as an invalid signature rather than an error.
                    signature = Convert.FromBase64String(zipFile.Comment.Trim());
                }
                catch (FormatException)
                {
                    return false;
                }

                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(publicKey);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(content.ToString()), CryptoConfig.MapNameToOID("SHA256"), signature);
                }
            }
        }
    }
}
