using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using GarleNix.Forms;
using GarleNix.Models;
using Exception = System.Exception;
using Application = System.Windows.Forms.Application;


namespace GarleNix.Controllers
{
    /// <summary>
    /// Drives the attach-email flow. It checks create access on the Emails module, reads the
    /// selected Outlook mail items and shows AttachEmailForm. It then creates CRM email records
    /// linked to the chosen record and marks the Outlook items as attached.
    /// </summary>
    internal class EmailController
    {
        /// <summary>
        /// List of all the Emails Items to be saved.
        /// </summary>
        private List<OutlookEmaiModel> olEmailItems = new List<OutlookEmaiModel>();

        /// <summary>
        /// List of the  email to be attached.
        /// </summary>
        private List<NorvivoEmailModel> norvivoEmailItems = new List<NorvivoEmailModel>();

        private String selectedId;

        private Utils outlookUtils = new Utils();

        /// <summary>
        /// List of all the Emails Items to be saved.
        /// </summary>
        public List<OutlookEmaiModel> OlEmailItems { get => olEmailItems; set => olEmailItems = value; }

        /// <summary>
        /// List of the Norvivo Email Items to be saved.
        /// </summary>
        public List<NorvivoEmailModel> NorvivoEmailItems { get => norvivoEmailItems; set => norvivoEmailItems = value; }


        /// <summary>
        /// This method will initialize the intializeAddEmail Operation
        /// </summary>
        public void intializeAddEmail()
        {
            // Declared outside the try so the catch can close whichever progress window is open
            // when an exception escapes.
            ProgressStatus prgsBar = null;
            try
            {
                LogManager.writeToLog("Intializing attach email operation");
                string module = "Emails";
                String progressBarText = LanguageTranslator.getTranslatedString("ATTACH_EMAIL_PRGSBAR_GETVTIGER_DETAILS_TEXT");
                String progressBarCaption = LanguageTranslator.getTranslatedString("ATTACH_EMAIL_PRGSBAR_GETVTIGER_DETAILS_CAPTION");
                prgsBar = new ProgressStatus(ProgressBarStyle.Marquee);
                prgsBar.Message = progressBarText;
                prgsBar.Show();
                // DoEvents lets the marquee window paint before the module lookup blocks the UI
                // thread.
                Application.DoEvents();
                // Without create access on the Emails module the flow stops before the selection
                // is read.
                if (!outlookUtils.getModuleInstance(module).Creatable)
                {
                    Utils.showErrorDialog(LanguageTranslator.getTranslatedString("ACCESS_DENIED"));
                    prgsBar.Close();
                    return;
                }
                prgsBar.Close();

                // Get the Email enabled Modules
                var emailEnabledModules =
                outlookUtils.getModulesList(outlookUtils.getEmailModulesFieldFilterType());

                // show the error message when there are no modules to attach found
                if (emailEnabledModules.Count <= 0)
                {
                    Utils.showInformationDialog(LanguageTranslator.getTranslatedString("ATTACH_EMAIL_NO_EMAIL_MODULES"), LanguageTranslator.getTranslatedString("ATTACH_EMAIL_CAPTION"));
                    return;
                }

                Selection emailItems;
                try
                {
                    // A COMException while reading the selection is reported as "no emails
                    // selected", not as an error.
                    emailItems = outlookUtils.getSelectedItems();
                }
                catch (COMException)
                {
                    Utils.showInformationDialog(LanguageTranslator.getTranslatedString("ATTACH_EMAIL_NO_EMAILS_SELECTED"), LanguageTranslator.getTranslatedString("ATTACH_EMAIL_CAPTION"));
                    return;
                }
                catch (Exception exception)
                {
                    throw exception;
                }
                if (emailItems.Count <= 0)
                {
                    Utils.showInformationDialog(LanguageTranslator.getTranslatedString("ATTACH_EMAIL_NO_EMAILS_SELECTED"), LanguageTranslator.getTranslatedString("ATTACH_EMAIL_CAPTION"));
                    return;
                }

                olEmailItems = new List<OutlookEmaiModel>();
                prgsBar = new ProgressStatus(ProgressBarStyle.Blocks, 0, emailItems.Count);
                prgsBar.Show();


                // Outlook collections are 1-based, so the index runs from 1 to Count inclusive.
                for (int index = 1; index <= emailItems.Count; index++)
                {
                    prgsBar.Message = LanguageTranslator.getTranslatedString("ATTACH_EMAIL_READ_OL_ITEM") + " " + index + "/" + emailItems.Count;
                    prgsBar.Value = index;
                    Application.DoEvents();

                    // Non-mail items such as appointments are skipped, so olEmailItems can hold
                    // fewer entries than the selection.
                    if (emailItems[index] is MailItem)
                    {
                        MailItem mailItem = (MailItem)emailItems[index];
                        olEmailItems.Add(new OutlookEmaiModel(mailItem));
                        // Cancel is checked only after a mail item is read. Returning here shows
                        // no form and attaches nothing.
                        if (prgsBar.StopSync == true)
                        {
                            prgsBar.Close();
                            return;
                        }
                    }
                }
                prgsBar.Close();


                // Dont show the dialog is all the emails selected are appointments
                if (olEmailItems.Count <= 0)
                {
                    Utils.showInformationDialog(LanguageTranslator.getTranslatedString("ATTACH_EMAIL_SEL_NON_EMAIL"), LanguageTranslator.getTranslatedString("ATTACH_EMAIL_CAPTION"));
                    return;
                }

                LogManager.writeToLog("Retrieved email records");
                AttachEmailForm attachEmailForm = new AttachEmailForm(this);
                attachEmailForm.AddvtigerCRM.Enabled = true;

                // Check whether mail has already been attached
                if (emailItems.Count > 0)
                {
                    // The cast throws for non-mail items, and the "Norvivo" property is null on
                    // mails never marked. The empty catch ignores both, so only mails marked
                    // "attached" raise the notice. That notice comes once per such mail, and the
                    // form still opens afterwards.
                    for (Int32 cntSel = 1; cntSel <= emailItems.Count; cntSel++)
                    {
                        try
                        {
                            string norvivoMark = ((MailItem)emailItems[cntSel]).UserProperties["Norvivo"].Value.ToString();
                            LogManager.writeToDebug("Checking if the record is already attached");
                            if (norvivoMark == "attached")
                            {
                                LogManager.writeToDebug("Record already attached");
                                Utils.showInformationDialog("Email you are trying to add is already attached to Norvivo", LanguageTranslator.getTranslatedString("ATTACH_EMAIL_CAPTION"));
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                attachEmailForm.ShowDialog();



                if (attachEmailForm.clickedAttachedEmailButton)
                {
                    // The form's EmailItems replace the list read above, so the form decides which
                    // emails are sent.
                    olEmailItems = attachEmailForm.EmailItems;
                    selectedId = attachEmailForm.SelectedRecordId;

                    NorvivoEmailItems = prepareVitgerEmails(olEmailItems, selectedId);
                    // A cancel while sending shows no success and marks no mail.
                    if (attachEmailTovtigerCRM(NorvivoEmailItems))
                    {
                        Utils.showSucessDialog(LanguageTranslator.getTranslatedString("ATTACH_EMAIL_SUCESSFULLY"), LanguageTranslator.getTranslatedString("SUCCESS_CAPTION"));
                        LogManager.writeToLog("Sucessfully attached the email");

                        // mark the attachSucess flag.
                        markAttached(emailItems);
                    }
                }
                // Runs whether or not the user attached, but not on the early returns or when an
                // exception is caught.
                deleteSavedAttachments();
            }
            catch (Exception E)
            {
                Utils.showErrorDialog(E.Message);
                LogManager.writeToDebug(E.Message);
                LogManager.writeToDebug(E.StackTrace);
                if (prgsBar != null)
                    prgsBar.Close();
            }
        }

        /// <summary>
        /// This method will check gives the email mapping output.
        /// </summary>
        /// <param name="outlookItems">Selected Outlook Emails</param>
        /// <param name="norvivoIds">The SelectedEntities</param>
        public List<NorvivoEmailModel> prepareVitgerEmails(List<OutlookEmaiModel> outlookItems, String norvivoIds)
        {
            // Builds one NorvivoEmailModel per Outlook item in the same order, all with the same
            // ParentId. An empty input gives an empty list.
            List<NorvivoEmailModel> norvivoItems = new List<NorvivoEmailModel>();
            for (int index = 0; index < outlookItems.Count; index++)
            {
                norvivoItems.Add(new NorvivoEmailModel(outlookItems[index]));
                // Indexing is valid because the list grows by one on each pass before this line.
                norvivoItems[index].ParentId = norvivoIds;
            }
            return norvivoItems;
        }

        /// <summary>
        /// This method will prepare and attach the outlook emails to norvivo modules.
        /// </summary>
        /// <param name="vtEmailItems">The collection of Norvivo emails to be attached</param>
        /// <returns>False when the user cancelled the sending.</returns>
        public bool attachEmailTovtigerCRM(List<NorvivoEmailModel> vtEmailItems)
        {
            return createEmails(vtEmailItems);
        }

        /// <summary>
        /// Mark the email as attached.
        /// </summary>
        /// <param name="selectedItems">The user selected Items.</param>
        public void markAttached(Selection selectedItems)
        {
            // Outlook selection is 1-based. Entries that are not MailItem are skipped.
            for (Int32 cntSel = 1; cntSel <= selectedItems.Count; cntSel++)
            {
                MailItem olMailItem = selectedItems[cntSel] as MailItem;
                if (olMailItem == null)
                    continue;
                // Passing true also adds the property to the folder's fields. Save is needed for
                // the value to persist in the store.
                olMailItem.UserProperties.Add("Norvivo", OlUserPropertyType.olText, true, Type.Missing);
                olMailItem.UserProperties["Norvivo"].Value = "attached";
                olMailItem.Save();
            }
        }

        /// <summary>
        /// Creating the list of emails to be attached
        /// </summary>
        /// <param name="vtEmailModels"></param>
        /// <returns>False when the user cancelled before every email was created.</returns>
        public bool createEmails(List<NorvivoEmailModel> vtEmailModels)
        {
            ProgressStatus prgsBar = new ProgressStatus(ProgressBarStyle.Blocks, 0, vtEmailModels.Count);
            prgsBar.Show();
            for (Int32 cntI = 0; cntI < vtEmailModels.Count; cntI++)
            {
                // Value is cntI + 1 so the bar reaches its maximum on the last item. The message
                // uses the 0-based cntI, so the first of three emails shows "0/3".
                prgsBar.Value = cntI + 1;

               prgsBar.Message =LanguageTranslator.getTranslatedString("ATTACH_EMAIL_SENDING_EMAIL")+" " + cntI + "/" + vtEmailModels.Count + LanguageTranslator.getTranslatedString("SYNC_STATUS_TO_VTIGERCRM");

                Application.DoEvents();
                // create() runs before the cancel check, so the current item is still created.
                // Records already created stay in the CRM after a cancel. A failed create closes
                // the window before the error goes on to the caller.
                try
                {
                    vtEmailModels[cntI].create();
                }
                catch (Exception)
                {
                    prgsBar.Close();
                    throw;
                }
                if (prgsBar.StopSync == true && cntI < vtEmailModels.Count - 1)
                {
                    prgsBar.Close();
                    return false;
                }
            }
            prgsBar.Close();
            return true;
        }
        /// <summary>
        /// Removes the attachments folder and everything under it. A missing folder is a no-op.
        /// </summary>
        public void deleteSavedAttachments()
        {
            String attachmentPath = outlookUtils.getEmailAttachmentsFolderPath();
            if (Directory.Exists(attachmentPath))
                Directory.Delete(attachmentPath, true);
        }

        /// <summary>
        /// Return list of outlook selected email items.
        /// </summary>
        /// <returns>List of outlook emails</returns>
        public List<OutlookEmaiModel> getSelectedEmails()
        {
            return olEmailItems;
        }
    }
}
