/*
 * Shows a dialog that reports an exception and mails the report when the window closes. The
 * constructor writes the exception's type, message and stack trace into the message box, and the
 * confirm button closes the window only once the optional contact address parses. Closing by any
 * route runs the Closed handler. It builds a body from the address, the software info, OS and
 * hardware details, runtime and thread-pool figures, and the message box text, then hands it to
 * FeedbackMailSender. If _receiveResult is set, BeginSending is raised and the mail is queued to
 * this process's thread pool; otherwise a separate Feedback.exe process sends it.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;

namespace FeedbackHelper
{
    /// <summary>
    /// 错误报告窗体
    /// </summary>
    internal partial class ErrorReport
    {
        /// <summary>
        /// 软件信息
        /// </summary>
        private readonly string _softwareInfo;
        /// <summary>
        /// 导致错误的异常实例
        /// </summary>
        private readonly Exception _exception;
        /// <summary>
        /// 打开窗口后，如果为true则准备发送邮件到线程池发送；为false则完全转交给Feedback进程发送邮件
        /// </summary>
        private readonly bool _receiveResult;

        /// <summary>
        /// InitializeComponent must run first so ErrorMessageTextBox exists, and _exception must be
        /// assigned before BuildErrorInfo reads it; a null exception makes BuildErrorInfo throw.
        /// </summary>
        public ErrorReport(string softwareInfo, Exception exception, bool receiveResult = false)
        {
            InitializeComponent();
            _softwareInfo = softwareInfo;
            _exception = exception;
            _receiveResult = receiveResult;
            // The exception is formatted only once, here; BuildMailContent later copies this box's
            // text at close time rather than reading _exception again.
            ErrorMessageTextBox.Text = BuildErrorInfo();
        }

        /// <summary>
        /// 构造错误信息
        /// </summary>
        private String BuildErrorInfo()
        {
            var msgBuilder = new StringBuilder();
            // Each line ends with "\n". StackTrace is null for an exception that was never thrown,
            // and AppendFormat then prints an empty value after the label.
            msgBuilder.AppendFormat("异常类型:{0}\n", _exception.GetType());
            msgBuilder.AppendFormat("异常说明:{0}\n", _exception.Message);
            msgBuilder.AppendFormat("异常堆栈:{0}\n", _exception.StackTrace);
            return msgBuilder.ToString();
        }

        /// <summary>
        /// 确定发送按钮，这里会验证邮箱
        /// </summary>
        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // An empty address passes VerifyMail, so a report can go out without contact details;
            // a malformed one keeps the window open with the hint shown.
            if (VerifyMail())
            {
                Close();
            }
        }

        /// <summary>
        /// 窗口关闭之后则将信息发送给Feedback发送邮件
        /// 这里没有使用窗口类的DialogResult指示只是方便关闭按钮/确定按钮都能发送邮件
        /// </summary>
        private void Window_OnClosed(object sender, EventArgs e)
        {
            // No DialogResult check is made, so the title-bar close sends a report too, carrying
            // whatever address text is present, validated or not.
            SendFeedbackMail();
        }

        /// <summary>
        /// 构建邮箱的建议
        /// </summary>
        private string BuildMailContent()
        {
            // Sections are separated by dashed header lines, and every line ends with "\n" rather
            // than Environment.NewLine.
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
            contentBuilder.AppendFormat("处理器个数:{0}\n", Environment.ProcessorCount);
            var cpuInfo = HardwareInfo.CpuInfo();
            // The HardwareInfo methods return an empty string on failure, so the newline is added
            // only when text came back; this avoids a blank line.
            contentBuilder.AppendFormat("{0}{1}", cpuInfo, string.IsNullOrEmpty(cpuInfo) ? "" : "\n");
            var memoryInfo = HardwareInfo.MemoryInfo();
            contentBuilder.AppendFormat("{0}{1}", memoryInfo, string.IsNullOrEmpty(memoryInfo) ? "" : "\n");
            // SystemPageSize is in bytes and the division truncates, so a 4096-byte value prints
            // as 4KB.
            contentBuilder.AppendFormat("系统页面文件内存:{0}KB\n", Environment.SystemPageSize / 1024);
            var hardDiskInfo = HardwareInfo.HardDiskInfo();
            contentBuilder.AppendFormat("{0}{1}", hardDiskInfo, string.IsNullOrEmpty(hardDiskInfo) ? "" : "\n");
            contentBuilder.AppendFormat("{0}\n", "------------------------------------------------------ 框架信息 ---------------------------------------------------------");
            contentBuilder.AppendFormat(".Net框架版本:{0}\n", Environment.Version);
            contentBuilder.AppendFormat(".Net框架安装目录：{0}\n", RuntimeEnvironment.GetRuntimeDirectory());
            // If reading process information fails, the exception is swallowed and only this line
            // is dropped; the rest of the report still builds.
            try
            {
                //获取当前进程内存占用的情况
                var thisProcess = Process.GetCurrentProcess();
                // Private bytes are divided by 1024 with truncation, so 52,428,800 bytes prints as
                // 51200KB.
                contentBuilder.AppendFormat("当前进程占用内存：{0}KB\n",thisProcess.PrivateMemorySize64/1024);
            }
            catch (Exception)
            {
            }
            //获取线程池情况
            int maxThreadCount, availableThreadCount;
            GetThreadPoolInfo(out maxThreadCount, out availableThreadCount);
            contentBuilder.AppendFormat("线程池最大线程数：{0}\n",maxThreadCount);
            contentBuilder.AppendFormat("线程池可用线程数：{0}\n", availableThreadCount);
            contentBuilder.AppendFormat("{0}\n", "------------------------------------------------------ 异常信息 ---------------------------------------------------------");
            // This text is the one BuildErrorInfo put into the box in the constructor.
            contentBuilder.Append(ErrorMessageTextBox.Text);
            return contentBuilder.ToString();
        }

        /// <summary>
        ///  获取线程池的信息
        /// </summary>
        private void GetThreadPoolInfo(out int maxThreadCount, out int availableThreadCount)
        {
            // Both calls also report completion-port thread counts, which go into the shared
            // discard variable; only the worker-thread figures are returned.
            int unused;
            ThreadPool.GetMaxThreads(out maxThreadCount, out unused);
            ThreadPool.GetAvailableThreads(out availableThreadCount, out unused);
        }

        /// <summary>
        /// 发送反馈邮件
        /// </summary>
        private void SendFeedbackMail()
        {
            //防止开启线程池发送的因为进程关闭而导致没发送成功，事先等待反馈进程返回结果
            if (_receiveResult)
            {
                // BeginSending is raised on the calling UI thread before the work item is queued,
                // so subscribers hear of the start before SendCompleted can fire from the pool
                // thread.
                FeedbackMailSender.PrepareForSending();
                FeedbackMailSender.PostFeedbackMail("BUG反馈", _softwareInfo, BuildMailContent());
            }
            else
            {
                // The helper process is fire-and-forget: its send result never comes back here,
                // and a failed launch is not reported.
                FeedbackMailSender.SendFeedbackMail("BUG反馈", _softwareInfo, BuildMailContent());
            }
        }

        /// <summary>
        /// 验证邮箱地址
        /// </summary>
        private Boolean VerifyMail()
        {
            // The MailAddress object is built only so that its constructor throws on malformed
            // text. Any exception shows the hint and returns false; success clears the hint and
            // returns true.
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
                EamilAddressMsg.Text = "（请输入正确格式的邮箱，以便后续与您联系！）";
            }
            return false;
        }
    }
}
