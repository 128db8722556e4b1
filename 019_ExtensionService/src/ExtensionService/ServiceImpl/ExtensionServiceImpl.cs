/*
 * Puts the singleton ExtensionManager behind IExtensionService by raising each of its five events
 * again as this object's own. Initialize loads the OEM configuration, initializes the manager and
 * subscribes the forwarding handlers, so none of these events fire until it has run. Each handler
 * passes the manager's argument object on as the same reference, so changes that subscribers make
 * to it are visible to whoever raised it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ExtensionService.ExtensionsException;
using ExtensionService.Interface;
using ExtensionService.Entity;
using AdvancedConfigManager;

namespace ExtensionService.ServiceImpl
{
    public class ExtensionServiceImpl : IExtensionService
    {
        public event EventHandler<ExtensionArgs> NotifyInstalledExtension;
        public event EventHandler<ExtensionArgs> NotifyUninstalledExtension;
        public event EventHandler<ExtensionValidateArgs> ValidateExtensionBeforeInstallation;
        public event EventHandler<ExtensionValidateArgs> ValidateExtensionAfterInstallation;
        public event EventHandler<ExtensionValidateArgs> ValidateExtensionBeforeUninstallation;

        /// <summary>
        /// The OEM config is loaded before the manager is initialized. Each extra call subscribes
        /// the handlers again, so every manager event would then be forwarded once per call.
        /// </summary>
        public void Initialize(string appName, string appVersion, string destPath, string oemConfigPath = null)
        {
            OemConfig.Load(oemConfigPath);
            var extensionManager = ExtensionManager.GetInstance();
            extensionManager.Initialize(appName, appVersion, destPath);
            extensionManager.NotifyInstalledExtension += NotifyInstallSuccess;
            extensionManager.NotifyUninstalledExtension += NotifyUninstallSuccess;
            extensionManager.ValidateExtensionBeforeInstallation += ValidateExtensionBefore;
            extensionManager.ValidateExtensionAfterInstallation += ValidateExtensionAfter;
            extensionManager.ValidateExtensionBeforeUninstallation += ValidateExtensionBeforeUninstall;
        }

        /// <summary>
        /// Asks the manager again on every read instead of caching the list.
        /// </summary>
        public IEnumerable<Extension> InstalledExtension
        {
            get
            {
                var extensionManager = ExtensionManager.GetInstance();
                return extensionManager.GetLocalExtension();
            }
        }

        protected void NotifyInstallSuccess(object obj, ExtensionArgs arg)
        {
            RaiseEvent(NotifyInstalledExtension, arg);
        }

        protected void ValidateExtensionBefore(object obj, ExtensionValidateArgs arg)
        {
            RaiseEvent(ValidateExtensionBeforeInstallation, arg);
        }

        protected void ValidateExtensionAfter(object obj, ExtensionValidateArgs arg)
        {
            RaiseEvent(ValidateExtensionAfterInstallation, arg);
        }

        protected void NotifyUninstallSuccess(object obj, ExtensionArgs arg)
        {
            RaiseEvent(NotifyUninstalledExtension, arg);
        }

        protected void ValidateExtensionBeforeUninstall(object obj, ExtensionValidateArgs arg)
        {
            RaiseEvent(ValidateExtensionBeforeUninstallation, arg);
        }

        /// <summary>
        /// The sender is always null, so subscribers cannot learn the source from it. Because the
        /// delegate arrives as a parameter, the null check and the call use the same snapshot, and
        /// nothing is raised when no one has subscribed.
        /// </summary>
        protected void RaiseEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(null, e);
            }
        }
    }
}
