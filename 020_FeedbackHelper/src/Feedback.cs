/*
 * Shows a suggestion dialog whose Confirm command is enabled only while the suggestion box holds
 * non-whitespace text. Executing it validates the optional address and the suggestion, then closes
 * with DialogResult true only when both hint labels are empty. The Closed handler sends mail only
 * after such a confirmed close. It builds a body from the address, software info, OS details and
 * the suggestion, and passes it to FeedbackMailSender: in-process on the thread pool or through
 * Feedback.exe, depending on _receiveResult.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Globalization;
using System.Net.Mail;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FeedbackHelper
{
    /// <summary>
    /// 意见反馈窗体
    /// </summary>
    internal partial class Feedback
    {
        /// <summary>
        /// 软件信息
        /// </summary>
        private readonly string _softwareInfo;
        /// <summary>
        /// 打开窗口后，如果为false则完全转交给Feedback进程发送邮件，如果为true则返回结果后才准备开始发送邮件到线程池发送
        /// </summary>
        private readonly bool _receiveResult;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="softwareInfo"></param>
        /// <param name="receiveResult"></param>
        public Feedback(string softwareInfo,bool receiveResult=false)
        {
            // A new command is created for each window and bound in this window's CommandBindings.
            // DataContext = this lets the XAML bind to the Confirm property.
            InitializeComponent();
            _softwareInfo = softwareInfo;
            _receiveResult = receiveResult;
            Confirm = new RoutedUICommand("Confirm", "Confirm", this.GetType());
            CommandBindings.Add(new CommandBinding(Confirm, Confirm_Execute, Confirm_CanExecute));
            this.DataContext = this;
        }

        public RoutedUICommand Confirm { get; set; }

        /// <summary>
        /// 默认反馈不能为空
        /// </summary>
        private void Confirm_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // WPF's CommandManager requeries this, so the confirm control is disabled whenever the
            // box is empty or whitespace only.
            e.CanExecute = !String.IsNullOrWhiteSpace(SuggestionsTextBox.Text);
        }

        /// <summary>
        /// 点击确认按钮，验证输出后关闭窗口
        /// </summary>
        private void Confirm_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // Both validators run even if the first fails, so both hints update together; success
            // is then judged from the hint labels, not from the return values.
            VerifyMail();
            VerifyFeedback();
            if (String.IsNullOrEmpty(EamilAddressMsg.Text) && String.IsNullOrEmpty(FeedbackMsg.Text))
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        /// <summary>
        /// 窗口关闭之后则将信息发送给Feedback发送邮件，使用另外的进程也可以防止杀软检查问题
        /// </summary>
        private void Window_OnClosed(object sender, EventArgs e)
        {
            // DialogResult is nullable and becomes true only in Confirm_Execute, so closing the
            // window any other way sends nothing.
            if (DialogResult == true && DialogResult.HasValue)
            {
                if (_receiveResult)
                {
                    // Here the work item is queued before BeginSending is raised, so the two
                    // events are not ordered by this code.
                    FeedbackMailSender.PostFeedbackMail("意见反馈", _softwareInfo, BuildMailContent());
                    FeedbackMailSender.PrepareForSending();
                }
                else
                {
                    FeedbackMailSender.SendFeedbackMail("意见反馈", _softwareInfo, BuildMailContent());
                }
            }
        }

        /// <summary>
        /// 构建邮箱的建议
        /// </summary>
        private string BuildMailContent()
        {
            // The layout matches the error report but has no hardware, runtime or exception
            // sections; the suggestion is appended last, untrimmed.
            var contentBuilder = new StringBuilder();
            contentBuilder.AppendFormat("{0}\n", "------------------------------------------------------ 用户信息 ---------------------------------------------------------");
            contentBuilder.AppendFormat("联系邮箱：{0}\n", EmailAddressTextBox.Text);
            contentBuilder.AppendFormat("{0}\n", "------------------------------------------------------ 软件信息 ---------------------------------------------------------");
            contentBuilder.AppendFormat("软件版本：{0}\n", _softwareInfo);
            contentBuilder.AppendFormat("{0}\n", "----------------------------------------------------- 计算机信息 --------------------------------------------------------");
            contentBuilder.AppendFormat("操作系统版本:{0}\n", Environment.OSVersion.VersionString);
            contentBuilder.AppendFormat("系统语言:{0}\n", CultureInfo.InstalledUICulture.DisplayName);
            contentBuilder.AppendFormat("系统类型:{0}位操作系统\n", Environment.Is64BitOperatingSystem ? "64" : "32");
            contentBuilder.AppendFormat("用户名:{0}\n", Environment.UserName);
            contentBuilder.AppendFormat("{0}\n", "------------------------------------------------------ 用户意见 ---------------------------------------------------------");
            contentBuilder.Append(SuggestionsTextBox.Text);
            return contentBuilder.ToString();
        }

        /// <summary>
        /// 验证邮箱
        /// </summary>
        private Boolean VerifyMail()
        {
            // The MailAddress is built only to trigger its format check; an empty address skips
            // that check and counts as valid.
            try
            {
                if (!String.IsNullOrEmpty(EmailAddressTextBox.Text))
                {
                    var address = new MailAddress(EmailAddressTextBox.Text);
                }
                EamilAddressMsg.Text = String.Empty;
                return true;
            }
            catch (Exception)
            {
                EamilAddressMsg.Text = "（请输入正确的邮箱格式，以便后续与您联系！）";
                return false;
            }
        }

        /// <summary>
        /// 验证反馈
        /// </summary>
        private Boolean VerifyFeedback()
        {
            // Empty text fails with a prompt, and the 1024 limit applies to the trimmed text. For
            // example, 1,030 characters that include 10 surrounding spaces trim to 1,020 and pass,
            // and all 1,030 are still sent.
            try
            {
                if (String.IsNullOrEmpty(SuggestionsTextBox.Text))
                {
                    FeedbackMsg.Text = "（请输入您的意见！）";
                    return false;
                }
                if (SuggestionsTextBox.Text.Trim().Length > 1024)
                {
                    FeedbackMsg.Text = "（请将输入内容控制在1024字符以内！）";
                    return false;
                }

            }
            catch (Exception)
            {

                return false;
            }
            FeedbackMsg.Text = String.Empty;
            return true;
        }
    }
}
