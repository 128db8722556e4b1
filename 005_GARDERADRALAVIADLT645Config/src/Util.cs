/*
 * Static helpers that convert between byte arrays, hex strings, binary strings and digit strings.
 * StringToWriteBytes chains StringNumberToHexBytes into HexStringToByteArray, then reverses the
 * resulting bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GARDERA.DRALAVIA.DLT645Config
{
    public class Util
    {
        public enum PadType { leftPad = 0, rightPad = 1 }

        public static string ByteArrayToHexString(byte[] data)
        {
            if (data != null && data.Length > 0)
            {
                StringBuilder sb = new StringBuilder(data.Length * 3);
                foreach (byte b in data)
                {
                    // Each byte becomes two hex digits plus a space, and the whole string is
                    // uppercased at the end; for example, {0x0A, 0xFF} gives "0A FF ", including
                    // the trailing space.
                    sb.Append(Convert.ToString(b, 16).PadLeft(2, '0').PadRight(3, ' '));
                }
                return sb.ToString().ToUpper();
            }
            return "";
        }

        public static string StringToBinaryString(string s, int bitNum = 1)
        {
            // Parses s as hex and left-pads the binary form to 8 * bitNum digits; for example, "A"
            // with bitNum 1 gives "00001010".
            int intStatus = Convert.ToInt32(s, 16);
            string strMeteStatusWord = Convert.ToString(intStatus, 2);
            strMeteStatusWord = strMeteStatusWord.PadLeft(8 * bitNum, '0');
            return strMeteStatusWord;
        }

        /// <summary>
        /// 从字符串数值获取补全并转换为16进制数值数组
        /// </summary>
        /// <param name="money"></param>
        /// <param name="mag"></param>
        /// <param name="pad"></param>
        /// <returns></returns>
        public static byte[] StringNumberToHexBytes(string money, int mag, PadType pad = PadType.leftPad)
        {
            if (money != null && money.Length > 0)
            {
                string numString = money;
                if (money.Contains('.'))
                {
                    // The point is dropped and each decimal digit is then read as a hex nibble;
                    // for example, "12.34" with mag 8 and left padding becomes "00001234", giving
                    // {0x00, 0x00, 0x12, 0x34}.
                    numString = numString.Replace(".", "");
                }
                //去除前置0
                numString = Regex.Replace(numString, @"^(0+)", "");
                // Input longer than mag keeps its leading digits and loses the rest.
                if (numString.Length > mag)
                {
                    numString = numString.Substring(0, mag);
                }

                if (pad == PadType.leftPad)
                {
                    numString = numString.PadLeft(mag, '0');
                }
                else
                {
                    numString = numString.PadRight(mag, '0');
                }
                byte[] bytes = HexStringToByteArray(numString);
                return bytes;

            }
            return null;
        }

        public static byte[] HexStringToByteArray(string s)
        {
            // An odd digit count, ignoring spaces, gets a leading '0' so the digits pair up.
            if (s != null && s.Replace(" ", "").Length % 2 != 0)
            {
                s = '0' + s;
            }
            if (s != null && s.Length > 0)
            {

                s = s.Replace(" ", "");
                byte[] buffer = new byte[s.Length / 2];
                for (int i = 0; i < s.Length; i += 2)
                {
                    buffer[i / 2] = (byte)Convert.ToByte((s.Substring(i, 2)), 16);
                }
                return buffer;
            }
            // Null or empty input yields a two-byte zero array, not an empty one.
            return new byte[2];
        }

        public static byte[] StringToWriteBytes(string toWrite, int writeDataLength = -1, PadType pad = PadType.leftPad)
        {
            int dataLen;
            // A value of -1 uses the input's own length, including any '.'; for example, "12.34"
            // gives 5, which becomes "01234", then "001234", then {00, 12, 34}, and after reversal
            // {34, 12, 00}.
            if (writeDataLength == -1)
            {
                dataLen = toWrite.Length;
            }
            else
            {
                dataLen = writeDataLength;
            }
            byte[] retnBytes = StringNumberToHexBytes(toWrite, dataLen, pad);
            // toWrite must be non-empty: an empty string makes StringNumberToHexBytes return null,
            // which Array.Reverse rejects.
            Array.Reverse(retnBytes);
            return retnBytes;
        }

        /// <summary>
        /// 合并Byte数组
        /// </summary>
        /// <param name="First"></param>
        /// <param name="Second"></param>
        /// <returns></returns>
        public static Byte[] MergerArray(Byte[] First, Byte[] Second)
        {
            // First's bytes come before Second's; neither input array may be null.
            Byte[] ret = new Byte[First.Length + Second.Length];
            First.CopyTo(ret, 0);
            Second.CopyTo(ret, First.Length);
            return ret;
        }
    }
}
