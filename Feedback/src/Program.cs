// Feedback.exe, started beside the program by FeedbackMailSender.SendFeedbackMail with the subject and
// body of a feedback or error-report mail, sends that mail through MailCarrier, with the SMTP settings
// of FeedbackHelper.Properties.Settings read from its own Feedback.exe.config.
// Usage: Feedback -s <subject> -b <body>
using System;

namespace Feedback
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string subject = null;
            string body = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "-s")
                {
                    subject = args[++i];
                }
                else if (args[i] == "-b")
                {
                    body = args[++i];
                }
            }
            if (subject == null || body == null)
            {
                Console.Error.WriteLine("Usage: Feedback -s <subject> -b <body>");
                return 1;
            }

            Exception error = MailCarrier.SendMail(subject, body);
            if (error != null)
            {
                Console.Error.WriteLine(error);
                return 1;
            }
            return 0;
        }
    }
}
