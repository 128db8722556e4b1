/*
 * Keeps one process-wide manager that tracks three lists: installed extensions read from
 * LocalConfig.xml under the install path, candidates found as .ext files in a folder, and
 * candidates listed in a downloaded Config.xml. Initialize must run first. It checks the
 * application name and version, creates a per-run temp directory, hands the install, temp and
 * config paths to ExtensionObject and ExtensionInstaller, and loads the installed list. The
 * listing methods give each candidate a source and an install state by matching GUID, title and
 * version against the installed list. They also cache the candidates so the install and signature
 * methods can find them again. Installs and uninstalls run subscriber validation, roll back when a
 * check fails, update the in-memory installed list and raise notification events.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using ExtensionService.Entity;
using ExtensionService.Objects;
using ExtensionService.Interface;
using ExtensionService.Service;
using ExtensionService.ExtensionsException;
using ExtensionService.Util;
using ExtensionService.Properties;
using ExtensionService.Physical;

namespace ExtensionService.ServiceImpl
{
    internal class ExtensionManager
    {
        /// <summary>
        /// The local file is read from and written under the install path; the remote name is the
        /// file PhysicalIO.Download fetches in GetRemoteExtension.
        /// </summary>
        private const string _localConfigName = "LocalConfig.xml";
        private const string _remoteConfigName = "Config.xml";
        /// <summary>
        /// The three server locations are read once from application settings when the type is
        /// first used.
        /// </summary>
        private static readonly string _wanSeverPath = Settings.Default.WanServerPath;
        private static readonly string _wanSeverPathBak = Settings.Default.WanServerPathBak;
        private static readonly string _lanSeverPath = Settings.Default.LanServerPath;

        // local temp directory
        private string _destPath;
        /// <summary>
        /// Set only when CreateTempDirectory succeeds; the finalizer hands it to the cleanup
        /// helper.
        /// </summary>
        private string _localTempPath;
        // App information
        private string _appName;
        private Version _appVersion;

        //extension information
        private List<ExtensionObject> _localExtensions;
        /// <summary>
        /// Holds the candidates from the last GetRemoteExtension call and stays null until then, so
        /// InstallRemoteExtension and VerifyRemoteExtensionSignature depend on that call having
        /// run.
        /// </summary>
        private List<RemoteExtension> _remoteExtension;
        /// <summary>
        /// Replaced on every GetNotInstallExtension call, so import installs and import signature
        /// checks only see files from the most recent scan.
        /// </summary>
        private List<ImportExtension> _importExtension;

        #region Events

        /// <summary>
        /// Raised with a null sender, and only after both validations have passed.
        /// </summary>
        public event EventHandler<ExtensionArgs> NotifyInstalledExtension;

        public event EventHandler<ExtensionArgs> NotifyUninstalledExtension;

        /// <summary>
        /// A handler reports failure by setting Result to kFail with a FailReason. The same args
        /// object is then passed to ValidateExtensionAfterInstallation.
        /// </summary>
        public event EventHandler<ExtensionValidateArgs> ValidateExtensionBeforeInstallation;

        public event EventHandler<ExtensionValidateArgs> ValidateExtensionAfterInstallation;

        /// <summary>
        /// A kFail result stops the uninstall before the extension is looked up or touched.
        /// </summary>
        public event EventHandler<ExtensionValidateArgs> ValidateExtensionBeforeUninstallation;

        #endregion

        #region Constuctor and destructor

        private static ExtensionManager singletonInstance;

        private ExtensionManager()
        {
            _appName = string.Empty;
            _appVersion = null;
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same instance afterwards; the
        /// private constructor makes this the only way to get one.
        /// </summary>
        public static ExtensionManager GetInstance()
        {
            if (singletonInstance != null)
            {
                return singletonInstance;
            }

            singletonInstance = new ExtensionManager();

            return singletonInstance;
        }

        /// <summary>
        /// Removes the per-run temp directory through FileSystemHelper when the instance is
        /// finalized.
        /// </summary>
        ~ExtensionManager()
        {
            FileSystemHelper.DirectoryClearAndDelete(_localTempPath, false);
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Initialize the extension manager. It need several parameters to execute the initialization.
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="appVersion"></param>
        /// <param name="path"></param>
        public void Initialize(string appName, string appVersion, string path)
        {
            Process currentProcess = Process.GetCurrentProcess();
            ProcessModule mainModule = currentProcess.MainModule;
            string exeFile = mainModule.FileName;
            string exeParentPath = Path.GetDirectoryName(exeFile);

            // Both values are required. Every failure in Initialize is reported as a
            // TypeInitializationException with a resource message in the inner exception.
            if (string.IsNullOrEmpty(appName) || string.IsNullOrEmpty(appVersion))
            {
                throw new TypeInitializationException("ExtensionService", new Exception(Resources.Ini_ex1));
            }

            _appName = appName;

            string version = FileHelper.FetchVerion(appVersion);

            try
            {
                _appVersion = new Version(version);
            }
            catch (Exception)
            {
                throw new TypeInitializationException("ExtensionService", new Exception(Resources.Ini_ex2));
            }

            // The temp directory must exist before the static paths below are set, so that
            // ExtensionObject.TmpDirectory gets a real path.
            if (!CreateTempDirectory())
            {
                throw new TypeInitializationException("ExtensionService", new Exception(Resources.Ini_ex3));
            }


            // From here the install, temp and config paths are static on ExtensionObject and
            // ExtensionInstaller, so every extension object and the installer share them; calling
            // Initialize again overwrites them.
            _destPath = path;
            ExtensionObject.DestInstallPath = _destPath;
            ExtensionObject.TmpDirectory = _localTempPath;
            ExtensionInstaller.ConfigPath = Path.Combine(_destPath, _localConfigName);
            PhysicalIO pl = new PhysicalIO(_wanSeverPath, _wanSeverPathBak, _lanSeverPath, _localTempPath);

            try
            {
                string destLocalConfig = Path.Combine(_destPath, _localConfigName);
                _localExtensions = LocalConfigDAO.LoadAndParseFile(destLocalConfig);
            }
            catch (ExtensionException ex)
            {
                // A missing LocalConfig.xml means nothing is installed yet, so the list starts
                // empty and the method returns early because no paths need fixing. Any other load
                // or parse failure aborts initialization.
                if (ex.ExceptionCode == ExceptionType.kParseXmlFileFail)
                {
                    XMLFileException parseExcp = (XMLFileException)ex;

                    if(parseExcp.ErrNo == (int)(XMLParseRes.FileMissing))
                    {
                        _localExtensions = new List<ExtensionObject>();
                        return;
                    }
                }

                throw new TypeInitializationException("ExtensionService", new Exception(ex.Message + Resources.Ini_ex4));
            }

            try
            {
                // Each installed extension lives in its own folder under the install path; for
                // example, install path C:\Ext with DirName Foo gives C:\Ext\Foo.
                for (int i = 0; i < _localExtensions.Count; ++i)
                {
                    ExtensionObject item = _localExtensions[i];
                    item.BaseInfo.Path = Path.Combine(_destPath, item.DirName);
                }
            }
            catch (Exception)
            {
                throw new TypeInitializationException("ExtensionService", new Exception(Resources.Ini_ex5));
            }
        }

        #endregion

        #region Interface Implement

        /// <summary>
        /// Marks every installed entry kInstalled and allows uninstall only while no lock is held.
        /// It returns the BaseInfo objects themselves, so these flags are written into the shared
        /// entries on every call.
        /// </summary>
        public List<Entity.Extension> GetLocalExtension()
        {
            List<Entity.Extension> localExtension = new List<Entity.Extension>();
            foreach (ExtensionObject item in _localExtensions)
            {
                item.BaseInfo.ExtState = ExtState.kInstalled;
                if (item.LockCount > 0)
                {
                    item.BaseInfo.IsEnableUninstall = false;
                }
                else
                {
                    item.BaseInfo.IsEnableUninstall = true;
                }
                localExtension.Add(item.BaseInfo);
            }

            return localExtension;
        }

        /// <summary>
        /// Scans only the top level of path for *.ext files and keeps those that
        /// ImportExtensionChecker accepts for this app name and version. It orders them through
        /// GetNewsExtension and sets each one's state from the installed list.
        /// </summary>
        public List<Entity.Extension> GetNotInstallExtension(string path)
        {
            // A missing folder is reported before the import cache is reset, so the previous
            // scan's candidates stay available.
            if (!Directory.Exists(path))
            {
                throw new ExtensionException(ExceptionType.kDirNotExist, "");
            }

            List<Extension> retExtensions = new List<Extension>();
            _importExtension = new List<ImportExtension>();

            try
            {
                string[] filePaths = Directory.GetFiles(path, "*.ext");
                List<ImportExtension> extensions = new List<ImportExtension>();
                for (int i = 0; i < filePaths.Count(); ++i)
                {
                    // GetFiles already prefixes each name with path, and Path.Combine returns its
                    // second argument unchanged when that argument is rooted.
                    string strTmp = Path.Combine(path, filePaths[i]);
                    // A file that throws during checking, or that yields null, is skipped silently
                    // so that one bad package does not hide the others.
                    try
                    {
                        ImportExtension el = ImportExtensionChecker.Check(strTmp, _appName, _appVersion);
                     
                        if (el != null)
                        {
                            el.BaseInfo.ExtSource = ExtSource.kImport;
                            extensions.Add(el);
                        }
                    }
                    catch { }
                }

                _importExtension = GetNewsExtension(extensions);
                
                // Same GUID and title with an equal version gives kInstalled, and a newer
                // candidate gives kUpdateInstall. An older candidate, a different title under the
                // same GUID, or an unknown GUID gives kNoInstall. Example: installed 1.2 against
                // candidate 1.3 gives kUpdateInstall; against 1.1 it gives kNoInstall.
                foreach (ImportExtension item in _importExtension)
                {
                    ExtensionObject extObj = SearchExtensionByGuid(item.BaseInfo.Guid, _localExtensions);
                    if (extObj != null)
                    {
                        Version locVersion = new Version(item.BaseInfo.Version);
                        Version localExtVersion = new Version(extObj.BaseInfo.Version);

                        // Titles are compared with all spaces removed and in lower case, so "My
                        // Tool" matches "mytool".
                        if (extObj.BaseInfo.Title.Replace(" ", "").ToLower() != item.BaseInfo.Title.Replace(" ", "").ToLower())
                        {
                            item.BaseInfo.ExtState = ExtState.kNoInstall;
                        }
                        else
                        {
                            if (locVersion == localExtVersion)
                            {
                                item.BaseInfo.ExtState = ExtState.kInstalled;
                            }
                            else if (locVersion > localExtVersion)
                            {
                                item.BaseInfo.ExtState = ExtState.kUpdateInstall;
                            }
                            else
                            {
                                item.BaseInfo.ExtState = ExtState.kNoInstall;
                            }
                        }
                    }
                    else
                    {
                        item.BaseInfo.ExtState = ExtState.kNoInstall;
                    }
                }

                foreach (ImportExtension item in _importExtension)
                {
                    retExtensions.Add(item.BaseInfo);
                }
            }
            catch (Exception)
            {
                // Any failure outside the per-file checks, such as a version string that
                // System.Version cannot parse, becomes kPathSearchExtensionFail without the
                // original exception.
                throw new ExtensionException(ExceptionType.kPathSearchExtensionFail, "");
            }

            return retExtensions;
        }

        /// <summary>
        /// Downloads Config.xml, parses the entries for this app name and version, caches them and
        /// applies the same state rules as the import scan. Unlike the scan, download and parse
        /// errors are not wrapped here.
        /// </summary>
        public List<Entity.Extension> GetRemoteExtension()
        {
            string remoteConfigFilePath = PhysicalIO.Download(_remoteConfigName);

            _remoteExtension = RemoteConfigDAO.LoadAndParseFile(remoteConfigFilePath, _appName, _appVersion);

            _remoteExtension = GetNewsExtension(_remoteExtension);

            foreach (RemoteExtension item in _remoteExtension)
            {
                item.BaseInfo.ExtSource = ExtSource.kRemote;
                ExtensionObject extObj = SearchExtensionByGuid(item.BaseInfo.Guid, _localExtensions);

                if (extObj != null)
                {
                    Version locVersion = new Version(item.BaseInfo.Version);
                    Version localExtVersion = new Version(extObj.BaseInfo.Version);
                    if (extObj.BaseInfo.Title.Replace(" ", "").ToLower() != item.BaseInfo.Title.Replace(" ", "").ToLower())
                    {
                        item.BaseInfo.ExtState = ExtState.kNoInstall;
                    }
                    else
                    {
                        if (locVersion == localExtVersion)
                        {
                            item.BaseInfo.ExtState = ExtState.kInstalled;
                        }
                        else if (locVersion > localExtVersion)
                        {
                            item.BaseInfo.ExtState = ExtState.kUpdateInstall;
                        }
                        else
                        {
                            item.BaseInfo.ExtState = ExtState.kNoInstall;
                        }
                    }
                }
                else
                {
                    item.BaseInfo.ExtState = ExtState.kNoInstall;
                }
            }
            
            {
                List<Extension> retExtList = new List<Extension>();
                foreach (RemoteExtension item in _remoteExtension)
                {
                    retExtList.Add(item.BaseInfo);
                }

                return retExtList;
            }
        }

        /// <summary>
        /// Returns the first installed entry with the same GUID, a title equal after trimming both
        /// ends and lowering case, and a version not above the given one. Example: given 2.0 with
        /// 1.5 installed, the installed entry is returned; given 1.0, the result is null. Inner
        /// spaces count here, unlike in the other title checks.
        /// </summary>
        public Extension IsLocalExtensionsContainSameGuid(Extension extension)
        {
            foreach (ExtensionObject item in _localExtensions)
            {
                if (item.BaseInfo.Guid == extension.Guid && item.BaseInfo.Title.Trim().ToLower() == extension.Title.Trim().ToLower())
                {
                    Version remoteVersion = new Version(extension.Version);
                    Version localVersion = new Version(item.BaseInfo.Version);
                    if (remoteVersion >= localVersion)
                    {
                        return item.BaseInfo;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Runs in order: pre-install validation, conflict checks against the installed list,
        /// package download, install, post-install validation, then registration and notification.
        /// Only an equal version is refused, so a lower remote version is not rejected by this
        /// method.
        /// </summary>
        public void InstallRemoteExtension(Extension extension)
        {
            ExtensionValidateArgs valiArg = new ExtensionValidateArgs(extension);
            if (ValidateExtensionBeforeInstallation != null)
            {
                ValidateExtensionBeforeInstallation(this, valiArg);
            }

            RemoteExtension remoteExtension = SearchExtensionObject(extension, _remoteExtension);

            // A failed pre-check still goes through UninstallFailExtension before the handler's
            // reason is thrown.
            if (valiArg.Result == ValidateResult.kFail)
            {
                UninstallFailExtension(remoteExtension, extension);
                throw new Exception(valiArg.FailReason);
            }

            ExtensionObject existExt = SearchExtensionByGuid(extension.Guid, _localExtensions);

            if (existExt != null)
            {
                if (existExt.BaseInfo.Title.Replace(" ", "").ToLower() == extension.Title.Replace(" ", "").ToLower())
                {
                    Version locVersion = new Version(extension.Version);
                    Version localExtVersion = new Version(existExt.BaseInfo.Version);
                    if (locVersion == localExtVersion)
                    {
                        throw new ExtensionException(ExceptionType.kVersionSameFailed, Resources.Ext_Same);
                    }
                }
                else
                {
                    // The same GUID under another title is a conflict; the message names the
                    // installed entry as Title-VVersion, for example Foo-V1.2.0.
                    throw new ExtensionException(ExceptionType.kGuidRepeatFailed, 
                        string.Format(Resources.Ext_GuidRepeat,
                        string.Format("{0}-V{1}",existExt.BaseInfo.Title,existExt.BaseInfo.Version)));
                }
            }

            // Downloads the package. If the install then fails, the downloaded file at OrignalPath
            // is deleted before the error is thrown.
            remoteExtension.GetRemoteExtension();
            if (!ExtensionInstaller.Install(remoteExtension))
            {
                FileSystemHelper.DeleteFile(remoteExtension.OrignalPath);
                throw new ExtensionException(ExceptionType.kInstallFail, "");
            }

            // Copies the install location into the caller's object so that post-install handlers
            // and listeners can see it.
            extension.Path = remoteExtension.BaseInfo.Path;


            // Reuses valiArg, so these handlers see any values the pre-install handlers set and
            // can switch Result to kFail.
            if (ValidateExtensionAfterInstallation != null)
            {
                ValidateExtensionAfterInstallation(this, valiArg);
            }

            if (valiArg.Result == ValidateResult.kFail)
            {
                UninstallFailExtension(remoteExtension, extension);
                throw new Exception(valiArg.FailReason);
            }

            // The entry joins the installed list only after both validations pass, which makes it
            // visible to GetLocalExtension, locking and uninstall.
            _localExtensions.Add(remoteExtension);
            remoteExtension.BaseInfo.ExtState = ExtState.kInstalled;
            extension.ExtState = ExtState.kInstalled;

            RaiseEvent<ExtensionArgs>(NotifyInstalledExtension, new ExtensionArgs(extension));
        }

        /// <summary>
        /// Rolls back a failed validation: it calls Uninstall on the object, marks both the object
        /// and the caller's copy kNoInstall, and deletes the matching entry from LocalConfig.xml.
        /// </summary>
        private void UninstallFailExtension(ExtensionObject extensionObject, Extension extension)
        {
            extensionObject.Uninstall();

            extensionObject.BaseInfo.ExtState = ExtState.kNoInstall;
            extension.ExtState = ExtState.kNoInstall;

            string configFile = Path.Combine(_destPath, _localConfigName);
            LocalConfigDAO.DeleteItemFromLocalXmlFile(configFile, extension);
        }

        /// <summary>
        /// Follows the same flow as the remote install, but no download happens and nothing is
        /// deleted if the install fails.
        /// </summary>
        public void InstallImportExtension(Extension extension)
        {
            ImportExtension import = SearchExtensionObject(extension, _importExtension);

            ExtensionValidateArgs valiArg = new ExtensionValidateArgs(extension);
            if (ValidateExtensionBeforeInstallation != null)
            {
                ValidateExtensionBeforeInstallation(this, valiArg);
            }

            if (valiArg.Result == ValidateResult.kFail)
            {
                UninstallFailExtension(import, extension);
                throw new Exception(valiArg.FailReason);
            }

            ExtensionObject existExt = SearchExtensionByGuid(extension.Guid, _localExtensions);

            if (existExt != null)
            {
                if (existExt.BaseInfo.Title.Replace(" ", "").ToLower() == extension.Title.Replace(" ", "").ToLower())
                {
                    Version locVersion = new Version(extension.Version);
                    Version localExtVersion = new Version(existExt.BaseInfo.Version);
                    // Unlike the remote path, an import must be strictly newer than the installed
                    // version; a lower or an equal version is refused with its own error.
                    if (locVersion < localExtVersion)
                    {
                        throw new ExtensionException(ExceptionType.kVersionLowFailed, Resources.Ext_Low);
                    }

                    if (locVersion == localExtVersion)
                    {
                        throw new ExtensionException(ExceptionType.kVersionSameFailed, Resources.Ext_Same);
                    }
                }
                else
                {
                    throw new ExtensionException(ExceptionType.kGuidRepeatFailed,
                        string.Format(Resources.Ext_GuidRepeat,
                        string.Format("{0}-V{1}", existExt.BaseInfo.Title, existExt.BaseInfo.Version)));
                }
            }

            if (!ExtensionInstaller.Install(import))
            {
                throw new ExtensionException(ExceptionType.kInstallFail, "");
            }

            extension.Path = import.BaseInfo.Path;

            if (ValidateExtensionAfterInstallation != null)
            {
                ValidateExtensionAfterInstallation(this, valiArg);
            }

            if (valiArg.Result == ValidateResult.kFail)
            {
                UninstallFailExtension(import, extension);
                throw new Exception(valiArg.FailReason);
            }

            _localExtensions.Add(import);

            import.BaseInfo.ExtState = ExtState.kInstalled;
            extension.ExtState = ExtState.kInstalled;

            RaiseEvent<ExtensionArgs>(NotifyInstalledExtension, new ExtensionArgs(extension));
        }

        /// <summary>
        /// The entry must exist and be unlocked. It is then uninstalled, removed from the in-memory
        /// list and from LocalConfig.xml, and listeners are notified.
        /// </summary>
        public void UninstallExtension(Extension extension)
        {
            ExtensionValidateArgs valiArg = new ExtensionValidateArgs(extension);
            if (ValidateExtensionBeforeUninstallation != null)
            {
                ValidateExtensionBeforeUninstallation(this, valiArg);
            }

            if (valiArg.Result == ValidateResult.kFail)
            {
                throw new Exception(valiArg.FailReason);
            }

            ExtensionObject extensionObject = SearchExtensionObject(extension, _localExtensions);

            if (extensionObject == null)
            {
                throw new ExtensionException(ExceptionType.kExtensionNotExist, "");
            }

            // Any positive lock count blocks removal; the count must first be brought back to zero
            // or below through OperateInstalledLock.
            if (extensionObject.LockCount > 0)
            {
                throw new ExtensionException(ExceptionType.kExtensionUsing, string.Empty);
            }

            extensionObject.Uninstall();
            _localExtensions.Remove(extensionObject);

            string destLocalConfig = Path.Combine(_destPath, _localConfigName);
            LocalConfigDAO.DeleteItemFromLocalXmlFile(destLocalConfig, extension);

            RaiseEvent<ExtensionArgs>(NotifyUninstalledExtension, new ExtensionArgs(extension));
        }

        /// <summary>
        /// Counts uses of an installed extension: true adds one and false subtracts one, with no
        /// lower limit. Example: two locks and one unlock leave a count of 1, so uninstall is still
        /// refused and GetLocalExtension reports the entry as not uninstallable.
        /// </summary>
        public void OperateInstalledLock(Extension extension, bool isLock)
        {
            ExtensionObject refExt = SearchExtensionObject(extension, _localExtensions);
            if (refExt == null)
            {
                throw new ExtensionException(ExceptionType.kExtensionNotExist, "");
            }

            if (isLock)
            {
                refExt.LockCount += 1;
            }
            else
            {
                refExt.LockCount -= 1;
            }
        }

        /// <summary>
        /// Returns the nullable result of the cached remote object's own signature check.
        /// </summary>
        public bool? VerifyRemoteExtensionSignature(Extension extension)
        {
            RemoteExtension refExt = SearchExtensionObject(extension, _remoteExtension);
            // The signature is in the package file, so it is downloaded first.
            if (refExt.OrignalPath == null)
            {
                refExt.GetRemoteExtension();
            }
            return refExt.VerifySignature();
        }

        public bool? VerifyImportExtensionSignature(Extension extension)
        {
            ImportExtension refExt = SearchExtensionObject(extension, _importExtension);
            return refExt.VerifySignature();
        }

        /// <summary>
        /// Both import-path helpers use ExtensionInstaller.ConfigPath, which Initialize sets, so
        /// they must be called after it.
        /// </summary>
        public static void SetImportPath(string path)
        {
            LocalConfigDAO.SavePathToConfigFile(ExtensionInstaller.ConfigPath, path);
        }

        public static string GetImportPath()
        {
            return LocalConfigDAO.FetchPathFromConfigFile(ExtensionInstaller.ConfigPath);
        }

        #endregion 

        #region Local private methods

        /// <summary>
        /// Returns the first entry whose BaseInfo.IsEqual the given extension, or null if none
        /// does; the three overloads differ only in list type.
        /// </summary>
        private ExtensionObject SearchExtensionObject(Extension extension, List<ExtensionObject> extensionList)
        {
            foreach (ExtensionObject item in extensionList)
            {
                if (item.BaseInfo.IsEqual(extension))
                {
                    return item;
                }
            }

            return null;
        }

        private RemoteExtension SearchExtensionObject(Extension extension, List<RemoteExtension> extensionList)
        {
            foreach (RemoteExtension item in extensionList)
            {
                if (item.BaseInfo.IsEqual(extension))
                {
                    return item;
                }
            }

            return null;
        }

        private ImportExtension SearchExtensionObject(Extension extension, List<ImportExtension> extensionList)
        {
            foreach (ImportExtension item in extensionList)
            {
                if (item.BaseInfo.IsEqual(extension))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Sorts the given list in place in the reverse of BaseInfo.Compare order and returns a new
        /// list holding every element. With zero or one element, the input list itself is returned.
        /// </summary>
        private List<ImportExtension> GetNewsExtension(List<ImportExtension> extensionList)
        {
            if (extensionList.Count <= 1)
            {
                return extensionList;
            }

            List<ImportExtension> importLst = new List<ImportExtension>();

            extensionList.Sort(delegate(ImportExtension x, ImportExtension y)
            {
                return -(x.BaseInfo.Compare(y.BaseInfo));
            });

            for (int i = 0; i < extensionList.Count; ++i)
            {
                importLst.Add(extensionList[i]);
            }
           

            return importLst;
        }

        private List<RemoteExtension> GetNewsExtension(List<RemoteExtension> extensionList)
        {
            if (extensionList.Count <= 1)
            {
                return extensionList;
            }

            List<RemoteExtension> remotLst = new List<RemoteExtension>();

            extensionList.Sort(delegate(RemoteExtension x, RemoteExtension y)
            {
                return -(x.BaseInfo.Compare(y.BaseInfo));
            });

            for (int i = 0; i < extensionList.Count; ++i)
            {
                remotLst.Add(extensionList[i]);
            }

            return remotLst;
        }

        private ExtensionObject SearchExtensionByGuid(string guid,List<ExtensionObject> extLst)
        {


            // Among entries with exactly this GUID, takes the highest version; 1.10 beats 1.9
            // because System.Version compares each part numerically. Returns null when no entry
            // matches.
            List<ExtensionObject> temp = extLst.Where(obj => guid == obj.BaseInfo.Guid).OrderByDescending(x => (new Version(x.BaseInfo.Version))).ToList<ExtensionObject>();

            if (temp.Count > 0)
            {

                return temp[0];
            }

            return null;
        }

        /// <summary>
        /// Builds LocalApplicationData\temp\ExtensionN with a random N and creates that directory,
        /// returning false instead of throwing when creation fails.
        /// </summary>
        private bool CreateTempDirectory()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            path = Path.Combine(path, "temp") + Path.DirectorySeparatorChar;
            path += GenerateTempDirectoryName();
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception)
            {
                return false;
            }

            _localTempPath = path;
            return true;
        }

        private string GenerateTempDirectoryName()
        {
            // Next(0, 65535) yields a number from 0 to 65534, giving names such as Extension4711.
            Random random = new Random();
            object num = random.Next(0, 65535);
            string name = "Extension";
            name += num.ToString();
            return name;
        }

        /// <summary>
        /// Raise notify event. check if handler is null.
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="e"></param>
        protected void RaiseEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            // Notification handlers receive null as the sender, while the validation events
            // receive the manager.
            if (handler != null)
            {
                handler(null, e);
            }
        }

        /// <summary>
        /// Raise notify event. check if handler is null.
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="e"></param>
        protected void RaiseEvent(EventHandler handler, EventArgs e)
        {
            if (handler != null)
            {
                handler(null, e);
            }
        }

        #endregion
    }
}
