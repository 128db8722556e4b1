/*
 * Sends one feedback mail using the SMTP host, port, SSL flag, optional credentials and addresses
 * from Settings.Default. A failure is reported as a returned exception rather than thrown.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using FeedbackHelper.Properties;

namespace Feedback
{
    /// <summary>
    /// 反馈邮件的投递者：按设置中的SMTP服务器和收发地址发送一封邮件
    /// </summary>
    public static class MailCarrier
    {
        /// <summary>
        /// 发送邮件，成功返回null，失败返回异常
        /// </summary>
        public static Exception SendMail(string subject, string body)
        {
            try
            {
                var settings = Settings.Default;
                using (var message = new MailMessage(settings.MailFrom, settings.MailTo, subject, body))
                using (var client = new SmtpClient(settings.SmtpHost, settings.SmtpPort))
                {
                    message.SubjectEncoding = Encoding.UTF8;
                    message.BodyEncoding = Encoding.UTF8;
                    client.EnableSsl = settings.SmtpEnableSsl;
                    // An empty user name means no credentials are set, and the client connects
                    // without them.
                    if (!String.IsNullOrEmpty(settings.SmtpUserName))
                        client.Credentials = new NetworkCredential(settings.SmtpUserName, settings.SmtpPassword);
                    client.Send(message);
                }
                return null;
            }
            catch (Exception ex)
            {
                // Every error, including an address the MailMessage constructor rejects, goes back
                // to the caller; a null return means the mail was sent.
                return ex;
            }
        }
    }
}
