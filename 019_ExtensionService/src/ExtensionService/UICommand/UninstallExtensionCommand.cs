/*
 * Uninstalls one extension through the ExtensionManager singleton and reports the outcome through
 * OperateExtension, either as success or as failure carrying the exception message.
 */
using ExtensionService.Command;
using ExtensionService.Entity;
using ExtensionService.Interface;
using ExtensionService.ServiceImpl;
using ExtensionService.Util;

namespace ExtensionService.UICommand
{
    /// <summary>
    /// 卸载一个已安装的扩展包
    /// </summary>
    internal class UninstallExtensionCommand : CommandBase
    {
        private Extension _extension;

        public UninstallExtensionCommand(Extension extension)
        {
            _extension = extension;
        }

        public override void Execute()
        {
            // The timer starts before the uninstall, so Process pads the whole operation to
            // CommandTimeout milliseconds on both the success and the failure path before the
            // result is reported.
            var timeoutManager = new TimeoutManager(CommandTimeout);
            try
            {
                ExtensionManager.GetInstance().UninstallExtension(_extension);
                timeoutManager.Process();
                OperateExtension(_extension, OperateResult.kSuccess, null);
            }
            catch (System.Exception ex)
            {
                timeoutManager.Process();
                OperateExtension(_extension, OperateResult.kFailed, ex.Message);
            }
        }
    }
}
