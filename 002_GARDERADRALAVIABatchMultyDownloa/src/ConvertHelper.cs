/*
 * Converts between numbers or text and arrays of 16-bit register words. ParseIntVal reads a value
 * back from raw bytes, either as packed two-digit decimal (BCD) or as binary in machine byte
 * order. The Generate methods build a byte array from an integer, an ASCII string or a float and
 * hand it to ToUshortArray. That method pairs the bytes into words and writes the words in reverse
 * order, so the last byte pair ends up as the first word.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GARDERA.DRALAVIA.BatchMultyDownload
{
    /// <summary>
    /// 数据转换工具类（面对CET350功能拓展与CET4G项目需求）
    /// 64-BIT INT  （Intel架构为小端系统）
    /// </summary>
    public static class ConvertHelper
    {
        /// <summary>
        /// 数值字符 的字节数组 转 Long值
        /// 源字节数组大小应 <= 8(64-bit int 8字节)
        /// </summary>
        /// <param name="rawBytes"></param>
        /// <param name="isBcd"></param>
        /// <returns></returns>
        public static long ParseIntVal(byte[] rawBytes, bool isBcd)
        {
            if (isBcd)
            {
                long ulongSn = 0;
                // Bytes are walked from last to first, so the last byte holds the two most
                // significant digits; for {0x34, 0x12} the first pass gives 12 and the second
                // gives 1234.
                var xBytes = rawBytes.Reverse();
                foreach (var xByte in xBytes)
                {
                    ulongSn *= 100;
                    ulongSn += (10 * (xByte >> 4));
                    ulongSn += xByte & 0x0f;
                }
                return ulongSn;
            }
            else
            {
                // Padding to 8 bytes lets BitConverter read a full long; input longer than 8 bytes
                // makes Array.Copy throw. The bytes are read least significant first on
                // little-endian hardware.
                byte[] xByteNew = new byte[8];
                Array.Copy(rawBytes, 0, xByteNew, 0, rawBytes.Length);
                long result = BitConverter.ToInt64(xByteNew, 0);
                return result;
            }
        }

        /// <summary>
        /// 将数值转为 长度 * length 的字节数组中
        /// 目前CET4G工程师站显示为 BIG_END , GARDERA350工程师站与 导入Excel为 Little_End
        /// Intel /AMD 架构为LittleEnd  （eg：1234 ==>  [34,12] || [3412]
        /// </summary>
        /// <param name="val"></param>
        /// <param name="length"></param>
        /// <param name="isBcd"></param>
        /// <returns></returns>
        public static ushort[] GenerateIntArray(long val, int length, bool isBcd = false)
        {
            byte[] bytes = new byte[length];
            if (isBcd)
            {
                for (int index = 0; index < length; index++)
                {
                    // Each pass packs the lowest two decimal digits into one byte; for 1234 with
                    // length 2 the passes give 0x34 and then 0x12, and ToUshortArray turns {0x34,
                    // 0x12} into the single word 0x1234.
                    bytes[index] = (byte)(val % 100);
                    bytes[index] = (byte)(((bytes[index] / 100) << 8) + ((bytes[index] / 10) << 4) + bytes[index] % 10);
                    val /= 100;
                }
            }
            else
            {
                for (int index = 0; index < length; index++)
                {
                    // Least significant byte first, and digits that do not fit in length bytes are
                    // dropped; 0x01020304 with length 4 gives {04,03,02,01}, which becomes the
                    // words {0x0102, 0x0304}.
                    bytes[index] = (byte)val;
                    val >>= 8;
                }
            }
            return ToUshortArray(bytes);
        }

        /// <summary>
        /// 将纯ascii码转换为长度*length的字节数组中（高位用0x00填充）
        /// </summary>
        /// <param name="value"></param>
        /// <param name="length"></param>
        public static ushort[] GenerateAscii(string value, int length)
        {
            // The string is copied to the front and zeros fill the rest; CopyTo throws if the
            // string has more than length bytes.
            var bytes = new byte[length];
            var valBytes = Encoding.ASCII.GetBytes(value);
            valBytes.CopyTo(bytes, 0);
            // Reversing here cancels the word reversal in ToUshortArray; "AB" with length 4
            // becomes {0,0,0x42,0x41} and then the words {0x4142, 0x0000}, so text comes first,
            // high byte first, with padding at the end.
            bytes = bytes.Reverse().ToArray();
            return ToUshortArray(bytes);
        }


        public static ushort[] GenerateFloat(float value)
        {
            // Always 4 bytes and so always 2 words; on little-endian hardware the high word comes
            // out first.
            var bytes = BitConverter.GetBytes(value);
            return ToUshortArray(bytes);
        }


        private static ushort[] ToUshortArray(byte[] src)
        {
            byte[] data;
            // An odd byte count gets one zero byte appended so that every word has two bytes.
            if (src.Length % 2 != 0)
            {
                data = new byte[src.Length + 1];
                src.CopyTo(data, 0);
                src = data;
            }
            var length = src.Length >> 1;
            var result = new ushort[length];
            for (int index = 0; index < length; index++)
            {
                // The second byte of each pair becomes the high half; pair 0 is stored in the last
                // slot and the last pair in slot 0.
                result[length - 1 - index] = (ushort)((src[index * 2 + 1] << 8) | (src[2 * index] & 0xFF));
            }
            return result;
        }
    }
}
