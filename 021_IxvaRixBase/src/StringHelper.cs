/*
 * Static string utilities: digit checks, bracketed-number extraction, delimiter-based splitting,
 * IPv4 conversion between dotted text and uint in two byte orders, a width count that weighs
 * non-ASCII characters as three, truncation by that same width, and a natural-order comparer. The
 * IP parsers and the bracket extractors rely on IsDiagits to reject signs, spaces and leading
 * zeros, and LengthValidator reuses GetStringLength.
 */
namespace IxvaRix.Base
{
    using System.Collections.Generic;

    public static class StringHelper
    {
        /// <summary>
        /// Removes only trailing ASCII digits, so "item12" becomes "item" and "1a2" becomes "1a";
        /// an all-digit string becomes empty.
        /// </summary>
        public static string TrimEndDigit(string str)
        {
            char[] charArray = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
            return str.TrimEnd(charArray);
        }

        /// <summary>
        /// Accepts only text that round-trips through ulong unchanged: "12" passes, while "012",
        /// "+12", " 12" and "-1" fail, as do values above ulong.MaxValue and the empty string.
        /// </summary>
        public static bool IsDiagits(string str)
        {
            ulong result;
            if (ulong.TryParse(str, out result))
            {
                return (result.ToString() == str);
            }

            return false;
        }

        /// <summary>
        /// Returns the first "(n)" whose contents pass IsDiagits and fit an int, so "a(x)b(12)" gives 12. Returns
        /// -1 when there is none.
        /// </summary>
        public static int ExtractBracketNum(string context)
        {
            var result = -1;
            var cnt = 0;
            while (cnt < context.Length)
            {
                int pos;

                // Each pass finds the next "(" and then the first ")" after it, so "(a(5)" yields
                // -1: the only candidate is "a(5", and the scan then resumes past that ")".
                cnt = pos = context.IndexOf("(", cnt, System.StringComparison.OrdinalIgnoreCase);
                if (pos < 0)
                {
                    break;
                }

                cnt++;

                int endPos;
                cnt = endPos = context.IndexOf(")", cnt, System.StringComparison.OrdinalIgnoreCase);
                if (endPos < 0)
                {
                    break;
                }

                cnt++;

                string numField = context.Substring(pos + 1, endPos - pos - 1);
                int num;
                if (IsDiagits(numField) && int.TryParse(numField, out num))
                {
                    // IsDiagits accepts values up to the ulong range; int.TryParse skips those
                    // above int.MaxValue.
                    result = num;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Works like ExtractBracketNum but accepts values up to uint.MaxValue and returns 0 when
        /// nothing matches, which a caller cannot tell apart from "(0)".
        /// </summary>
        public static uint ExtractBracketUNum(string context)
        {
            uint result = 0;
            var cnt = 0;
            while (cnt < context.Length)
            {
                int pos;
                cnt = pos = context.IndexOf("(", cnt, System.StringComparison.OrdinalIgnoreCase);
                if (pos < 0)
                {
                    break;
                }

                cnt++;

                int endPos;
                cnt = endPos = context.IndexOf(")", cnt, System.StringComparison.OrdinalIgnoreCase);
                if (endPos < 0)
                {
                    break;
                }

                cnt++;

                string numField = context.Substring(pos + 1, endPos - pos - 1);
                uint num;
                if (IsDiagits(numField) && uint.TryParse(numField, out num))
                {
                    result = num;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns every piece that starts at an occurrence of start and runs to the next
        /// occurrence of end after it, with end appended; matching ignores case. For
        /// "a&lt;b&gt;c&lt;d&gt;" with "&lt;" and "&gt;", pos is 1 and endPos 3, so Substring(1, 2)
        /// gives "&lt;b" and the piece is "&lt;b&gt;", then "&lt;d&gt;". The appended end is the
        /// argument, not the text's own casing.
        /// </summary>
        public static string[] SplitEx(string context, string start, string end)
        {
            var list = new List<string>();

            var cnt = 0;
            while (cnt < context.Length)
            {
                int pos;
                cnt = pos = context.IndexOf(start, cnt, System.StringComparison.OrdinalIgnoreCase);
                if (cnt < 0)
                {
                    break;
                }

                cnt++;

                int endPos;
                cnt = endPos = context.IndexOf(end, cnt, System.StringComparison.OrdinalIgnoreCase);
                if (cnt < 0)
                {
                    break;
                }

                cnt++;

                string sub = context.Substring(pos, endPos - pos);

                list.Add(sub + end);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Returns a new natural-order comparer on each call.
        /// </summary>
        public static StringComparer GetStringComparer()
        {
            return new StringComparer();
        }

        public static string UintToIpAddress(uint ip)
        {
            var result = "";
            for (var cnt = 0; cnt < 4; cnt++)
            {
                var tmp = ip & 0x000000FF;
                ip >>= 8;
               
                result += tmp.ToString();

                if (cnt != 3)
                {
                    result += ".";
                }
            }

            return result;
        }

        public static bool IpAddressToUint(
            string ipAddress,
            out uint ip)
        {
            ip = 0;

            uint[] ipArray = new uint[4];
            var strArr = ipAddress.Split('.');
            if (strArr.Length != 4)
            {
                return false;
            }

            var cnt = 0;

            foreach (var str in strArr)
            {
                if (str.Length > 0 && str.Length <= 3 && IsDiagits(str))
                {
                    ipArray[cnt] = System.Convert.ToUInt32(str);
                    if (ipArray[cnt] > 0xFF)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                cnt++;
            }

            foreach (var t in ipArray)
            {
                ip = ip << 8;

                ip = ip + t;
            }

            return true;
        }

        //标准的ip地址转换函数
        public static bool IpAddressToUintStandard(
            string ipAddress,
            out uint ip)
        {
            ip = 0;

            uint[] ipArray = new uint[4];
            var strArr = ipAddress.Split('.');
            if (strArr.Length != 4)
            {
                return false;
            }

            var cnt = 0;
            foreach (var str in strArr)
            {
                if (str.Length > 0 && str.Length <= 3 && IsDiagits(str))
                {
                    ipArray[cnt] = System.Convert.ToUInt32(str);
                    if (ipArray[cnt] > 0xFF)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                cnt++;
            }

            for (var i = 3; i >= 0; i--)
            {
                ip = ip << 8;

                ip = ip + ipArray[i];
            }

            return true;
        }


        /// <summary>
        /// Returns the number before the first dot, so "10.2.3" gives 10, while "v10.2" or ".5"
        /// give 0.
        /// </summary>
        public static int GetMajorVersion(string version)
        {
            var values = version.Split('.');
            if (values.Length >= 1 && !string.IsNullOrEmpty(values[0]) && IsDiagits(values[0]))
            {
                return System.Convert.ToInt32(values[0]);
            }

            return 0;
        }

        /// <summary>
        /// Counts characters above 127 as three and all others as one: "a中" is 2 characters plus 2
        /// extra, giving 4.
        /// </summary>
        public static int GetStringLength(string context)
        {
            var length = context.Length;

            foreach (char tmp in context)
            {
                if (tmp > 127)
                {
                    length = length + 2;
                }
            }

            return length;
        }

        // 获取截断的字符串
        public static string GetSubstring(string context, int length)
        {
            // Returns the longest prefix whose weighted width, as in GetStringLength, does not
            // exceed length. For "ab中d" with length 4 the running widths are 1, 2, 5, so the loop
            // stops at the third character and "ab" is returned; a length of 0 or less yields an
            // empty string.
            var cnt = 0;
            var i = 0;
            foreach (char tmp in context)
            {
                cnt++;
                if (tmp > 127)
                {
                    cnt = cnt + 2;
                }

                if (cnt > length)
                {
                    break;
                }

                i++;
            }

            return i < context.Length ? context.Substring(0, i) : context;
        }

        /// <summary>
        /// Orders strings naturally: runs of digits compare by numeric value, so "file9" precedes
        /// "file10", and other characters compare by UTF-16 code, so uppercase sorts before
        /// lowercase. A null argument throws ArgumentException.
        /// </summary>
        public class StringComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                if (x == null || y == null)
                {
                    throw new System.ArgumentException("Parameters can't be null");
                }

                var s1 = x;
                var s2 = y;
                var arr1 = s1.ToCharArray();
                var arr2 = s2.ToCharArray();
                var i = 0;
                var j = 0;
                while (i < arr1.Length && j < arr2.Length)
                {
                    if (char.IsDigit(arr1[i]) && char.IsDigit(arr2[j]))
                    {
                        // Leading zeros shared by both runs are skipped in pairs; if one run then
                        // has a zero where the other does not, the characters are compared
                        // directly, so "a01" ranks below "a1" because '0' < '1'.
                        while (i < arr1.Length && j < arr2.Length && arr1[i] == '0' && arr2[j] == '0')
                        {
                            i++;
                            j++;
                        }

                        if (i == arr1.Length && j == arr2.Length)
                        {
                            return 0;
                        }

                        if (i == arr1.Length)
                        {
                            return 1;
                        }

                        if (j == arr2.Length)
                        {
                            return -1;
                        }

                        if (arr1[i] == '0' || arr2[j] == '0')
                        {
                            if (arr1[i] > arr2[j])
                            {
                                return 1;
                            }

                            if (arr1[i] < arr2[j])
                            {
                                return -1;
                            }
                        }

                        var startI = "";
                        var startJ = "";
                        while (i < arr1.Length && char.IsDigit(arr1[i]))
                        {
                            startI += arr1[i].ToString();
                            i++;
                        }

                        while (j < arr2.Length && char.IsDigit(arr2[j]))
                        {
                            startJ += arr2[j].ToString();
                            j++;
                        }

                        // Once zeros are handled, the longer digit run is the larger number, and
                        // runs of equal length compare digit by digit: "9" against "10" returns -1
                        // on length alone.
                        if (startI.Length != startJ.Length)
                        {
                            return startI.Length > startJ.Length ? 1 : -1;
                        }

                        var cmpResult = string.Compare(startI, startJ, System.StringComparison.OrdinalIgnoreCase);
                        if (cmpResult != 0)
                        {
                            return cmpResult;
                        }
                    }
                    else
                    {
                        if (arr1[i] > arr2[j])
                        {
                            return 1;
                        }

                        if (arr1[i] < arr2[j])
                        {
                            return -1;
                        }

                        i++;
                        j++;
                    }
                }

                // Once either string runs out, the longer original string ranks higher, and equal
                // lengths count as equal.
                if (arr1.Length == arr2.Length)
                {
                    return 0;
                }

                return arr1.Length > arr2.Length ? 1 : -1;
            }
        }
    }
}
