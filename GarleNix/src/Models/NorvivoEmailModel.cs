using System;
using System.Collections;
using System.Globalization;
using System.IO;
using GarleNix.Connectors;
using Microsoft.Office.Interop.Outlook;

namespace GarleNix.Models
{
    /// <summary>
    /// The CRM's Emails record for one Outlook mail, linked to the record ParentId.
    /// </summary>
    class NorvivoEmailModel
    {
        private OutlookEmaiModel outlookEmail;

        public NorvivoEmailModel(OutlookEmaiModel outlookEmail)
        {
            this.outlookEmail = outlookEmail;
        }

        public string ParentId { get; set; }

        public void create()
        {
            Hashtable values = new Hashtable();
            values["subject"] = outlookEmail.Subject;
            values["description"] = outlookEmail.EmailBody;
            values["from_email"] = outlookEmail.FromEmailAddress;
            values["saved_toid"] = string.Join(",", outlookEmail.ToEmailAddress);
            values["ccmail"] = string.Join(",", outlookEmail.CcEmailAddress);
            values["parent_id"] = ParentId;
            values["date_start"] = outlookEmail.EmailDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            values["assigned_user_id"] = UserModel.getcurrentUserInfo().VtUserId;
            if (outlookEmail.HasAttachments)
                values["attachments"] = getAttachments();
            new NorvivoCrmConnector().createElement("Emails", values);
        }

        /// <summary>
        /// Saves each attachment in the attachments folder and reads it back at once, so two
        /// attachments of the same name do not mix. EmailController removes the folder.
        /// </summary>
        private ArrayList getAttachments()
        {
            Utils olAddinUtils = new Utils();
            string folderPath = olAddinUtils.getEmailAttachmentsFolderPath();
            olAddinUtils.createFolder(folderPath);
            ArrayList attachments = new ArrayList();
            foreach (Attachment attachment in outlookEmail.Attachments)
            {
                string filePath = Path.Combine(folderPath, attachment.FileName);
                attachment.SaveAsFile(filePath);
                Hashtable file = new Hashtable();
                file["filename"] = attachment.FileName;
                file["content"] = Convert.ToBase64String(File.ReadAllBytes(filePath));
                attachments.Add(file);
            }
            return attachments;
        }
    }
}
