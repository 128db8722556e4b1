/*
 * Tests the extension manager end to end. Each test builds .ext zip packages holding a
 * PackInfo.ini, starts list, install or uninstall commands through the static
 * ExtensionManagerService, and waits for the answer on its static events through List and Operate,
 * which turn that answer into a return value. Every test instance initialises its own
 * ExtensionServiceImpl over a fresh temp folder, so installs and the LocalConfig.xml registry are
 * not shared between tests. The static constructor first points the update-server settings at a
 * free local port, which the remote-list test later serves with UpdateServer. Dispose unhooks the
 * unsigned-package prompt and deletes the test's folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using ExtensionServer;
using ExtensionService.Entity;
using ExtensionService.Interface;
using ExtensionService.Properties;
using ExtensionService.ServiceImpl;
using Xunit;

namespace Extension.Tests
{
    using Extension = ExtensionService.Entity.Extension;

    /// <summary>
    /// The extension manager's jobs through ExtensionServiceImpl (as the host starts it) and the
    /// UI's ExtensionManagerService, whose commands run on worker threads and answer through static
    /// events. The manager is a process-wide singleton, so the tests stay in one class.
    /// </summary>
    public class ExtensionManagerTests : IDisposable
    {
        private const string AppName = "EasyConfig";
        /// <summary>
        /// Chosen once per process by the static constructor. Any UpdateServer a test starts must
        /// listen on this port, because the settings already hold a URL built from it.
        /// </summary>
        private static readonly int ServerPort;

        private readonly string _root;
        private readonly string _installPath;
        private readonly string _importPath;
        private readonly ExtensionServiceImpl _service;
        private readonly List<string> _unsignedAsked = new List<string>();
        private readonly EventHandler<NonSignatrueEventArgs> _askUnsigned;
        private bool _cancelUnsigned;
        private readonly string _managerTemp;
        private readonly string[] _managerTempBefore;

        /// <summary>
        /// The update-server settings point at the stand-in's port on this machine before the manager
        /// first reads them.
        /// </summary>
        static ExtensionManagerTests()
        {
            // Binding port 0 lets the operating system pick a free port. The listener is stopped
            // at once so UpdateServer can bind the same port later.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            ServerPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = string.Format("http://127.0.0.1:{0}/Extensions/", ServerPort);
            // All three server paths get the same URL, so whichever path the manager tries, it
            // reaches the same local server.
            Settings.Default["WanServerPath"] = url;
            Settings.Default["WanServerPathBak"] = url;
            Settings.Default["LanServerPath"] = url;
        }

        public ExtensionManagerTests()
        {
            // The "N" format gives 32 hex digits without hyphens, so each test instance gets its
            // own root folder and never sees another test's packages.
            _root = Path.Combine(Path.GetTempPath(), "ExtensionTests_" + Guid.NewGuid().ToString("N"));
            _installPath = Path.Combine(_root, "SupportPackage");
            _importPath = Path.Combine(_root, "import");
            Directory.CreateDirectory(_installPath);
            Directory.CreateDirectory(_importPath);
            // Each start of the manager makes an unzip folder here; the test's ones go in Dispose.
            _managerTemp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "temp");
            // Snapshot of the Extension* folders that already exist. Dispose deletes only the
            // folders that appear after this point. If the temp folder is missing, the snapshot is
            // an empty array.
            _managerTempBefore = Directory.Exists(_managerTemp) ? Directory.GetDirectories(_managerTemp, "Extension*") : new string[0];

            _service = new ExtensionServiceImpl();
            // A new service per test reads the registry from this test's own install path.
            _service.Initialize(AppName, "V2.1.0", _installPath);

            // The user's answer to "install this unsigned package?".
            _askUnsigned = (s, e) =>
            {
                // The title is recorded so a test can check which packages prompted. Cancel is
                // read from _cancelUnsigned when the prompt fires, so a test sets that field
                // before the install it wants declined.
                _unsignedAsked.Add(e.Extension.Title);
                e.Cancel = _cancelUnsigned;
            };
            // The event is static. Without the removal in Dispose, handlers from earlier test
            // instances would also answer the prompt and record titles.
            ExtensionManagerService.InstallingNonSignatureExtension += _askUnsigned;
        }

        public void Dispose()
        {
            ExtensionManagerService.InstallingNonSignatureExtension -= _askUnsigned;
            var folders = new List<string> { _root };
            // The test's own root plus only the unzip folders created since the constructor ran.
            folders.AddRange(Directory.GetDirectories(_managerTemp, "Extension*").Except(_managerTempBefore));
            foreach (string folder in folders)
            {
                try
                {
                    // An IOException is swallowed so a folder that is still held open does not
                    // fail the test.
                    Directory.Delete(folder, true);
                }
                catch (IOException)
                {
                }
            }
        }

        [Fact]
        public void SupportPackageFromFileIsInstalledIntoItsFolderAndRegistered()
        {
            BuildExt(Path.Combine(_importPath, "PMC-340.ext"), PackInfo("11111111-0000-0000-0000-000000000001", "PMC-340", "1.2.0", "Modbus"),
                "PMC-340/Version.xml", "PMC-340/Model.xml");
            var installed = new List<Extension>();
            _service.NotifyInstalledExtension += (s, e) => installed.Add(e.Extension);

            // Only packages in the folder that are not yet installed are listed, and they come
            // back in the kNoInstall state.
            Extension found = List(() => ExtensionManagerService.ListNotInstallExtensionInPath(_importPath)).Single();
            Assert.Equal("PMC-340", found.Title);
            Assert.Equal(ExtState.kNoInstall, found.ExtState);

            ExtensionOperateArgs result = Operate(() => ExtensionManagerService.InstallExtension(found));

            Assert.Equal(OperateResult.kSuccess, result.OpResult);
            // BuildExt writes no zip comment, so the package is unsigned and the prompt fires
            // exactly once. _cancelUnsigned is false, so the install goes ahead.
            Assert.Equal(new[] { "PMC-340" }, _unsignedAsked);
            // The install folder is named title_type. For example, PMC-340 and Modbus give
            // PMC-340_Modbus, and the files under the archive's PMC-340/ folder land directly in
            // it.
            string folder = Path.Combine(_installPath, "PMC-340_Modbus");
            Assert.True(File.Exists(Path.Combine(folder, "Version.xml")));
            Assert.True(File.Exists(Path.Combine(folder, "Model.xml")));
            // The host is told where the package went, which is how it loads it.
            Assert.Equal(Path.GetFullPath(folder), Path.GetFullPath(installed.Single().Path));

            // The registry survives a restart: a new start lists the package from LocalConfig.xml.
            var restarted = new ExtensionServiceImpl();
            // A second service over the same install path has to rebuild its list from the
            // registry file.
            restarted.Initialize(AppName, "V2.1.0", _installPath);
            Extension listed = restarted.InstalledExtension.Single();
            Assert.Equal("PMC-340", listed.Title);
            Assert.Equal("1.2.0", listed.Version);
            Assert.Equal(Path.GetFullPath(folder), Path.GetFullPath(listed.Path));
            Assert.Equal(ExtState.kInstalled, List(ExtensionManagerService.ListLocalExtension).Single().ExtState);
        }

        [Fact]
        public void PackagesWithTwoFoldersOrAPathLeavingTheFolderAreNotOffered()
        {
            string ini = PackInfo("11111111-0000-0000-0000-000000000002", "PMC-350", "1.0.0", "Modbus");
            // two.ext has two top-level folders, and escape.ext has an entry whose "../../" climbs
            // out of the unzip folder. Both share the same ini as the package that is accepted.
            BuildExt(Path.Combine(_importPath, "two.ext"), ini, "PMC-350/Version.xml", "Other/Version.xml");
            BuildExt(Path.Combine(_importPath, "escape.ext"), ini, "PMC-350/Version.xml", "../../escaped.txt");
            BuildExt(Path.Combine(_importPath, "good.ext"), PackInfo("11111111-0000-0000-0000-000000000003", "PMC-360", "1.0.0", "Modbus"),
                "PMC-360/Version.xml");
            // A package for another program is passed over as well.
            BuildExt(Path.Combine(_importPath, "other.ext"), PackInfo("11111111-0000-0000-0000-000000000004", "PMC-370", "1.0.0", "Modbus", "OtherApp"),
                "PMC-370/Version.xml");

            List<Extension> found = List(() => ExtensionManagerService.ListNotInstallExtensionInPath(_importPath));

            // Only PMC-360 remains: two packages are rejected for their layout and one for its
            // appName.
            Assert.Equal(new[] { "PMC-360" }, found.Select(e => e.Title));
            // The escaping entry would land in the temp folder that holds the manager's unzip folder.
            Assert.False(File.Exists(Path.Combine(_managerTemp, "escaped.txt")));
        }

        [Fact]
        public void UnsignedPackageTheUserDeclinesAndBadlySignedPackageAreNotInstalled()
        {
            BuildExt(Path.Combine(_importPath, "unsigned.ext"), PackInfo("11111111-0000-0000-0000-000000000005", "PMC-380", "1.0.0", "Modbus"),
                "PMC-380/Version.xml");
            BuildExt(Path.Combine(_importPath, "signed.ext"), PackInfo("11111111-0000-0000-0000-000000000006", "PMC-390", "1.0.0", "Modbus"),
                "PMC-390/Version.xml");
            // A package that says it is for a program before 2.0 is checked all the same.
            BuildExt(Path.Combine(_importPath, "old.ext"), PackInfo("11111111-0000-0000-0000-000000000008", "PMC-395", "1.0.0", "Modbus")
                .Replace("appVer=2.1.0", "appVer=1.9.0"), "PMC-395/Version.xml");
            // The zip comment is set to base64 text that is not a valid signature, so both
            // packages carry a signature that fails to verify.
            foreach (string signed in new[] { "signed.ext", "old.ext" })
            {
                using (var zip = Ionic.Zip.ZipFile.Read(Path.Combine(_importPath, signed)))
                {
                    zip.Comment = Convert.ToBase64String(Encoding.UTF8.GetBytes("not the publisher's signature"));
                    zip.Save();
                }
            }
            List<Extension> found = List(() => ExtensionManagerService.ListNotInstallExtensionInPath(_importPath));
            // This is set after listing and before the installs, and it only affects the
            // unsigned-package prompt.
            _cancelUnsigned = true;

            ExtensionOperateArgs declined = Operate(() => ExtensionManagerService.InstallExtension(found.Single(e => e.Title == "PMC-380")));
            ExtensionOperateArgs badSignature = Operate(() => ExtensionManagerService.InstallExtension(found.Single(e => e.Title == "PMC-390")));
            ExtensionOperateArgs oldBadSignature = Operate(() => ExtensionManagerService.InstallExtension(found.Single(e => e.Title == "PMC-395")));

            Assert.Equal(OperateResult.kCancel, declined.OpResult);
            Assert.Equal(OperateResult.kFailed, badSignature.OpResult);
            Assert.Equal(OperateResult.kFailed, oldBadSignature.OpResult);
            // Only the unsigned package asks; a signature that does not verify is refused outright.
            Assert.Equal(new[] { "PMC-380" }, _unsignedAsked);
            // A refused or declined install leaves no folder behind and registers nothing.
            Assert.Empty(Directory.GetDirectories(_installPath));
            Assert.Empty(_service.InstalledExtension);
        }

        [Fact]
        public void RemoteListIsReadFromTheServerAndAPackageIsDownloadedAndInstalled()
        {
            string serverFolder = Path.Combine(_root, "server");
            Directory.CreateDirectory(serverFolder);
            string good = BuildExt(Path.Combine(serverFolder, "PMC-400.ext"), PackInfo("11111111-0000-0000-0000-000000000007", "PMC-400", "2.0.0", "Modbus"),
                "PMC-400/Version.xml");
            string damaged = BuildExt(Path.Combine(serverFolder, "PMC-410.ext"), PackInfo("11111111-0000-0000-0000-000000000008", "PMC-410", "1.0.0", "Modbus"),
                "PMC-410/Version.xml");
            // Config.xml lists three entries. The OtherApp entry is filtered out by appName, which
            // is why only two titles are expected below.
            new XDocument(new XElement("files",
                ConfigEntry(AppName, "11111111-0000-0000-0000-000000000007", "PMC-400.ext", "PMC-400", "2.0.0", Md5(good)),
                ConfigEntry(AppName, "11111111-0000-0000-0000-000000000008", "PMC-410.ext", "PMC-410", "1.0.0", "00000000000000000000000000000000"),
                ConfigEntry("OtherApp", "11111111-0000-0000-0000-000000000009", "PMC-420.ext", "PMC-420", "1.0.0", Md5(good))))
                .Save(Path.Combine(serverFolder, "Config.xml"));

            List<Extension> remote;
            List<ExtState> listedStates;
            ExtensionOperateArgs installed, refused;
            // The credentials are the ones PhysicalIO sends.
            using (var server = new UpdateServer(serverFolder, "<username>", "<password>"))
            {
                // The listing and both downloads run inside the using block. The server stops
                // before the asserts run.
                server.Start(ServerPort);
                remote = List(ExtensionManagerService.ListRemoteExtension);
                // The states are copied before the installs run, so the asserts see them as they
                // were listed.
                listedStates = remote.Select(e => e.ExtState).ToList();
                installed = Operate(() => ExtensionManagerService.InstallExtension(remote.Single(e => e.Title == "PMC-400")));
                refused = Operate(() => ExtensionManagerService.InstallExtension(remote.Single(e => e.Title == "PMC-410")));
            }

            Assert.Equal(new[] { "PMC-400", "PMC-410" }, remote.Select(e => e.Title).OrderBy(t => t));
            Assert.All(listedStates, state => Assert.Equal(ExtState.kNoInstall, state));
            // Assert.True with ErrorMsg makes a failed install show the manager's own message.
            Assert.True(installed.OpResult == OperateResult.kSuccess, installed.ErrorMsg);
            Assert.True(File.Exists(Path.Combine(_installPath, "PMC-400_Modbus", "Version.xml")));
            // A download whose MD5 differs from the list's is refused and installs nothing.
            Assert.Equal(OperateResult.kFailed, refused.OpResult);
            // Only the package whose download passed the MD5 check is registered.
            Assert.Equal(new[] { "PMC-400" }, _service.InstalledExtension.Select(e => e.Title));
        }

        [Fact]
        public void NewerVersionFromFileReplacesTheInstalledOne()
        {
            const string guid = "11111111-0000-0000-0000-000000000010";
            BuildExt(Path.Combine(_importPath, "PMC-500.ext"), PackInfo(guid, "PMC-500", "1.0.0", "Modbus"), "PMC-500/Version.xml");
            Install(List(() => ExtensionManagerService.ListNotInstallExtensionInPath(_importPath)).Single());
            // Deleting the old file leaves one package in the folder, so the next listing can use
            // Single.
            File.Delete(Path.Combine(_importPath, "PMC-500.ext"));
            // Same guid, higher version, and a different file set: Model.xml only.
            BuildExt(Path.Combine(_importPath, "PMC-500-new.ext"), PackInfo(guid, "PMC-500", "1.1.0", "Modbus"), "PMC-500/Model.xml");

            Extension update = List(() => ExtensionManagerService.ListNotInstallExtensionInPath(_importPath)).Single();
            // A listed package whose guid is already installed with a lower version comes back as
            // kUpdateInstall.
            Assert.Equal(ExtState.kUpdateInstall, update.ExtState);
            Install(update);

            Assert.Equal(new[] { "1.1.0" }, _service.InstalledExtension.Select(e => e.Version));
            string folder = Path.Combine(_installPath, "PMC-500_Modbus");
            Assert.True(File.Exists(Path.Combine(folder, "Model.xml")));
            // Version.xml is gone, which shows the old folder was replaced rather than merged with
            // the new one.
            Assert.False(File.Exists(Path.Combine(folder, "Version.xml")));
        }

        [Fact]
        public void UninstallRemovesThePackageUnlessItIsLocked()
        {
            BuildExt(Path.Combine(_importPath, "PMC-600.ext"), PackInfo("11111111-0000-0000-0000-000000000011", "PMC-600", "1.0.0", "Modbus"),
                "PMC-600/Version.xml");
            Install(List(() => ExtensionManagerService.ListNotInstallExtensionInPath(_importPath)).Single());
            string folder = Path.Combine(_installPath, "PMC-600_Modbus");
            var uninstalled = new List<Extension>();
            _service.NotifyUninstalledExtension += (s, e) => uninstalled.Add(e.Extension);

            // A package in use is locked by the host and cannot be uninstalled.
            Extension.Lock(_service.InstalledExtension.Single());
            Extension locked = List(ExtensionManagerService.ListLocalExtension).Single();
            ExtensionOperateArgs refused = Operate(() => ExtensionManagerService.UninstallExtension(locked));

            Assert.False(locked.IsEnableUninstall);
            Assert.Equal(OperateResult.kFailed, refused.OpResult);
            Assert.True(Directory.Exists(folder));
            Assert.Empty(uninstalled);

            // Unlocking the listed copy releases the lock on the package, as the following
            // successful uninstall shows.
            Extension.UnLock(locked);
            Extension unlocked = List(ExtensionManagerService.ListLocalExtension).Single();
            ExtensionOperateArgs done = Operate(() => ExtensionManagerService.UninstallExtension(unlocked));

            Assert.True(unlocked.IsEnableUninstall);
            Assert.Equal(OperateResult.kSuccess, done.OpResult);
            Assert.False(Directory.Exists(folder));
            Assert.Equal("PMC-600", uninstalled.Single().Title);
            Assert.Empty(_service.InstalledExtension);
            // The uninstall also removes the package's file element from the registry file.
            Assert.Empty(XDocument.Load(Path.Combine(_installPath, "LocalConfig.xml")).Root.Elements("file"));
        }

        private void Install(Extension extension)
        {
            ExtensionOperateArgs result = Operate(() => ExtensionManagerService.InstallExtension(extension));
            // On failure, the manager's error message becomes the assertion text.
            Assert.True(result.OpResult == OperateResult.kSuccess, result.ErrorMsg);
        }

        /// <summary>Starts a list command and waits for its answer; an error answer fails the test.</summary>
        internal static List<Extension> List(Action start)
        {
            ExtensionListArgs success = null;
            ErrorArgs error = null;
            // Set by whichever outcome arrives first, so one wait covers both the success answer
            // and the error answer.
            var done = new ManualResetEventSlim();
            EventHandler<ExtensionListArgs> onSuccess = (s, e) => { success = e; done.Set(); };
            EventHandler<ErrorArgs> onError = (s, e) => { error = e; done.Set(); };
            // The handlers are subscribed before start runs, so an answer raised quickly on the
            // worker thread is not missed.
            ExtensionManagerService.NotifyListExtensionSuccess += onSuccess;
            ExtensionManagerService.NotifyListExtensionError += onError;
            try
            {
                start();
                // The wait is capped at 30 seconds, so a command that never answers fails the test
                // instead of hanging it.
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no answer to the list command");
            }
            finally
            {
                // Unsubscribing in finally keeps these static events clean even when the wait
                // assertion throws.
                ExtensionManagerService.NotifyListExtensionSuccess -= onSuccess;
                ExtensionManagerService.NotifyListExtensionError -= onError;
            }

            // On an error answer, the test fails with the manager's ExceptionInfo as its message.
            Assert.True(error == null, error == null ? null : error.ExceptionInfo);
            return success.Extensions.ToList();
        }

        /// <summary>Starts an install or uninstall command and waits for its result.</summary>
        internal static ExtensionOperateArgs Operate(Action start)
        {
            ExtensionOperateArgs result = null;
            var done = new ManualResetEventSlim();
            EventHandler<ExtensionOperateArgs> onResult = (s, e) => { result = e; done.Set(); };
            ExtensionManagerService.NotifyOperateExtension += onResult;
            try
            {
                start();
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no answer to the operate command");
            }
            finally
            {
                ExtensionManagerService.NotifyOperateExtension -= onResult;
            }

            return result;
        }

        private static string PackInfo(string guid, string title, string version, string type, string appName = AppName)
        {
            // Builds the ini with CRLF line ends. appVer is fixed at 2.1.0, which is the text the
            // old-version test replaces. appName defaults to AppName, and passing another name
            // produces a package for a different program.
            return "[PackInfo]\r\n" +
                   "guid=" + guid + "\r\n" +
                   "appName=" + appName + "\r\n" +
                   "appVer=2.1.0\r\n" +
                   "title=" + title + "\r\n" +
                   "version=" + version + "\r\n" +
                   "desc=" + title + " support package\r\n" +
                   "details=<p>" + title + "</p>\r\n" +
                   "author=tester\r\n" +
                   "date=2026-12-01\r\n" +
                   "type=" + type + "\r\n";
        }

        /// <summary>An .ext: PackInfo.ini beside the package's files, each holding its own name.</summary>
        private static string BuildExt(string path, string packInfo, params string[] files)
        {
            // Entry names use '/', so "PMC-340/Version.xml" becomes a file inside a PMC-340 folder
            // when extracted.
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                Write(zip, "PackInfo.ini", packInfo);
                foreach (string file in files)
                {
                    // The content is the file's own name as an empty element. For example,
                    // "PMC-340/Version.xml" holds "<Version/>".
                    Write(zip, file, "<" + Path.GetFileNameWithoutExtension(file) + "/>");
                }
            }

            return path;
        }

        private static void Write(ZipArchive zip, string name, string content)
        {
            // Disposing the writer closes the entry's stream before the next entry is created. A
            // ZipArchive in Create mode allows only one open entry stream at a time.
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
            {
                writer.Write(content);
            }
        }

        private static XElement ConfigEntry(string appName, string guid, string file, string title, string version, string md5)
        {
            return new XElement("file",
                new XAttribute("appName", appName), new XAttribute("appVer", "2.1.0"), new XAttribute("guid", guid),
                new XAttribute("extensionName", file), new XAttribute("title", title), new XAttribute("version", version),
                new XAttribute("author", "tester"), new XAttribute("date", "2026-12-01"), new XAttribute("type", "Modbus"),
                new XAttribute("size", "1"), new XAttribute("md5", md5),
                new XElement("desc", title + " support package"), new XElement("details", "<p>" + title + "</p>"));
        }

        private static string Md5(string path)
        {
            using (var md5 = MD5.Create())
            {
                // BitConverter gives dash-separated byte pairs such as "0A-1B-…". Removing the
                // dashes leaves 32 uppercase hex characters.
                return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(path))).Replace("-", string.Empty);
            }
        }
    }
}
