// Stand-in for the SharpConfig library (not served by the package registry): the INI reading and
// writing that IxvaRix.Base's GlobalConfigFileDao calls. Own code, only the members that caller uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SharpConfig
{
    /// <summary>A set of [Section] blocks, each holding "Name = Value" lines.</summary>
    public class Configuration
    {
        private readonly List<Section> _sections = new List<Section>();

        /// <summary>When set, '#' or ';' after a value belongs to the value.</summary>
        public static bool IgnoreInlineComments { get; set; }

        /// <summary>Comment lines are dropped when reading (they are never kept by this stand-in).</summary>
        public static bool IgnorePreComments { get; set; }

        /// <summary>Returns the named section, adding an empty one when it is missing.</summary>
        public Section this[string name]
        {
            get
            {
                var section = Find(name);
                if (section == null)
                {
                    section = new Section(name);
                    _sections.Add(section);
                }
                return section;
            }
        }

        public bool Contains(string sectionName)
        {
            return Find(sectionName) != null;
        }

        public static Configuration LoadFromFile(string filename)
        {
            var configuration = new Configuration();
            Section current = null;
            int lineNumber = 0;
            foreach (var rawLine in File.ReadAllLines(filename, Encoding.UTF8))
            {
                lineNumber++;
                var line = rawLine.Trim();
                // Comment lines are skipped here and never written back on save, whereas
                // SharpConfig keeps the comments of sections and settings and writes them out
                // again.
                if (line.Length == 0 || line[0] == '#' || line[0] == ';')
                {
                    continue;
                }
                if (line[0] == '[')
                {
                    int close = line.IndexOf(']');
                    if (close < 0)
                    {
                        // Malformed lines throw FormatException in this stub, where SharpConfig
                        // throws its own ParserException.
                        throw new FormatException("Line " + lineNumber + ": section header without ']'.");
                    }
                    current = configuration[line.Substring(1, close - 1).Trim()];
                    continue;
                }
                int equal = line.IndexOf('=');
                if (equal < 0)
                {
                    throw new FormatException("Line " + lineNumber + ": setting without '='.");
                }
                if (current == null)
                {
                    current = configuration["$SharpConfigDefaultSection"];
                }
                var value = line.Substring(equal + 1);
                if (!IgnoreInlineComments)
                {
                    value = StripInlineComment(value);
                }
                current[line.Substring(0, equal).Trim()].RawValue = value.Trim();
            }
            return configuration;
        }

        public void SaveToFile(string filename)
        {
            var builder = new StringBuilder();
            foreach (var section in _sections)
            {
                builder.Append('[').Append(section.Name).Append(']').AppendLine();
                foreach (var setting in section.Settings)
                {
                    builder.Append(setting.Name).Append(" = ").Append(setting.RawValue).AppendLine();
                }
                builder.AppendLine();
            }
            File.WriteAllText(filename, builder.ToString(), new UTF8Encoding(false));
        }

        private Section Find(string name)
        {
            return _sections.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static string StripInlineComment(string value)
        {
            bool quoted = false;
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && (value[i] == '#' || value[i] == ';'))
                {
                    return value.Substring(0, i);
                }
            }
            return value;
        }
    }
}
