/*
 * Menu command that disconnects the online device. It refuses while the logic or the character
 * external process is still running, and otherwise asks the user to confirm first. It is enabled
 * only when a device is online and the device view is selected.
 */
using GARDERA.ZENRIREX.Framework;
using System.Windows;
using GARDERA.ZENRIREX.Framework.Presentation;



namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 断开命令
    /// </summary>
    public class UnConnectCommand:AbstractMenuCommand
    {
        /// <summary>
        /// 命令运行
        /// </summary>
        public override void Run()
        {
            LoggingService.Info("Executing UnConnectCommand...");

            // Each running process shows its own notice and ends the command, so when both are
            // running only the logic notice appears.
            if (ExternalProcessService.Instance<LogicExternalProcessService>().IsRunning())
            {
                PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, Properties.Resources.Prompt_Logic_NotClose, MessageBoxButton.OK, MessageImage.Information);
                return;
            }
            if (ExternalProcessService.Instance<CharacterExternalProcessService>().IsRunning())
            {
                PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, Properties.Resources.Prompt_Character_NotClose, MessageBoxButton.OK, MessageImage.Information);
                return;
            }
            bool? ret = PromptService.ShowMessageBox(Properties.Resources.Prompt_Info,Properties.Resources.Prompt_BreakConnect,MessageBoxButton.YesNo,MessageImage.Information);
            // The result is bool?; only an explicit Yes (true) starts the disconnect, while No or
            // closing the box does nothing.
            if (ret == true)
            {
                OnlineConfigService.DisconnectAsync();
            }
        }

        /// <summary>
        ///是否为可点击状态
        /// </summary>
        /// <returns></returns>
        public override bool IsEnabled { get { return OnlineConfigService.HasOnlineDevice && DockerMangerService.GetDeviceViewSelected(); } }
    }
}
