/*
 * Checks that feedback mail reaches an in-process SMTP receiver, both when posted through
 * FeedbackMailSender and when Feedback.exe is started with the arguments the sender would give it.
 * PostAndWait subscribes to the static SendCompleted event for a single post and waits for it to
 * be raised. The in-process posts take host, port and addresses from the static Settings.Default
 * the tests set first. Feedback.exe reads them instead from configuration files the test writes
 * beside it and into a private user data folder.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using FeedbackHelper;
using FeedbackHelper.Properties;
using SmtpReceiver;
using Xunit;

namespace Parts.Tests
{
    /// <summary>
    /// A feedback mail posted through FeedbackMailSender, or handed to Feedback.exe, reaches the
    /// SMTP stand-in (stubs/SmtpReceiver) through MailCarrier and the SMTP settings.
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
            // The handler is subscribed before posting so a send that completes quickly on another
            // thread is not missed.
            FeedbackMailSender.SendCompleted += handler;
            try
            {
                FeedbackMailSender.PostFeedbackMail(theme, softwareInfo, content);
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "SendCompleted was not raised");
                return completed;
            }
            finally
            {
                // Unsubscribing in finally keeps the static event from gathering handlers across
                // tests, even when the wait fails.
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
                // TrimEnd ignores any trailing line break added to the body on the way.
                Assert.Equal("The grid is slow.", mail.Body.TrimEnd());
            }
        }

        [Fact]
        public void A_mail_server_that_cannot_be_reached_is_reported_in_SendCompleted()
        {
            // Starting and disposing a receiver yields a port number that no receiver listens on
            // once the using block ends.
            int closedPort;
            using (var server = new SmtpReceiverServer())
            {
                closedPort = server.Port;
            }

            // Only host and port are set here; MailFrom and MailTo keep whatever values the
            // settings already hold.
            Settings.Default.SmtpHost = "127.0.0.1";
            Settings.Default.SmtpPort = closedPort;

            var completed = PostAndWait("Feedback", "PMC-EasyConfig V2.0", "text");

            // Any error is accepted; its type is not checked.
            Assert.NotNull(completed.Error);
        }

        [Fact]
        public void Feedback_exe_started_as_the_sender_starts_it_delivers_the_mail()
        {
            using (var server = new SmtpReceiverServer())
            {
                // Feedback.exe reads the SMTP settings from its own .config file. Mono's settings provider
                // puts the defaults back over them at the user levels, so they also go to the user.config
                // where it reads a user's settings, under a private XDG_DATA_HOME of the started process.
                string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Feedback.exe");
                string config = string.Format(
                    "<configuration><configSections><sectionGroup name=\"userSettings\" type=\"System.Configuration.UserSettingsGroup, System\">" +
                    "<section name=\"FeedbackHelper.Properties.Settings\" type=\"System.Configuration.ClientSettingsSection, System\"/>" +
                    "</sectionGroup></configSections><userSettings><FeedbackHelper.Properties.Settings>" +
                    "<setting name=\"SmtpHost\" serializeAs=\"String\"><value>{0}</value></setting>" +
                    "<setting name=\"SmtpPort\" serializeAs=\"String\"><value>{1}</value></setting>" +
                    "<setting name=\"MailTo\" serializeAs=\"String\"><value>support@example.com</value></setting>" +
                    "</FeedbackHelper.Properties.Settings></userSettings></configuration>", server.Host, server.Port);
                File.WriteAllText(exe + ".config", config);
                string userData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FeedbackUserData");
                string urlHash;
                using (var sha1 = SHA1.Create())
                {
                    // The folder name is "Feedback.exe_Url_" followed by the lowercase hex SHA-1
                    // of the exe's file URI, the place where the started process looks for its
                    // user.config.
                    urlHash = BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(new Uri(exe).AbsoluteUri))).Replace("-", "").ToLowerInvariant();
                }
                string userConfig = Path.Combine(userData, "Feedback", "Feedback.exe_Url_" + urlHash, "user.config");
                Directory.CreateDirectory(Path.GetDirectoryName(userConfig));
                File.WriteAllText(userConfig, config);
                // The arguments as SendFeedbackMail builds them, with its own escaping.
                MethodInfo escape = typeof(FeedbackMailSender).GetMethod("EscapeArgument", BindingFlags.NonPublic | BindingFlags.Static);
                // EscapeArgument is private and static, so it is invoked by reflection.
                Func<string, string> escaped = value => (string)escape.Invoke(null, new object[] { value });
                // The body mixes non-ASCII text, a newline, quotes and a trailing backslash, the
                // cases the escaping has to carry through.
                string body = "联系邮箱：a@example.com\nThe \"Save\" button fails in C:\\data\\";
                string args = string.Format(@"-s ""{0}_{1}"" -b ""{2}""", escaped("意见反馈"), escaped("PMC-EasyConfig V2.0"), escaped(body));

                // Standard error is redirected so that a non-zero exit shows its text in the
                // assertion message.
                var startInfo = new ProcessStartInfo(exe, args) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardError = true };
                startInfo.EnvironmentVariables["XDG_DATA_HOME"] = userData;
                using (var process = Process.Start(startInfo))
                {
                    // Reading standard error to the end before WaitForExit keeps the child from
                    // blocking on a full pipe.
                    string error = process.StandardError.ReadToEnd();
                    Assert.True(process.WaitForExit(60000), "Feedback.exe did not end");
                    Assert.True(process.ExitCode == 0, error);
                }

                var mail = Assert.Single(server.Messages);
                // The written settings give no MailFrom, and the mail arrives from
                // "feedback@localhost".
                Assert.Equal("feedback@localhost", mail.From);
                Assert.Equal(new[] { "support@example.com" }, mail.Recipients);
                Assert.Equal("意见反馈_PMC-EasyConfig V2.0", mail.Subject);
                // CRLF in the received body is turned into LF before comparing with the sent text.
                Assert.Equal(body, mail.Body.Replace("\r\n", "\n"));
            }
        }
    }
}
