/*
 * Menu command that opens the connection dialog with ShowDialog, and subscribes the dialog's
 * handler to the online service's ConnectCompleted event only while the dialog is open. Any
 * exception becomes a warning box showing its message. The command is enabled only while no device
 * is online.
 */
using System;
using System.Windows;
using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 连接命令
    /// </summary>
    public class ConnectCommand : AbstractMenuCommand
    {
        /// <summary>
        /// 命令运行
        /// </summary>
        public override void Run()
        {
            try
            {
                LoggingService.Info("Executing ConnectCommand...");
                var win = new ConnectView();
	            //异步连接
		        OnlineConfigService.ConnectCompleted += win.OnConnectCompleted;
                win.ShowDialog();
	            // Unsubscribing after ShowDialog returns stops later ConnectCompleted events from
	            // calling into a view that is already closed.
	            OnlineConfigService.ConnectCompleted -= win.OnConnectCompleted;
            }
            catch (Exception ex)
            {
                PromptService.ShowExceptionMessageBox(GARDERA.DRALAVIA.EasyConfig.Properties.Resources.Prompt_Warn, ex.Message,
                    MessageBoxButton.OK, MessageImage.Warn);
            }
        }

        /// <summary>
        /// 是否为可点击状态
        /// </summary>
        /// <returns></returns>
        public override bool IsEnabled { get { return !OnlineConfigService.HasOnlineDevice; } }
    }
}
