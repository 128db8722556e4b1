// Stand-in for SharpConfig's Setting (library not served): one "Name = Value" line with typed views
// of the value. A missing value reads as "", 0, false or an empty array; arrays are written "{a,b}".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SharpConfig
{
    public class Setting
    {
        internal Setting(string name)
        {
            Name = name;
            RawValue = string.Empty;
        }

        public string Name { get; private set; }

        /// <summary>The value as it stands in the file.</summary>
        internal string RawValue { get; set; }

        public string StringValue
        {
            get { return Unquote(RawValue); }
            set { RawValue = value ?? string.Empty; }
        }

        public int IntValue
        {
            get
            {
                var text = StringValue.Trim();
                return text.Length == 0 ? 0 : int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
            }
            set { RawValue = value.ToString(CultureInfo.InvariantCulture); }
        }

        public bool BoolValue
        {
            get
            {
                switch (StringValue.Trim().ToLowerInvariant())
                {
                    case "":
                    case "false":
                    case "off":
                    case "no":
                    case "n":
                    case "0":
                        return false;
                    case "true":
                    case "on":
                    case "yes":
                    case "y":
                    case "1":
                        return true;
                    default:
                        // A value that is no known bool throws FormatException in this stub, where
                        // SharpConfig throws its own SettingValueCastException.
                        throw new FormatException("Setting '" + Name + "': '" + RawValue + "' is not a bool.");
                }
            }
            set { RawValue = value.ToString(); }
        }

        /// <summary>"{a,b,c}" as three strings; a plain value is an array of one, an empty value none.</summary>
        public string[] StringValueArray
        {
            get
            {
                var text = RawValue.Trim();
                if (text.Length == 0)
                {
                    return new string[0];
                }
                if (!(text.StartsWith("{") && text.EndsWith("}")))
                {
                    return new[] { Unquote(text) };
                }
                return SplitArray(text.Substring(1, text.Length - 2));
            }
            set
            {
                var builder = new StringBuilder("{");
                var items = value ?? new string[0];
                for (int i = 0; i < items.Length; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(',');
                    }
                    var item = items[i] ?? string.Empty;
                    builder.Append(item.IndexOfAny(new[] { ',', '"', '{', '}' }) >= 0 || item.Trim() != item
                        ? "\"" + item.Replace("\"", "\"\"") + "\""
                        : item);
                }
                RawValue = builder.Append('}').ToString();
            }
        }

        private static string[] SplitArray(string inner)
        {
            var items = new List<string>();
            if (inner.Trim().Length == 0)
            {
                return items.ToArray();
            }
            var current = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < inner.Length; i++)
            {
                char c = inner[i];
                if (c == '"')
                {
                    if (quoted && i + 1 < inner.Length && inner[i + 1] == '"')
                    {
                        current.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = !quoted;
                    }
                }
                else if (c == ',' && !quoted)
                {
                    items.Add(current.ToString().Trim());
                    current.Clear();
                }
                else
                {
                    current.Append(c);
                }
            }
            items.Add(current.ToString().Trim());
            return items.ToArray();
        }

        private static string Unquote(string text)
        {
            var trimmed = text.Trim();
            if (trimmed.Length >= 2 && trimmed[0] == '"' && trimmed[trimmed.Length - 1] == '"')
            {
                return trimmed.Substring(1, trimmed.Length - 2);
            }
            return text;
        }
    }
}
