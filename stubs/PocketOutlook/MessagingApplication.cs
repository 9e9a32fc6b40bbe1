// Stand-in for Microsoft.WindowsMobile.PocketOutlook.MessagingApplication (the phone's mail
// program). Its compose form is replaced by a file: each composed message is written, with its
// attachments, as one MIME .eml file (attachments in base64) into the folder Outbox beside the
// program, marked unsent, for a mail program to open and send.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public static class MessagingApplication
    {
        /// <summary>
        /// The account argument is never read here and no form opens; the real MessagingApplication
        /// shows Outlook Mobile's compose form for that account and message.
        /// </summary>
        public static void DisplayComposeForm(EmailAccount account, EmailMessage message)
        {
            List<string> to = new List<string>();
            foreach (Recipient recipient in message.To)
            {
                if (string.IsNullOrEmpty(recipient.Name))
                {
                    to.Add(recipient.Address);
                    continue;
                }
                string name = EncodeHeader(recipient.Name);
                if (name == recipient.Name)
                {
                    name = "\"" + name.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                }
                to.Add(name + " <" + recipient.Address + ">");
            }
            List<string> files = new List<string>();
            foreach (Attachment attachment in message.Attachments)
            {
                files.Add(attachment.FileName);
            }
            WriteMessage(string.Join(", ", to.ToArray()), message.Subject, message.BodyText, files.ToArray());
        }

        /// <summary>Composes a message to the addresses in recipients, from the named account.</summary>
        public static void DisplayComposeForm(string accountName, string recipients, string subject, string body, string[] attachments)
        {
            WriteMessage(recipients, subject, body, attachments);
        }

        private static void WriteMessage(string to, string subject, string body, string[] attachments)
        {
            string boundary = "=_" + Guid.NewGuid().ToString("N");
            StringBuilder mail = new StringBuilder();
            if (!string.IsNullOrEmpty(to))
            {
                mail.Append("To: ").Append(to).Append("\r\n");
            }
            mail.Append("Subject: ").Append(EncodeHeader(subject ?? string.Empty)).Append("\r\n");
            mail.Append("Date: ").Append(DateTime.Now.ToString("ddd, dd MMM yyyy HH:mm:ss ", System.Globalization.CultureInfo.InvariantCulture)).Append(DateTime.Now.ToString("zzz").Replace(":", "")).Append("\r\n");
            mail.Append("X-Unsent: 1\r\n");
            mail.Append("MIME-Version: 1.0\r\n");
            mail.Append("Content-Type: multipart/mixed; boundary=\"").Append(boundary).Append("\"\r\n\r\n");
            mail.Append("--").Append(boundary).Append("\r\n");
            mail.Append("Content-Type: text/plain; charset=utf-8\r\n");
            mail.Append("Content-Transfer-Encoding: 8bit\r\n\r\n");
            mail.Append((body ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\r\n")).Append("\r\n");
            if (attachments != null)
            {
                foreach (string path in attachments)
                {
                    // The phone's paths use '\'; the name is what follows the last separator.
                    string name = path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
                    mail.Append("--").Append(boundary).Append("\r\n");
                    mail.Append("Content-Type: application/octet-stream; name=\"").Append(name).Append("\"\r\n");
                    mail.Append("Content-Transfer-Encoding: base64\r\n");
                    mail.Append("Content-Disposition: attachment; filename=\"").Append(name).Append("\"\r\n\r\n");
                    mail.Append(Convert.ToBase64String(File.ReadAllBytes(path), Base64FormattingOptions.InsertLineBreaks)).Append("\r\n");
                }
            }
            mail.Append("--").Append(boundary).Append("--\r\n");

            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Outbox");
            Directory.CreateDirectory(folder);
            string stem = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff"));
            string file = stem + ".eml";
            for (int n = 2; File.Exists(file); n++)
            {
                file = stem + "-" + n + ".eml";
            }
            File.WriteAllText(file, mail.ToString(), new UTF8Encoding(false));
        }

        /// <summary>Header text as it is when ASCII, else as an RFC 2047 encoded word.</summary>
        private static string EncodeHeader(string text)
        {
            foreach (char c in text)
            {
                if (c > 126 || c < 32)
                {
                    return "=?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(text)) + "?=";
                }
            }
            return text;
        }
    }
}
