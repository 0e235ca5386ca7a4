// Stand-in for Xamarin.Essentials' Email and PhoneDialer: a composed e-mail (with the paths of its attachments) is
// printed and written to <app data>/outbox/, a dialled number is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Essentials
{
    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public class EmailAttachment
    {
        public EmailAttachment(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public static class Email
    {
        /// <summary>Opens the draft in the mail app; here it lands in the outbox as message-N.txt.</summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            var to = string.Join(", ", message.To);
            var outbox = Path.Combine(FileSystem.AppDataDirectory, "outbox");
            Directory.CreateDirectory(outbox);
            var path = Path.Combine(outbox, "message-" + (Directory.GetFiles(outbox).Length + 1) + ".txt");
            var attached = string.Concat(message.Attachments.Select(a => "Attachment: " + a.FullPath + Environment.NewLine));
            File.WriteAllText(path, "To: " + to + Environment.NewLine + "Subject: " + message.Subject + Environment.NewLine + attached + Environment.NewLine + message.Body);
            StandInHost.Print("e-mail to " + to + ": " + message.Subject + " / " + message.Body);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }
            StandInHost.Print("dial: " + number);
        }
    }
}
