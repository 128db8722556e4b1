/*
 * Installs a remote extension as a command and reports every outcome through OperateExtension:
 * success, cancellation when an unsigned extension is declined, or failure with the exception
 * message when signature checking, uninstalling or installing throws.
 */
namespace ExtensionService.UICommand {

    using System;
    using ExtensionService.Command;
    using ExtensionService.ServiceImpl;
    using ExtensionService.Entity;
    using ExtensionService.Util;
    using ExtensionService.ExtensionsException;
    using ExtensionService.Interface;

    class InstallRemoteExtensionCommand : CommandBase {
        private Extension _extension;

        public InstallRemoteExtensionCommand(Extension extension) {
            this._extension = extension;
        }

        public override void Execute() {
            TimeoutManager timeoutManager = new TimeoutManager(CommandTimeout);
            ExtensionManager manager = ExtensionManager.GetInstance();
            try {
                bool? flag = manager.VerifyRemoteExtensionSignature(_extension);
                // A false result means the signature check failed; null means the extension
                // carries no signature.
                if (flag.HasValue && !flag.Value) {
                    throw new ExtensionException(ExceptionType.kSignatureValidateFailed, "");
                }

                if (!flag.HasValue) {
                    // A true return from NotifyNonSignatre ends the command as cancelled without
                    // installing anything.
                    if (NotifyNonSignatre(_extension)) {
                        OperateExtension(_extension, OperateResult.kCancel, null);
                        return;
                    }
                }

                // An installed extension with the same GUID is uninstalled first so the remote one
                // replaces it.
                Extension extension = manager.IsLocalExtensionsContainSameGuid(_extension);
                if (extension != null) {
                    manager.UninstallExtension(extension);
                }
                manager.InstallRemoteExtension(_extension);
                timeoutManager.Process();
                OperateExtension(_extension, OperateResult.kSuccess, null);
            } catch (Exception e) {
                OperateExtension(_extension, OperateResult.kFailed, e.Message);
            }
        }
    }
}
