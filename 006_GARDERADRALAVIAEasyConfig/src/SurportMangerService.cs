/*
 * Manages installable extension packages: Initial ensures the package directory exists, sets up an
 * extension service with version checks and install and uninstall handlers, indexes add-in files
 * found under the package directory, and subscribes to package reference changes. Function
 * packages are handled by loading or removing their add-ins and refreshing the workbench menu,
 * while any other type is handed to the support-package business service; outcomes are written to
 * the operation log. Reference changes lock or unlock the matching installed package. _service and
 * _funcExtensionDictionary are set only by Initial, so it must run before LockFuncExtension or any
 * lock handling; ShowExtensionWin does nothing until then.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using ExtensionService.Entity;
using ExtensionService.Interface;
using ExtensionService.ServiceImpl;
using System.Threading;
using System.IO;
using System.Windows.Forms;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 支持包管理服务
    /// </summary>
    public static class SurportMangerService
    {
        /// <summary>
        /// Maps each folder holding an .addin file to that file's name without extension; filled by
        /// FindAddin and searched by LockFuncExtension.
        /// </summary>
        private static Dictionary<string, string> _funcExtensionDictionary;

        private static IExtensionService _service;

        /// <summary>
        /// 支持包管理逻辑初始化
        /// </summary>
        public static void Initial()
        {
            // The thread cultures are captured here and reapplied in the after-install and
            // after-uninstall handlers, so those handlers run and format their log messages under
            // the cultures current at initialisation.
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            var currentUiCulture = Thread.CurrentThread.CurrentUICulture;

            // The package directory must exist before the service is initialised with it and
            // before FindAddin enumerates it, since enumerating a missing folder throws.
            CheckPath();
            _service = new ExtensionServiceImpl();
            _service.Initialize(AdvancedConfigManager.OemConfig.ObtainNewAppName(Properties.Resources.Main_SoftName), Properties.Resources.AboutWin_Ver, AppConfig.SupportPackageDirectory, @".\AdvancedOptions.dll");
            _service.ValidateExtensionBeforeInstallation += OnValidateExtensionBeforeInstallation;
            _service.ValidateExtensionAfterInstallation += (s, a) =>
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
                Thread.CurrentThread.CurrentUICulture = currentUiCulture;
                OnValidateExtensionAfterInstallation(s, a);
            };
            _service.ValidateExtensionBeforeUninstallation += OnValidateExtensionBeforeUninstallation;
            _service.NotifyUninstalledExtension += (s, a) =>
                                                       {
                                                           Thread.CurrentThread.CurrentCulture = currentCulture;
                                                           Thread.CurrentThread.CurrentUICulture = currentUiCulture;
                                                           OnNotifyUninstalledExtension(s, a);
                                                       };
            _funcExtensionDictionary = new Dictionary<string, string>();
            // The index is built once here; the shown install handlers do not add later packages
            // to it.
            FindAddin(new DirectoryInfo(AppConfig.SupportPackageDirectory));

            try
            {
                // A failure to obtain the business service is shown to the user and logged but
                // does not stop initialisation; reference changes are then simply not tracked.
                var service = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
                if (service != null)
                {
                    service.PackageReferenceStateChanged += OnPackageReferenceStateChanged;
                }
            }
            catch (Exception e)
            {
                var exceptionMessage = e.GetBaseException();
                PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, exceptionMessage.Message,
                    MessageBoxButton.OK, MessageImage.Warn);
                LoggingService.Warn(e.StackTrace);
            }
        }

        /// <summary>
        /// 安装前校验拓展包信息
        /// </summary>
        private static void OnValidateExtensionBeforeInstallation(object sender, ExtensionValidateArgs arg)
        {
            if (arg.Extension != null)
            {
                // A package passes only when its required app version is not newer than this
                // build, with the leading "V" stripped: 1.2.0 against "V1.3.0" passes, 1.4.0 fails
                // with a version-mismatch reason. A malformed version string makes the Version
                // constructor throw.
                var currentAppVersion = new Version(arg.Extension.AppVersion);
                var version = new Version(Properties.Resources.AboutWin_Ver.Replace("V", string.Empty));
                if (currentAppVersion <= version)
                {
                    arg.Result = ValidateResult.kOk;
                }
                else
                {
                    arg.Result = ValidateResult.kFail;
                    arg.FailReason = Properties.Resources.Prompt_VerUnmatch;
                }
            }
            else
            {
                // A missing extension fails without any reason text.
                arg.Result = ValidateResult.kFail;
            }
        }

        /// <summary>
        /// 安装后处理
        /// </summary>
        private static void OnValidateExtensionAfterInstallation(object sender, ExtensionValidateArgs arg)
        {
            // Type is compared case-insensitively; "Function" packages become add-ins, and every
            // other type is installed as a support package.
            if (arg.Extension.Type.ToLowerInvariant() == "function")
            {
                try
                {
                    var addinFileNames = new List<string>();
                    var addinPath = arg.Extension.Path;
                    // Every .addin file in the package folder and its subfolders is loaded, the
                    // same set the uninstall handler later removes.
                    addinFileNames.AddRange(Directory.GetFiles(addinPath, "*.addin", SearchOption.AllDirectories));
                    AddInTree.Load(addinFileNames, new List<string>());

                    arg.Result = ValidateResult.kOk;
                    // The cast throws for any workbench of another type, and that is caught below
                    // as an install failure even though the add-ins were already loaded.
                    var workbench = (EasyConfigWorkbench)WorkbenchSingleton.Workbench;
                    if (workbench != null)
                    {
                        workbench.RefreshMenu();
                    }

                    //记录安装拓展包日志
                    LogMangerService.WriteOperateLog(string.Format(Properties.Resources.Log_InstallFuncExtension, arg.Extension.Title, arg.Extension.Version));
                }
                catch (Exception)
                {
                    var failReason = string.Format(Properties.Resources.Log_InstallFuncExtension_Failed, arg.Extension.Title, arg.Extension.Version);
                    arg.Result = ValidateResult.kFail;
                    arg.FailReason = failReason;
                    //记录安装拓展包日志
                    LogMangerService.WriteOperateLog(failReason);
                }
            }
            else
            {
                // If no business service can be obtained, Result is left untouched and nothing is
                // logged.
                var business = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
                if (business != null)
                {
                    try
                    {
                        business.InstallPackage(arg.Extension.Path);
                        arg.Result = ValidateResult.kOk;

                        //记录安装拓展包日志
                        LogMangerService.WriteOperateLog(string.Format(Properties.Resources.Log_InstallExtension, arg.Extension.Title, arg.Extension.Type, arg.Extension.Version));

                    }
                    catch (Exception)
                    {
                        var failReason = string.Format(Properties.Resources.Log_InstallExtension_Failed, 
                            arg.Extension.Title, arg.Extension.Type, arg.Extension.Version);
                        arg.Result = ValidateResult.kFail;
                        arg.FailReason = failReason;

                        //记录安装拓展包日志
                        LogMangerService.WriteOperateLog(failReason);
                    }
                }
            }
        }

        /// <summary>
        /// 卸载前处理
        /// </summary>
        private static void OnValidateExtensionBeforeUninstallation(object sender, ExtensionValidateArgs arg)
        {
            // Uninstallation is never refused at this step.
            arg.Result = ValidateResult.kOk;
        }

        /// <summary>
        /// 显示拓展包管理界面
        /// </summary>
        public static void ShowExtensionWin()
        {
            // Nothing is shown until Initial has created the extension service.
            if (_service != null)
            {
                ExtensionMangerUI.ExtensionMangerUIService.Start(900,600,WorkbenchSingleton.MainWindow,
                    AdvancedConfigManager.OemConfig.IsEnabled);
            }
        }

        /// <summary>
        /// 按原件名称锁定功能拓展包
        /// </summary>
        public static void LockFuncExtension(string name, bool isLock = true)
        {
            // Names are compared case-insensitively, and every indexed folder whose add-in has
            // that name is locked or unlocked; a name with no entry does nothing.
            foreach (var item in _funcExtensionDictionary)
            {
                if (item.Value.ToLowerInvariant() == name.ToLowerInvariant())
                {
                    LockExtension(item.Key, isLock);
                }
            }
        }

        /// <summary>
        /// 锁定或解锁拓展包
        /// </summary>
        /// <param name="path">拓展包路径</param>
        /// <param name="isLock">是否锁定</param>
        private static void LockExtension(string path, bool isLock = true)
        {
            // Only the first installed extension whose path equals the given path exactly is
            // changed, and the comparison is case-sensitive.
            var installedExtensions = _service.InstalledExtension;
            foreach (var installedExtension in installedExtensions)
            {
                if (installedExtension.Path == path)
                {
                    if (isLock)
                    {
                        //界面锁定，禁止用户卸载锁定拓展包 
                        Extension.Lock(installedExtension);
                        break;
                    }
                    //界面解除锁定，允许用户卸载拓展包 
                    Extension.UnLock(installedExtension);
                    break;
                }
            }          
        }

        /// <summary>
        /// 拓展包安装完成处理
        /// </summary>
        private static void OnNotifyInstalledExtension(object sender, ExtensionArgs arg)
        {
           
        }

        /// <summary>
        /// 卸载拓展包完成处理
        /// </summary>
        private static void OnNotifyUninstalledExtension(object sender, ExtensionArgs arg)
        {
            if (arg.Extension.Type.ToLowerInvariant() == "function")
            {
                try
                {
                    //卸载拓展包时移除addin
                    int i = 0;
                    // i advances only when an add-in is kept, so after a removal the same index is
                    // checked again rather than skipping the next entry.
                    while (i < AddInTree.AddIns.Count)
                    {
                        var dir = Path.GetDirectoryName(AddInTree.AddIns[i].FileName);
                        // Add-ins in the package folder and in all of its subfolders are removed,
                        // matching what installation loaded.
                        if (dir == arg.Extension.Path || (dir != null && dir.StartsWith(arg.Extension.Path + Path.DirectorySeparatorChar)))
                        {
                            AddInTree.RemoveAddIn(AddInTree.AddIns[i]);
                        }
                        else
                        {
                            i++;
                        }
                    }
                    // The menu is rebuilt so commands of the removed add-ins disappear; the cast
                    // throws for any other workbench type and lands in the failure log.
                    var workbench = (EasyConfigWorkbench)WorkbenchSingleton.Workbench;
                    if (workbench != null)
                    {
                        workbench.RefreshMenu();
                    }

                    //记录卸载拓展包日志
                    LogMangerService.WriteOperateLog(string.Format(Properties.Resources.Log_UnInstallFuncExtension, 
                        arg.Extension.Title, arg.Extension.Version));
                }
                catch (Exception)
                {
                    // Failures are only logged; unlike installation, there is no result to report
                    // back.
                    LogMangerService.WriteOperateLog(string.Format(Properties.Resources.Log_UnInstallFuncExtension_Failed, 
                        arg.Extension.Title, arg.Extension.Version));
                }
            }
            else
            {
                // Non-function packages are uninstalled through the business service; without one,
                // nothing happens and nothing is logged.
                var business = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
                if (business != null)
                {
                    try
                    {
                        business.UninstallPackage(arg.Extension.Path);

                        //记录卸载拓展包日志
                        LogMangerService.WriteOperateLog(string.Format(Properties.Resources.Log_UnInstallExtension, 
                            arg.Extension.Title, arg.Extension.Type, arg.Extension.Version));
                    }
                    catch (Exception)
                    {
                        LogMangerService.WriteOperateLog(string.Format(Properties.Resources.Log_UnInstallExtension_Failed, 
                            arg.Extension.Title, arg.Extension.Type, arg.Extension.Version));
                    }
                }
            }
        }

        /// <summary>
        /// 支持包依赖状态发生变化
        /// </summary>
        private static void OnPackageReferenceStateChanged(object sender, PackageReferenceStateChangedEventArgs arg)
        {
            // Translates the package id to its install path, then locks that package while it is
            // referenced and unlocks it once it no longer is.
            var business = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            if (business != null)
            {
                var path = business.QueryPackagePathById(arg.PackageId);
                LockExtension(path, arg.PackageReferenced);
            }
        }

        /// <summary>
        /// Walks every subfolder recursively; .addin files lying directly in the starting folder
        /// are not indexed, because only files of its subfolders are read.
        /// </summary>
        private static void FindAddin(DirectoryInfo info)
        {
            foreach (var item in info.GetDirectories())
            {
                var files = item.GetFiles("*.addin");
                foreach (var fileInfo in files)
                {
                    if (!string.IsNullOrEmpty(fileInfo.DirectoryName) && !string.IsNullOrEmpty(fileInfo.Name))
                    {
                        // If one folder holds several add-in files, the last one found is kept for
                        // that folder.
                        _funcExtensionDictionary[fileInfo.DirectoryName] = Path.GetFileNameWithoutExtension(fileInfo.Name);
                    }
                }
                FindAddin(item);
            }
        }

        private static void CheckPath()
        {
            // CreateDirectory also creates any missing parent folders of the package directory.
            if (!Directory.Exists(AppConfig.SupportPackageDirectory))
            {
                Directory.CreateDirectory(AppConfig.SupportPackageDirectory);
            }
        }
    }
}
