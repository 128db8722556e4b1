using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GARDERA.DRALAVIA.EasyConfig;

// The program's package business and settings are process-wide: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Offline.Tests
{
    /// <summary>
    /// Points the program's data folder (and so AppConfig.SupportPackageDirectory) at a fresh
    /// temporary root and installs the shipped sample package (PMC-53A, Modbus) in it, once per
    /// test run. DevSupportServiceImpl joins paths with '\'; on a '/' system each file is also
    /// written under the names those joins produce (as tests/SupportPackage.Tests does).
    /// </summary>
    internal static class PackageRoot
    {
        public const string Model = "PMC-53A";
        public const string Protocol = "Modbus";
        public const string TwinModel = "PMC-53A-Twin";

        private static readonly object Gate = new object();
        private static string _root;

        /// <summary>A fresh working folder under the temporary root.</summary>
        public static string NewFolder()
        {
            Install();
            var dir = Path.Combine(_root, "work", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The model as the new-config dialog hands it on: the package's first protocol entry
        /// ("Modbus V1.3") split at its last 'v', then the package loaded for it.
        /// </summary>
        public static DeviceModelInfo PackageModel(string modelName = Model)
        {
            Install();
            var packages = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            string entry = packages.GetSupportProtocolVersions(modelName)[0];
            int index = entry.ToLowerInvariant().LastIndexOf("v", StringComparison.Ordinal);
            var model = new DeviceModel
            {
                Model = modelName,
                Protocol = entry.Substring(0, index).Trim(),
                ProtocolVersion = entry.Substring(index).Trim()
            };
            // Each option box starts on its first choice.
            foreach (var option in packages.GetSupportOptions(modelName).Where(o => !o.IsOptional))
            {
                model.Options.Add(option.Name, option.OptCmdLst[0].Key);
            }
            string id = packages.LoadSupportPackage(model.Model, model.Protocol, model.ProtocolVersion);
            return new DeviceModelInfo(model, id);
        }

        public static void Install()
        {
            lock (Gate)
            {
                if (_root != null)
                {
                    return;
                }
                var root = Path.Combine(Path.GetTempPath(), "offline-tests-" + Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
                string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SamplePackage");
                foreach (var file in Directory.GetFiles(sample))
                {
                    string text = File.ReadAllText(file);
                    Save(Model + "_" + Protocol, Path.GetFileName(file), text);
                    // The twin: the same package under another model name, whose parameter page
                    // has a sibling of the same tag (Attribute), for copying a group onto it.
                    text = text.Replace("\"" + Model + "\"", "\"" + TwinModel + "\"").Replace(">" + Model + "<", ">" + TwinModel + "<");
                    if (Path.GetFileName(file) == "model.xml")
                    {
                        var doc = XDocument.Parse(text);
                        var page = doc.Root.Element("Config").Element("Page");
                        page.SetAttributeValue("Attribute", "Setup");
                        var sibling = new XElement(page);
                        sibling.SetAttributeValue("Name", "Basic 2");
                        page.AddAfterSelf(sibling);
                        text = doc.ToString();
                    }
                    Save(TwinModel + "_" + Protocol, Path.GetFileName(file), text);
                }
                _root = root;
            }
        }

        private static void Save(string packageName, string fileName, string text)
        {
            string packageDir = Path.Combine(AppConfig.SupportPackageDirectory, packageName);
            Directory.CreateDirectory(packageDir);
            File.WriteAllText(Path.Combine(packageDir, fileName), text);
            if (Path.DirectorySeparatorChar != '\\')
            {
                File.WriteAllText(Path.Combine(packageDir, "\\" + fileName), text);
                File.WriteAllText(packageDir + "\\" + fileName, text);
            }
        }
    }
}
