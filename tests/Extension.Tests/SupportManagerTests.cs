using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using ExtensionService.Entity;
using ExtensionService.Interface;
using ExtensionService.ServiceImpl;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework;
using Xunit;

// Both classes drive the process-wide ExtensionManager singleton.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Extension.Tests
{
    using Extension = ExtensionService.Entity.Extension;
    using HostResources = GARDERA.DRALAVIA.EasyConfig.Properties.Resources;

    /// <summary>
    /// The main program's side of the extension manager (SurportMangerService): the extension service is
    /// started and its events are joined to the host's handlers as SurportMangerService.Initial does, and
    /// packages are installed through the manager's UI service. Initial, the after-installation and the
    /// uninstalled handlers name WPF types (a message box, EasyConfigWorkbench) that Mono cannot load, so
    /// those two handlers are stood in for by the calls they make (<see cref="AfterInstallation"/>,
    /// <see cref="Uninstalled"/>); the version gate, the lock and the uninstall check are the host's own.
    /// </summary>
    public class SupportManagerTests : IDisposable
    {
        private static readonly Type Host = typeof(SurportMangerService);
        private static readonly string SampleDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PMC-53A_Modbus");

        /// <summary>The program's name, which the packages are built for.</summary>
        private const string PackageAppName = "PMC-EasyConfig";

        private readonly string _root;
        private readonly string _installPath;
        private readonly string _importPath;
        private readonly string _appName;
        private readonly ExtensionServiceImpl _service;
        private readonly ISupportPackageManagementBusiness _business;
        private readonly EventHandler<ExtensionValidateArgs> _beforeInstall = Handler<ExtensionValidateArgs>("OnValidateExtensionBeforeInstallation");
        private readonly EventHandler<ExtensionValidateArgs> _beforeUninstall = Handler<ExtensionValidateArgs>("OnValidateExtensionBeforeUninstallation");
        private readonly EventHandler<PackageReferenceStateChangedEventArgs> _referenceChanged =
            Handler<PackageReferenceStateChangedEventArgs>("OnPackageReferenceStateChanged");
        private readonly List<string> _supportPackagePaths = new List<string>();

        /// <summary>
        /// The manager reads the update-server settings once; they are pointed at the stand-in first.
        /// </summary>
        static SupportManagerTests()
        {
            RuntimeHelpers.RunClassConstructor(typeof(ExtensionManagerTests).TypeHandle);
        }

        public SupportManagerTests()
        {
            _root = Path.Combine(Path.GetTempPath(), "SupportManagerTests_" + Guid.NewGuid().ToString("N"));
            _installPath = Path.Combine(_root, "SupportPackage");
            _importPath = Path.Combine(_root, "import");
            Directory.CreateDirectory(_installPath);
            Directory.CreateDirectory(_importPath);
            typeof(AppConfig).GetProperty("SupportPackageDirectory").SetValue(null, _installPath);

            _appName = AdvancedConfigManager.OemConfig.ObtainNewAppName(HostResources.Main_SoftName);
            _service = new ExtensionServiceImpl();
            _service.Initialize(_appName, HostResources.AboutWin_Ver, AppConfig.SupportPackageDirectory);
            Host.GetField("_service", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, _service);
            _service.ValidateExtensionBeforeInstallation += _beforeInstall;
            _service.ValidateExtensionAfterInstallation += AfterInstallation;
            _service.ValidateExtensionBeforeUninstallation += _beforeUninstall;
            _service.NotifyUninstalledExtension += Uninstalled;
            _business = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            _business.PackageReferenceStateChanged += _referenceChanged;
        }

        public void Dispose()
        {
            _business.PackageReferenceStateChanged -= _referenceChanged;
            _service.ValidateExtensionBeforeInstallation -= _beforeInstall;
            _service.ValidateExtensionAfterInstallation -= AfterInstallation;
            _service.ValidateExtensionBeforeUninstallation -= _beforeUninstall;
            _service.NotifyUninstalledExtension -= Uninstalled;
            // The support list and the add-in tree live for the whole process.
            foreach (string path in _supportPackagePaths)
            {
                try
                {
                    _business.UninstallPackage(path);
                }
                catch (Exception)
                {
                }
            }
            foreach (AddIn addIn in AddInTree.AddIns.Where(a => a.FileName.StartsWith(_root)).ToList())
            {
                AddInTree.RemoveAddIn(addIn);
            }
            try
            {
                Directory.Delete(_root, true);
            }
            catch (IOException)
            {
            }
        }

        [Fact]
        public void SupportPackageExtIsInstalledAndFoundByTheSupportPackageLoader()
        {
            BuildExt("PMC-53A.ext", "1.0.0", "Modbus", "PMC-53A_Modbus", Directory.GetFiles(SampleDir));

            ExtensionOperateArgs result = Install(ListImportFolder().Single());

            Assert.True(result.OpResult == OperateResult.kSuccess, result.ErrorMsg);
            Extension installed = _service.InstalledExtension.Single();
            Assert.Contains("PMC-53A", _business.GetSupportDeviceModels());
            Assert.Equal(new[] { "Modbus V1.3" }, _business.GetSupportProtocolVersions("PMC-53A"));
            string packageId = _business.LoadSupportPackage("PMC-53A", "Modbus", "V1.3");
            Assert.Equal(installed.Path, _business.QueryPackagePathById(packageId));

            // After a restart the loader finds the package in the support package folder.
            var restarted = new GARDERA.DRALAVIA.SupportPackage.Src.Util.DevSupportServiceImpl();
            string message = string.Empty;
            Assert.True(restarted.Initialization(AppConfig.SupportPackageDirectory, ref message), message);
            Assert.Equal(new[] { "PMC-53A" }, restarted.GetDevSupportLst().DevLst.Select(d => d.DevType));
        }

        [Fact]
        public void PackageInUseIsLockedAndUninstallUnloadsItOnceReleased()
        {
            BuildExt("PMC-53A.ext", "1.0.0", "Modbus", "PMC-53A_Modbus", Directory.GetFiles(SampleDir));
            Assert.Equal(OperateResult.kSuccess, Install(ListImportFolder().Single()).OpResult);
            string packageId = _business.LoadSupportPackage("PMC-53A", "Modbus", "V1.3");
            string folder = Path.Combine(_installPath, "PMC-53A_Modbus");

            // An open configuration file references the package: the host locks it.
            _business.AddPackageReference(packageId);
            Extension locked = ExtensionManagerTests.List(ExtensionManagerService.ListLocalExtension).Single();
            ExtensionOperateArgs refused = ExtensionManagerTests.Operate(() => ExtensionManagerService.UninstallExtension(locked));

            Assert.False(locked.IsEnableUninstall);
            Assert.Equal(OperateResult.kFailed, refused.OpResult);
            Assert.True(Directory.Exists(folder));
            Assert.Contains("PMC-53A", _business.GetSupportDeviceModels());

            _business.RemovePackageReference(packageId);
            Extension released = ExtensionManagerTests.List(ExtensionManagerService.ListLocalExtension).Single();
            ExtensionOperateArgs done = ExtensionManagerTests.Operate(() => ExtensionManagerService.UninstallExtension(released));

            Assert.True(done.OpResult == OperateResult.kSuccess, done.ErrorMsg);
            Assert.False(Directory.Exists(folder));
            Assert.DoesNotContain("PMC-53A", _business.GetSupportDeviceModels());
        }

        [Fact]
        public void PackageNeedingANewerProgramIsRefusedByTheVersionGate()
        {
            // The program is V2.06.01 (AboutWin_Ver); the package asks for 2.6.2.
            BuildExt("PMC-53A.ext", "2.6.2", "Modbus", "PMC-53A_Modbus", Directory.GetFiles(SampleDir));

            ExtensionOperateArgs result = Install(ListImportFolder().Single());

            Assert.Equal(OperateResult.kFailed, result.OpResult);
            Assert.Equal(HostResources.Prompt_VerUnmatch, result.ErrorMsg);
            Assert.Empty(_service.InstalledExtension);
            Assert.Empty(Directory.GetDirectories(_installPath));
            Assert.DoesNotContain("PMC-53A", _business.GetSupportDeviceModels());
        }

        [Fact]
        public void FunctionAddInIsLoadedIntoTheAddInTreeUnderThePackagePath()
        {
            string addIn = Path.Combine(_root, "DemoTool.addin");
            File.WriteAllText(addIn,
                "<AddIn name=\"DemoTool\"><Runtime><Import assembly=\"mscorlib\"/></Runtime>" +
                "<Path name=\"/Workbench/Tools/DemoTool\"><Class id=\"Builder\" class=\"System.Text.StringBuilder\"/></Path></AddIn>");
            BuildExt("DemoTool.ext", "1.0.0", "function", "DemoTool", addIn);

            ExtensionOperateArgs result = Install(ListImportFolder().Single());

            Assert.True(result.OpResult == OperateResult.kSuccess, result.ErrorMsg);
            AddIn loaded = AddInTree.AddIns.Single(a => a.Name == "DemoTool");
            Assert.Equal(Path.Combine(_installPath, "DemoTool_function", "DemoTool.addin"), loaded.FileName);
            Assert.IsType<System.Text.StringBuilder>(AddInTree.BuildItems<object>("/Workbench/Tools/DemoTool", null, true).Single());

            // On uninstall the host takes out the add-ins whose folder is the package's path or lies below it.
            Assert.Equal(_service.InstalledExtension.Single().Path, Path.GetDirectoryName(loaded.FileName));
        }

        [Fact]
        public void AddInFilesAreIndexedForLockingAtEveryDepthOfTheSupportPackageFolder()
        {
            foreach (string folder in new[] { "A", Path.Combine("B", "C"), Path.Combine("D", "E", "F") })
            {
                Directory.CreateDirectory(Path.Combine(_installPath, folder));
                File.WriteAllText(Path.Combine(_installPath, folder, Path.GetFileName(folder) + ".addin"), "<AddIn/>");
            }
            var index = new Dictionary<string, string>();
            Host.GetField("_funcExtensionDictionary", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, index);

            // As SurportMangerService.Initial builds the index at the start.
            Host.GetMethod("FindAddin", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new DirectoryInfo(_installPath) });

            Assert.Equal(new[] { "A", "C", "F" }, index.Values.OrderBy(v => v));
            Assert.Equal("C", index[Path.Combine(_installPath, "B", "C")]);
        }

        /// <summary>The .ext files of the import folder, which is then kept as the default, as the manager's window does.</summary>
        private List<Extension> ListImportFolder()
        {
            List<Extension> found = ExtensionManagerTests.List(() => ExtensionManagerService.ListNotInstallExtensionInPath(_importPath));
            ExtensionManagerService.SetDefaultImportPath(_importPath);
            return found;
        }

        private ExtensionOperateArgs Install(Extension extension)
        {
            return ExtensionManagerTests.Operate(() => ExtensionManagerService.InstallExtension(extension));
        }

        /// <summary>
        /// The calls OnValidateExtensionAfterInstallation makes, without its menu refresh and log: a function
        /// package's .addin files go into the add-in tree, any other package to the support-package business.
        /// </summary>
        private void AfterInstallation(object sender, ExtensionValidateArgs arg)
        {
            string packagePath = arg.Extension.Path;
            if (arg.Extension.Type.ToLowerInvariant() == "function")
            {
                AddInTree.Load(new List<string>(Directory.GetFiles(packagePath, "*.addin", SearchOption.AllDirectories)), new List<string>());
            }
            else
            {
                _supportPackagePaths.Add(packagePath);
                MonoPackagePaths(packagePath);
                _business.InstallPackage(packagePath);
            }
            arg.Result = ValidateResult.kOk;
        }

        /// <summary>The call OnNotifyUninstalledExtension makes for a support package.</summary>
        private void Uninstalled(object sender, ExtensionArgs arg)
        {
            if (arg.Extension.Type.ToLowerInvariant() != "function")
            {
                _business.UninstallPackage(arg.Extension.Path);
            }
        }

        /// <summary>
        /// Mono only: DevSupportServiceImpl joins the package folder and its file names with '\' and
        /// splits file paths on it, so each file of a freshly installed support package is also written
        /// under the names those joins and splits produce on a '/' system.
        /// </summary>
        private static void MonoPackagePaths(string packagePath)
        {
            if (Path.DirectorySeparatorChar == '\\')
            {
                return;
            }
            foreach (string file in Directory.GetFiles(packagePath))
            {
                string name = Path.GetFileName(file);
                File.Copy(file, packagePath + "\\" + name);
                File.Copy(file, Path.Combine(packagePath, "\\" + name));
            }
        }

        /// <summary>An .ext in the import folder: PackInfo.ini and the given files in one folder.</summary>
        private void BuildExt(string fileName, string appVersion, string type, string folder, params string[] files)
        {
            string title = Path.GetFileNameWithoutExtension(fileName);
            using (var zip = ZipFile.Open(Path.Combine(_importPath, fileName), ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("PackInfo.ini").Open()))
                {
                    writer.Write("[PackInfo]\r\nguid=22222222-0000-0000-0000-" + Math.Abs(title.GetHashCode()).ToString("D12") +
                                 "\r\nappName=" + PackageAppName + "\r\nappVer=" + appVersion + "\r\ntitle=" + title + "\r\nversion=1.0.0\r\n" +
                                 "desc=" + title + "\r\ndetails=<p>" + title + "</p>\r\nauthor=tester\r\ndate=2026-12-01\r\ntype=" + type + "\r\n");
                }
                foreach (string file in files)
                {
                    zip.CreateEntryFromFile(file, folder + "/" + Path.GetFileName(file));
                }
            }
        }

        private static EventHandler<T> Handler<T>(string name)
        {
            return (EventHandler<T>)Delegate.CreateDelegate(typeof(EventHandler<T>), Host.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static));
        }
    }
}
