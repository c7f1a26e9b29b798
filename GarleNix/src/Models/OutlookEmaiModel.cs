using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace GarleNix.Models
{
    /// <summary>
    /// One selected Outlook mail as the attach-email form shows it and NorvivoEmailModel sends it.
    /// </summary>
    class OutlookEmaiModel
    {
        public OutlookEmaiModel(MailItem mailItem)
        {
            OutlookEntryId = mailItem.EntryID;
            Subject = mailItem.Subject;
            EmailBody = mailItem.Body;
            FromEmailAddress = mailItem.SenderEmailAddress;
            // An unsent mail has no sent date (Outlook gives 4501-01-01), so today stands in.
            EmailDate = mailItem.SentOn.Year < 4501 ? mailItem.SentOn : DateTime.Now;
            EmailAddress = new List<string>();
            ToEmailAddress = new List<string>();
            CcEmailAddress = new List<string>();
            if (!string.IsNullOrEmpty(FromEmailAddress))
                EmailAddress.Add(FromEmailAddress);
            foreach (Recipient recipient in mailItem.Recipients)
            {
                if (string.IsNullOrEmpty(recipient.Address))
                    continue;
                EmailAddress.Add(recipient.Address);
                if (recipient.Type == (int)OlMailRecipientType.olTo)
                    ToEmailAddress.Add(recipient.Address);
                else if (recipient.Type == (int)OlMailRecipientType.olCC)
                    CcEmailAddress.Add(recipient.Address);
            }
            Attachments = mailItem.Attachments;
            HasAttachments = Attachments.Count > 0;
        }

        public string OutlookEntryId { get; private set; }
        public string Subject { get; private set; }
        /// <summary>
        /// The body that is sent; the form writes the user's edited text back here.
        /// </summary>
        public string EmailBody { get; set; }
        public string FromEmailAddress { get; private set; }
        public DateTime EmailDate { get; private set; }
        /// <summary>
        /// The sender's address first, then every recipient's.
        /// </summary>
        public List<string> EmailAddress { get; private set; }
        public List<string> ToEmailAddress { get; private set; }
        public List<string> CcEmailAddress { get; private set; }
        public Attachments Attachments { get; private set; }
        /// <summary>
        /// True when the mail has attachments; the form clears it when they are not to be sent.
        /// </summary>
        public bool HasAttachments { get; set; }
    }
}
