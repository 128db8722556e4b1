/*
 * Static helpers for the base library; the only shared state is the lock LogHelper uses to
 * serialise its appends. LogHelper turns one exception into one timestamped line in a per-day file
 * and swallows its own failures. IniFileHelper reads and rewrites whole INI files, and both its
 * read and its write find a key through the same section-aware scan. FileSystemHelper skips work
 * when the source is missing, and IdentifyHelper packs parent and child ids into 16-bit levels of
 * one ulong.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using IxvaRix.Base.Bll;

namespace IxvaRix.Base
{
    /// <summary>
    /// Appends errors to a daily file in ConfigFileHelper.GetLogPath().
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// One lock for the whole process, so appends from concurrent threads do not interleave
        /// inside a line; it does not coordinate with other processes writing the same file.
        /// </summary>
        private static readonly object Locker = new object();

        /// <summary>
        /// Writes "time [type] DeclaringType.Method: exception", where the exception part is its
        /// ToString text with message and stack trace; a null method gives ".: " before the
        /// exception.
        /// </summary>
        public static void WriteToFile(MethodBase method, LogType type, Exception exception)
        {
            try
            {
                var folder = ConfigFileHelper.GetLogPath();
                // CreateDirectory does nothing when the folder already exists, so it is safe to
                // call on every write.
                Directory.CreateDirectory(folder);
                // The name is the local date as yyyyMMdd, so a new file starts when the day
                // changes.
                var file = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd") + ".log");
                var text = string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}.{3}: {4}{5}",
                    DateTime.Now,
                    type,
                    method == null || method.DeclaringType == null ? string.Empty : method.DeclaringType.FullName,
                    method == null ? string.Empty : method.Name,
                    exception,
                    Environment.NewLine);
                // Only the append is locked; the text is formatted before taking the lock.
                lock (Locker)
                {
                    File.AppendAllText(file, text, Encoding.UTF8);
                }
            }
            catch (Exception)
            {
                // Logging never throws into the caller's error path.
            }
        }
    }

    /// <summary>
    /// Reads and writes "key=value" entries under "[section]" headers of an INI file.
    /// </summary>
    public static class IniFileHelper
    {
        /// <summary>
        /// Returns def when the file is missing or the key is absent from the section; section and
        /// key match case-insensitively.
        /// </summary>
        public static string IniGetStringValue(string file, string section, string key, string def)
        {
            if (!File.Exists(file))
            {
                return def;
            }
            var lines = File.ReadAllLines(file, Encoding.UTF8);
            var at = FindKey(lines, section, key);
            if (at < 0)
            {
                return def;
            }
            // FindKey only returns lines with '=' past position 0; the value is everything after
            // the first '=', trimmed, so "Url = a=b " gives "a=b".
            return lines[at].Substring(lines[at].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Loads the whole file, edits the list in memory and writes every line back; a missing
        /// file starts as an empty list.
        /// </summary>
        public static void IniWriteValue(string file, string section, string key, string value)
        {
            var lines = new List<string>(File.Exists(file) ? File.ReadAllLines(file, Encoding.UTF8) : new string[0]);
            var entry = key + "=" + value;
            var at = FindKey(lines, section, key);
            if (at >= 0)
            {
                // The old line is replaced whole, so spacing around '=' and the key's original
                // case are not kept.
                lines[at] = entry;
            }
            else
            {
                var header = lines.FindIndex(l => IsHeader(l, section));
                if (header < 0)
                {
                    // An absent section is appended at the end of the file, header first.
                    lines.Add("[" + section + "]");
                    lines.Add(entry);
                }
                else
                {
                    // The new key goes at the end of its section: for ["[A]","x=1","[B]"] and key
                    // y in A, header is 0, next is 2, and y=2 is inserted at 2, before "[B]"; when
                    // the section is last, next is -1 and the entry is appended.
                    var next = lines.FindIndex(header + 1, l => l.TrimStart().StartsWith("["));
                    lines.Insert(next < 0 ? lines.Count : next, entry);
                }
            }
            File.WriteAllLines(file, lines, Encoding.UTF8);
        }

        /// <summary>
        /// Returns the index of the first matching key line, or -1; every header line switches
        /// inSection, so a section that appears twice is searched in both places and lines before
        /// the first header never match.
        /// </summary>
        private static int FindKey(IList<string> lines, string section, string key)
        {
            var inSection = false;
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i].Trim();
                if (line.StartsWith("["))
                {
                    // Going false on another header keeps same-named keys of later sections from
                    // matching.
                    inSection = IsHeader(line, section);
                }
                else if (inSection && line.IndexOf('=') > 0
                         && line.Substring(0, line.IndexOf('=')).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private static bool IsHeader(string line, string section)
        {
            // Only the whole line is trimmed, so "[ A ]" does not match section "A".
            return line.Trim().Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// File and folder operations used by CompressionHelper and AppInfoServiceImpl.
    /// </summary>
    public static class FileSystemHelper
    {
        public static void DeleteFile(string file)
        {
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        public static void DirectoryDelete(string directory)
        {
            if (Directory.Exists(directory))
            {
                // Deletes recursively, including all files and subfolders.
                Directory.Delete(directory, true);
            }
        }

        /// <summary>
        /// Moves a folder with its content; a missing source folder is left alone.
        /// </summary>
        public static void DirectoryMove(string source, string destination)
        {
            if (!Directory.Exists(source))
            {
                return;
            }
            // Creating the parent first lets Move succeed when the destination's folder chain does
            // not yet exist.
            var parent = Path.GetDirectoryName(Path.GetFullPath(destination));
            if (!string.IsNullOrEmpty(parent))
            {
                Directory.CreateDirectory(parent);
            }
            Directory.Move(source, destination);
        }

        /// <summary>
        /// The path of <paramref name="path"/> seen from <paramref name="rootPath"/>, "" for the root itself.
        /// </summary>
        public static string GetRelativePath(string path, string rootPath)
        {
            // Both paths are made absolute and lose trailing separators, so "C:\r\" and "C:\r"
            // compare equal.
            var full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var root = Path.GetFullPath(rootPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (full.Equals(root, StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }
            // Matching root plus a separator keeps "C:\rx" from counting as inside "C:\r"; for
            // "C:\r\sub\f.txt" the result is "sub\f.txt".
            if (full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                return full.Substring(root.Length + 1);
            }
            // A path outside the root comes back absolute, not as a "..\" path.
            return full;
        }

        /// <summary>
        /// Creates and returns a new empty folder under the system temp folder.
        /// </summary>
        public static string GetTempPath()
        {
            // The "N" GUID format is 32 hex digits without hyphens, giving a fresh folder name;
            // the caller removes it.
            var directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            return directory;
        }
    }

    /// <summary>
    /// Hierarchical ids: each level takes 16 bits, the low 16 bits are the serial number inside
    /// the parent.
    /// </summary>
    public static class IdentifyHelper
    {
        public static int GetIdentitySn(ulong identity)
        {
            // For 0x10003 the serial number is 3.
            return (int)(identity & 0xFFFF);
        }

        public static ulong GetNewChildIdentity(ulong parentIdentity, int sn)
        {
            // Parent 0x1 with sn 3 gives 0x10003; the ushort cast keeps only the low 16 bits of
            // sn, and bits of the parent shifted past bit 63 are lost, so four levels fit.
            return (parentIdentity << 16) | (ushort)sn;
        }

        public static ulong GetNextIdentity(ulong identity)
        {
            // Adds one to the low 16-bit serial number; from 0xFFFF the carry moves into the
            // parent's level.
            return identity + 1;
        }
    }

    public static class SerializationUtil
    {
        public static object DeserializeXml(Type type, string file)
        {
            // The stream is closed even when deserialisation throws; the caller casts the returned
            // object to the type it asked for.
            using (var stream = File.OpenRead(file))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }
    }
}
