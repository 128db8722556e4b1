using System;
using System.ComponentModel;
using System.Threading;
using FeedbackHelper;
using FeedbackHelper.Properties;
using SmtpReceiver;
using Xunit;

namespace Parts.Tests
{
    /// <summary>
    /// J52: a feedback mail posted through FeedbackMailSender reaches the SMTP stand-in
    /// (stubs/SmtpReceiver) through MailCarrier and the SMTP settings.
    /// </summary>
    public class FeedbackMailTests
    {
        private static AsyncCompletedEventArgs PostAndWait(string theme, string softwareInfo, string content)
        {
            AsyncCompletedEventArgs completed = null;
            var done = new ManualResetEventSlim();
            EventHandler<AsyncCompletedEventArgs> handler = (sender, args) =>
            {
                completed = args;
                done.Set();
            };
            FeedbackMailSender.SendCompleted += handler;
            try
            {
                FeedbackMailSender.PostFeedbackMail(theme, softwareInfo, content);
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "SendCompleted was not raised");
                return completed;
            }
            finally
            {
                FeedbackMailSender.SendCompleted -= handler;
            }
        }

        [Fact]
        public void Posted_feedback_mail_arrives_at_the_mail_server()
        {
            using (var server = new SmtpReceiverServer())
            {
                Settings.Default.SmtpHost = server.Host;
                Settings.Default.SmtpPort = server.Port;
                Settings.Default.MailFrom = "easyconfig@example.com";
                Settings.Default.MailTo = "support@example.com";

                var completed = PostAndWait("Feedback", "PMC-EasyConfig V2.0\nBuild 2020", "The grid is slow.");

                Assert.Null(completed.Error);
                var mail = Assert.Single(server.Messages);
                Assert.Equal("easyconfig@example.com", mail.From);
                Assert.Equal(new[] { "support@example.com" }, mail.Recipients);
                // Only the first line of the software info joins the subject.
                Assert.Equal("Feedback_PMC-EasyConfig V2.0", mail.Subject);
                Assert.Equal("The grid is slow.", mail.Body.TrimEnd());
            }
        }

        [Fact]
        public void A_mail_server_that_cannot_be_reached_is_reported_in_SendCompleted()
        {
            int closedPort;
            using (var server = new SmtpReceiverServer())
            {
                closedPort = server.Port;
            }

            Settings.Default.SmtpHost = "127.0.0.1";
            Settings.Default.SmtpPort = closedPort;

            var completed = PostAndWait("Feedback", "PMC-EasyConfig V2.0", "text");

            Assert.NotNull(completed.Error);
        }
    }
}
