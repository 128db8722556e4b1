/*
 * Turns a separator-delimited string of hexadecimal byte values into a byte array, skipping empty
 * pieces so doubled, leading or trailing separators add nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 字符串字节解析类
    /// </summary>
    public static class HexStringParser
    {
        /// <summary>
        /// 解析字符串为字节
        /// </summary>
        public static byte[] ParseBytes(string hex, char bytesSeparator)
        {
            var items = hex.Split(bytesSeparator);
            if (items.Length == 0)
            {
                return new byte[0];
            }
            var list = new List<byte>();
            for (int i = 0; i < items.Length; i++)
            {
                if (!string.IsNullOrEmpty(items[i]))
                {
                    // Each piece is read in base 16, so "1A" gives 26; a piece that is not valid
                    // hex or is larger than FF makes the conversion throw.
                    list.Add(Convert.ToByte(items[i], 16));
                }
            }
            return list.ToArray();
        }
    }
}
