/*
 * Offers two ways to send a feedback mail, both using a subject built as theme, underscore, then
 * the software info up to its first newline. PostFeedbackMail calls MailCarrier.SendMail on a
 * thread-pool thread and reports the exception it returns through SendCompleted; BeginSending is
 * raised separately through PrepareForSending. SendFeedbackMail instead launches Feedback.exe from
 * the main module's directory with escaped, quoted subject and body arguments, and learns nothing
 * of the outcome.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using Feedback;

namespace FeedbackHelper
{
    /// <summary>
    /// 静态反馈邮件发送者，提供发送邮件的方法
    /// </summary>
    public static class FeedbackMailSender
    {
        /// <summary>
        /// 开始发送邮件时引发此事件，这个事件在主线程调用
        /// </summary>
        public static event EventHandler BeginSending;
        /// <summary>
        /// 邮件发送完成后引发此事件，这个事件在工作线程调用
        /// </summary>
        public static event EventHandler<AsyncCompletedEventArgs> SendCompleted;

        /// <summary>
        /// 准备开始发送邮件
        /// </summary>
        public static void PrepareForSending()
        {
            // The sender is null because the class is static, and the event is raised only when
            // there are subscribers.
            if (BeginSending != null)
                BeginSending(null, EventArgs.Empty);
        }

        /// <summary>
        /// 将邮件发送任务放入线程池发送(这个要主进程配合，表示需要接受邮件发送结果)
        /// </summary>
        /// <param name="mailTheme">邮件主题</param>
        /// <param name="softwareInfo">软件信息</param>
        /// <param name="mailCotent">邮件正文</param>
        public static void PostFeedbackMail(string mailTheme, string softwareInfo, string mailCotent)
        {
            // The work item runs on a pool thread, so SendCompleted handlers that touch UI
            // elements must marshal back to the dispatcher themselves.
            ThreadPool.QueueUserWorkItem(o =>
            {
                softwareInfo = ObtainThemeSoftwareInfo(softwareInfo);
                // For example, theme "BUG反馈" with info "App 1.0\nbuild 7" gives the subject
                // "BUG反馈_App 1.0".
                var exception = MailCarrier.SendMail(String.Format("{0}_{1}", mailTheme, softwareInfo), mailCotent);
                if (SendCompleted != null)
                    SendCompleted(null, new AsyncCompletedEventArgs(exception, false, null));
            }, null);
        }

        /// <summary>
        /// 使用启动反馈邮件进程发送邮件(这个单独启动进程发送，但是无法获取邮件发送状态)
        /// </summary>
        public static void SendFeedbackMail(string mailTheme, string softwareInfo, string mailCotent)
        {
            softwareInfo = ObtainThemeSoftwareInfo(softwareInfo);
            // Theme and info are escaped separately and then joined by an underscore inside one
            // quoted -s value; the body goes in a quoted -b value.
            var processArgs = String.Format(@"-s ""{0}_{1}"" -b ""{2}""", EscapeArgument(mailTheme), EscapeArgument(softwareInfo), EscapeArgument(mailCotent));
            StartFeedbackProcess(processArgs);
        }

        /// <summary>
        /// 转义命令行参数中的引号和反斜杠
        /// </summary>
        private static string EscapeArgument(string value)
        {
            // Escapes for the Windows command-line parsing rules: backslashes are literal unless
            // they precede a quote. Before a quote, a run of n backslashes becomes 2n+1 followed
            // by the quote, so a\"b becomes a\\\"b. A trailing run is doubled so it cannot escape
            // the closing quote the caller adds, so C:\dir\ becomes C:\dir\\.
            if (String.IsNullOrEmpty(value)) return value;
            var builder = new StringBuilder();
            var backslashes = 0;
            foreach (var ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    builder.Append('\\', backslashes * 2 + 1);
                    builder.Append('"');
                }
                else
                {
                    builder.Append('\\', backslashes);
                    builder.Append(ch);
                }
                backslashes = 0;
            }
            builder.Append('\\', backslashes * 2);
            return builder.ToString();
        }

        /// <summary>
        /// 截取邮件内容版本号
        /// </summary>
        private static string ObtainThemeSoftwareInfo(string softwareInfo)
        {
            // A null value throws here. For example, "App 2.1\nBuild 7" becomes "App 2.1", and
            // text with no newline is returned whole.
            var indexOf = softwareInfo.IndexOf('\n');
            if (indexOf != -1) softwareInfo = softwareInfo.Substring(0, indexOf);
            return softwareInfo;
        }

        /// <summary>
        /// 开启反馈程序
        /// </summary>
        private static bool StartFeedbackProcess(string processArgs)
        {
            try
            {
                // Feedback.exe is looked for next to the current process's executable. Any
                // failure, such as a missing file or a denied access, is caught and turned into
                // false.
                var thisProcess = Process.GetCurrentProcess();
                var mainModule = thisProcess.MainModule;
                var feedbackExePath = Path.Combine(Path.GetDirectoryName(mainModule.FileName), "Feedback.exe");
                var startInfo=new ProcessStartInfo(feedbackExePath, processArgs)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                var process = new Process {StartInfo = startInfo};
                return process.Start();
            }
            catch
            {
                return false;
            }
        }
    }
}
