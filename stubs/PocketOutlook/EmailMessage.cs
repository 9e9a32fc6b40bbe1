// Stand-in for Microsoft.WindowsMobile.PocketOutlook's e-mail message, recipient and attachment
// (the phone's Outlook Mobile items).
using System.Collections.Generic;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class Recipient
    {
        public Recipient(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; set; }
        public string Address { get; set; }
    }

    /// <summary>A file attached to a message, by path.</summary>
    public class Attachment
    {
        public Attachment(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; set; }
    }

    public class EmailMessage
    {
        private readonly List<Recipient> to = new List<Recipient>();
        private readonly List<Attachment> attachments = new List<Attachment>();

        /// <summary>
        /// Here To is a plain List; the real EmailMessage.To is a RecipientCollection.
        /// </summary>
        public List<Recipient> To
        {
            get { return to; }
        }

        public List<Attachment> Attachments
        {
            get { return attachments; }
        }

        public string Subject { get; set; }
        public string BodyText { get; set; }
    }
}
