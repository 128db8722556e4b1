using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SupportPackage.Tests
{
    /// <summary>
    /// Lays the shipped sample package out under a fresh root, as the program's SupportPackage
    /// directory holds it. DevSupportServiceImpl joins paths with '\' and splits file names on it;
    /// on a '/' system each file is also written under the names those joins and splits produce
    /// (File.Exists takes the '\' literally, XDocument.Load reads it as '/').
    /// </summary>
    internal sealed class PackageFolder : IDisposable
    {
        public static readonly string SampleDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SamplePackage");

        public PackageFolder()
        {
            Root = Path.Combine(Path.GetTempPath(), "sp-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
        }

        public string Root { get; private set; }

        /// <summary>
        /// The sample files, each passed through <paramref name="edit"/> (file name, document).
        /// </summary>
        public static Dictionary<string, XDocument> Sample(Action<string, XDocument> edit = null)
        {
            var files = new Dictionary<string, XDocument>();
            foreach (var path in Directory.GetFiles(SampleDir, "*.xml"))
            {
                var doc = XDocument.Load(path);
                if (edit != null)
                {
                    edit(Path.GetFileName(path), doc);
                }
                files.Add(Path.GetFileName(path), doc);
            }
            return files;
        }

        public void Add(string packageName, Dictionary<string, XDocument> files)
        {
            var dir = Path.Combine(Root, packageName);
            Directory.CreateDirectory(dir);
            foreach (var file in files)
            {
                file.Value.Save(Path.Combine(dir, file.Key));
                if (Path.DirectorySeparatorChar != '\\')
                {
                    file.Value.Save(Path.Combine(dir, "\\" + file.Key));
                    file.Value.Save(Path.Combine(Root, packageName + "\\" + file.Key));
                }
            }
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
