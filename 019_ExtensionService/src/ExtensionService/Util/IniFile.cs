/*
 * Reads one value from an INI file in a single pass over its lines, without caching, so each call
 * reads the file again.
 */
namespace ExtensionMangerExtensions
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// 读取INI文件([section] 下的 key=value)
    /// </summary>
    public static class IniFile
    {
        /// <summary>
        /// 读取一个键的值；文件、节或键不存在时返回def
        /// </summary>
        public static string ReadIniData(string section, string key, string def, string file)
        {
            if (!File.Exists(file))
            {
                return def;
            }

            bool inSection = false;
            foreach (string rawLine in File.ReadAllLines(file, Encoding.Default))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // Section and key matches ignore case and surrounding spaces. Any later header
                    // turns inSection off unless it has the same name, so a section that appears
                    // twice is searched in both places.
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }

                int index = line.IndexOf('=');
                if (inSection && index > 0 && string.Equals(line.Substring(0, index).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    // The first match wins, and its value is everything after the first '=',
                    // trimmed; for example, "Name = A=B" returns "A=B". A line starting with '='
                    // is skipped.
                    return line.Substring(index + 1).Trim();
                }
            }

            return def;
        }
    }
}
