/*
 * Declares what the host program uses from the extension service: an Initialize call that takes
 * app name, version, destination path and an optional OEM config path, notification and validation
 * events around install and uninstall, and the installed extensions.
 */
namespace ExtensionService.Interface
{
    using System;
    using System.Collections.Generic;

    using ExtensionService.Entity;

    /// <summary>
    /// 主程序使用的扩展服务
    /// </summary>
    public interface IExtensionService
    {
        event EventHandler<ExtensionArgs> NotifyInstalledExtension;

        event EventHandler<ExtensionArgs> NotifyUninstalledExtension;

        event EventHandler<ExtensionValidateArgs> ValidateExtensionBeforeInstallation;

        event EventHandler<ExtensionValidateArgs> ValidateExtensionAfterInstallation;

        event EventHandler<ExtensionValidateArgs> ValidateExtensionBeforeUninstallation;

        void Initialize(string appName, string appVersion, string destPath, string oemConfigPath = null);

        IEnumerable<Extension> InstalledExtension { get; }
    }
}
