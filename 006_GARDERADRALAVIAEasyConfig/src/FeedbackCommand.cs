/*
 * Menu command that opens the feedback window and reports whether sending the feedback mail
 * succeeded. Run attaches handlers to FeedbackMailSender's BeginSending and SendCompleted events
 * before showing the window. Begin-sending shows a busy shade; completion closes it on the main
 * window's thread, shows a success or failure message, and detaches both handlers.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using FeedbackHelper;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 反馈菜单右键命令
    /// </summary>
    public class FeedbackCommand : AbstractCommand
    {
        public override void Run()
        {
            var language = Thread.CurrentThread.CurrentUICulture;
            // The command does nothing when the UI culture name is exactly "en"; names such as
            // "en-US" do not match.
            if (language.Name.Equals("en"))
                return;
            LoggingService.Info("Executing FeedbackCommand...");
            FeedbackMailSender.SendCompleted += OnSendCompleted;
            FeedbackMailSender.BeginSending += OnBeginSending;
            // The window caption is built from the SoftEnName, Ver and Date resources in the form
            // name(ver-date).
            FeedbackWindow.ShowFeedback(
                string.Format("{0}({1}-{2})", Resources.AboutWin_SoftEnName, Resources.AboutWin_Ver, Resources.AboutWin_Date), WorkbenchSingleton.MainWindow);
        }

        /// <summary>
        /// 发送邮件操作开始事件
        /// </summary>
        private void OnBeginSending(object sender, EventArgs eventArgs)
        {
            PromptService.ShowShade((Window)null, Resources.Prompt_SendingMail);
        }

        /// <summary>
        /// 发送邮件操作结束时间
        /// </summary>
        private void OnSendCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                PromptService.CloseShade(() =>
                {
                    // A non-null Error on the completion arguments selects the failure message.
                    if (arg.Error != null)
                        PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.Prompt_SendMail_Failed,MessageBoxButton.OK, MessageImage.Information);
                    else
                        PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.Prompt_SendMail_Success, MessageBoxButton.OK, MessageImage.Information);
                });
            }, true);
            // Both handlers are detached here, so each Run's subscription lasts only until one
            // send completes.
            FeedbackMailSender.SendCompleted -= OnSendCompleted;
            FeedbackMailSender.BeginSending -= OnBeginSending;
        }

    }
}
