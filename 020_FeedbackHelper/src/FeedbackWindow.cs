/*
 * Public entry points to the two dialogs. Each overload creates a new Feedback or ErrorReport
 * window, optionally centres it on an owner, and shows it modally, so the call returns only after
 * the window has closed. With receiveResult true, the mail send may still be running on a
 * thread-pool thread after the call returns.
 */
using System;
using System.Windows;

namespace FeedbackHelper
{
    /// <summary>
    /// 此静态类提供了打开意见反馈窗口的方法
    /// </summary>
    public static class FeedbackWindow
    {
        /// <summary>
        /// 打开意见反馈窗口(窗口启动位置为系统默认位置)
        /// </summary>
        /// <param name="softwareInfo">软件信息，即软件名和版本号</param>
        /// <param name="receiveResult">打开窗口后，如果为false则完全转交给Feedback进程发送邮件，如果为true则返回结果后才准备开始发送邮件到线程池发送（主要是防止SmtpClient对象引发杀软报毒情况，所以默认为false）</param>
        public static void ShowFeedback(string softwareInfo, bool receiveResult = false)
        {
            // This blocks the caller until the window closes; the window stays at the system's
            // default position.
            var feedback = new Feedback(softwareInfo, receiveResult);
            feedback.ShowDialog();
        }

        /// <summary>
        /// 打开意见反馈窗口(并且指定了窗口启动位置为指定的窗口中央)
        /// </summary>
        /// <param name="softwareInfo">软件信息，即软件名和版本号</param>
        /// <param name="owner">父窗口(指定了父窗口反馈窗体会在指定父窗口的中央显示出来，如果owner为null则会在系统默认位置显示反馈窗口)</param>
        /// <param name="receiveResult">打开窗口后，如果为false则完全转交给Feedback进程发送邮件，如果为true之后主进程才准备开始发送邮件到线程池发送（主要是防止SmtpClient对象引发杀软报毒情况，所以默认为false）</param>
        public static void ShowFeedback(string softwareInfo, Window owner, bool receiveResult = false)
        {
            var feedback = new Feedback(softwareInfo, receiveResult);
            // A null owner falls back to the default position. WPF throws if the owner is a window
            // that has never been shown.
            if (owner != null)
            {
                feedback.Owner = owner;
                feedback.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            feedback.ShowDialog();
        }

        /// <summary>
        /// 打开错误报告窗口(窗口启动位置为系统默认位置)
        /// </summary>
        /// <param name="softwareInfo">软件信息，即软件名和版本号</param>
        /// <param name="exception">引发错误的异常类</param>
        /// <param name="receiveResult">打开窗口后，如果为false则完全转交给Feedback进程发送邮件，如果为true之后主进程才准备开始发送邮件到线程池发送（主要是防止SmtpClient对象引发杀软报毒情况，所以默认为false）</param>
        public static void ShowErrorReport(string softwareInfo, Exception exception, bool receiveResult = false)
        {
            // The report text is built from the exception inside the constructor, so a null
            // exception throws before any window appears.
            var errorReport = new ErrorReport(softwareInfo, exception, receiveResult);
            errorReport.ShowDialog();
        }

        /// <summary>
        /// 打开错误报告窗口(并且指定了窗口启动位置为指定的窗口中央)
        /// </summary>
        /// <param name="softwareInfo">软件信息，即软件名和版本号</param>
        /// <param name="exception">引发错误的异常类</param>
        /// <param name="owner">父窗口(指定了父窗口反馈窗体会在指定父窗口的中央显示出来，如果owner为null则会在系统默认位置显示反馈窗口)</param>
        /// <param name="receiveResult">打开窗口后，如果为false则完全转交给Feedback进程发送邮件，如果为true之后主进程才准备开始发送邮件到线程池发送（主要是防止SmtpClient对象引发杀软报毒情况，所以默认为false）</param>
        public static void ShowErrorReport(string softwareInfo, Exception exception, Window owner, bool receiveResult = false)
        {
            var errorReport = new ErrorReport(softwareInfo, exception, receiveResult);
            // Same owner rule as ShowFeedback: centred on a shown owner, default position when the
            // owner is null.
            if (owner != null)
            {
                errorReport.Owner = owner;
                errorReport.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            errorReport.ShowDialog();
        }
    }
}
