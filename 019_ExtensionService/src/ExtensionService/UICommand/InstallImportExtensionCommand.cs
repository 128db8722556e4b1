/*
 * Installs an imported extension after checking its signature. A failed check aborts as a failure,
 * an unsigned extension may be cancelled after NotifyNonSignatre, and an installed extension with
 * the same GUID is removed first. The outcome is reported through OperateExtension as success,
 * cancel, or failure with the exception message.
 */
using ExtensionService.Command;
using ExtensionService.Entity;
using ExtensionService.ExtensionsException;
using ExtensionService.Interface;
using ExtensionService.ServiceImpl;
using ExtensionService.Util;

namespace ExtensionService.UICommand
{
    internal class InstallImportExtensionCommand : CommandBase
    {
        private Extension _extension;

        public InstallImportExtensionCommand(Extension extension)
        {
            _extension = extension;
        }

        public override void Execute()
        {
            var timeoutManager = new TimeoutManager(CommandTimeout);
            var extensionManager = ExtensionManager.GetInstance();
            try
            {
                // Three results: false throws into the catch below, null takes the unsigned path,
                // and true goes straight on.
                bool? signResult = extensionManager.VerifyImportExtensionSignature(_extension);
                if (signResult != null && !signResult.Value)
                {
                    throw new ExtensionException(ExceptionType.kSignatureValidateFailed, "");
                }
                if (signResult == null)
                {
                    // A true answer cancels. On this path the timeout manager is not processed.
                    if (NotifyNonSignatre(_extension))
                    {
                        OperateExtension(_extension, OperateResult.kCancel, null);
                        return;
                    }
                }
                Extension localExtension = extensionManager.IsLocalExtensionsContainSameGuid(_extension);
                if (localExtension != null) // if contains same guid extension uninstall
                {
                    // Removal comes before install, so if the install throws, the old extension
                    // stays uninstalled.
                    extensionManager.UninstallExtension(localExtension);
                }
                extensionManager.InstallImportExtension(_extension);
                timeoutManager.Process();
                OperateExtension(_extension, OperateResult.kSuccess, null);
            }
            catch (System.Exception ex)
            {
                // Every exception ends here, including the signature failure above, and is
                // reported as failed with its message.
                timeoutManager.Process();
                OperateExtension(_extension, OperateResult.kFailed, ex.Message);
            }
        }
    }
}
