/*
 * Drives the add-in's attach-mail flow end to end in an Outlook session. Each test logs in and
 * selects items in a default folder with select, then opens the attach form with attach. attach
 * registers a handler for the form, starts the flow from the menu button or another action, and
 * rethrows any failure caught inside the handler once that action returns. Inside the handler the
 * form's controls are looked up by name and clicked as a user would. Afterwards the CRM is read
 * back with crmRecords and the Outlook items are checked for the mark left on them. Dialog texts
 * are read from session.Messages, so checks on Last depend on the order in which they appear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Windows.Forms;
using GarleNix.Connectors;
using GarleNix.Models;
using Microsoft.Office.Core;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace GarleNix.Tests
{
    /// <summary>
    /// Attaching Outlook mails to CRM records: mails selected in the explorer, the menu or the
    /// mail context menu, AttachEmailForm driven as a user drives it, the CRM read back through
    /// NorvivoCrmConnector.
    /// </summary>
    public class AttachEmailTests
    {
        private static Outlook.MAPIFolder folder(AddinSession session, Outlook.OlDefaultFolders which)
        {
            return session.Outlook.GetNamespace("MAPI").GetDefaultFolder(which);
        }

        /// <summary>
        /// Shows the folder and selects its items at these 1-based positions.
        /// </summary>
        private static Outlook.MAPIFolder select(AddinSession session, Outlook.OlDefaultFolders which, params int[] positions)
        {
            Outlook.MAPIFolder shown = folder(session, which);
            // The folder is shown before selecting because the selected items are taken from this
            // same folder; with no positions the selection is empty, which the no-selection test
            // relies on.
            session.Outlook.ActiveExplorer().CurrentFolder = shown;
            // Positions are 1-based because Outlook Items collections index from 1, so 1 and 2 are
            // the first two items.
            session.Outlook.ActiveExplorer().SetSelection(positions.Select(p => shown.Items[p]));
            return shown;
        }

        /// <summary>
        /// Starts the attach with the button and drives the form with the handler; the form is
        /// closed if the handler leaves it open, and what failed inside the handler fails the test.
        /// </summary>
        private static void attach(AddinSession session, Action<Form> handler, Action clickButton = null)
        {
            // A failure inside the handler is held here and rethrown after the starting action
            // returns, so the form is closed first and ExceptionDispatchInfo keeps the original
            // stack trace.
            ExceptionDispatchInfo failure = null;
            // Tells a form that never opened apart from a handler that passed; without it a
            // missing form would let the test pass silently.
            bool shown = false;
            session.OnForm("AttachEmailForm", form =>
            {
                try
                {
                    shown = true;
                    handler(form);
                }
                catch (Exception e)
                {
                    failure = ExceptionDispatchInfo.Capture(e);
                }
                finally
                {
                    // The form is closed even when the handler failed, unless the handler already
                    // closed it, so a later attach in the same test starts from a new form.
                    if (form.Visible)
                        form.Close();
                }
            });
            (clickButton ?? (() => session.Click(Config.attachEmaiMenuButtonName)))();
            // On failure the message lists what was shown instead, such as a no-selection notice.
            Assert.True(shown, "AttachEmailForm did not open: " + string.Join(" | ", session.Messages));
            if (failure != null)
                failure.Throw();
        }

        private static T find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too; [0] throws when no control has the name, so a renamed
            // control fails the test at the lookup.
            return (T)form.Controls.Find(name, true)[0];
        }

        private static void click(Form form, string buttonName)
        {
            find<Button>(form, buttonName).PerformClick();
        }

        /// <summary>
        /// Searches with the text in the search box and picks the first record found.
        /// </summary>
        private static void searchAndPick(Form form)
        {
            click(form, "SerachButton");
            DataGridView grid = find<DataGridView>(form, "GridView");
            // Making a cell of the first row current picks that record; Rows[0] throws if the
            // search found nothing.
            grid.CurrentCell = grid.Rows[0].Cells[0];
        }

        private static List<Hashtable> crmRecords(string module, string fieldName, string value)
        {
            // The filter searches only the named field, so a field detail holding just its name is
            // enough.
            List<NorvivoFieldDetails> fields = new List<NorvivoFieldDetails> { new NorvivoFieldDetails(new Hashtable { { "name", fieldName } }) };
            // Each record comes back as a Hashtable of field name to value.
            return new NorvivoCrmConnector().getFilteredRecords(module, fields, value).Cast<Hashtable>().ToList();
        }

        [Fact]
        public void SelectedMailsAreAttachedToTheFoundRecordAndMarked()
        {
            using (AddinSession session = new AddinSession())
            {
                session.Login();
                Outlook.MAPIFolder inbox = select(session, Outlook.OlDefaultFolders.olFolderInbox, 1, 2);
                Outlook.MailItem review = (Outlook.MailItem)inbox.Items[1];
                attach(session, form =>
                {
                    // Labels are shown rather than module names; the Organizations entry is the
                    // Accounts module, as the connector tests show.
                    Assert.Equal(new[] { "Contacts", "Leads", "Opportunities", "Organizations", "Tickets", "Vendors" },
                        find<ComboBox>(form, "moduleList").Items.Cast<NorvivoModuleDescription>().Select(m => m.ModuleLabel));
                    // The search box is filled with the sender address before the user types
                    // anything.
                    Assert.Equal("alice.miller@example.com", find<TextBox>(form, "SearchPattern").Text);
                    // Each selected mail has its own body box named after its EntryID; the edited
                    // text replaces the body stored in the CRM, as checked below.
                    find<TextBox>(form, review.EntryID + "_bodytextbox").Text = "Edited: the notes are attached.";
                    searchAndPick(form);
                    click(form, "AddvtigerCRM");
                });
                Assert.Equal("The emails were attached to norvivoCRM.", session.Messages.Last());
                List<Hashtable> emails = crmRecords("Emails", "parent_id", "12x1");
                // The stored emails come back in the order the mails were attached.
                Assert.Equal(new[] { "Product review on Friday", "Quote for 40 licences" }, emails.Select(e => (string)e["subject"]));
                Assert.Equal("Edited: the notes are attached.", emails[0]["description"]);
                // Attachments come back as a list of Hashtables, with the file bytes
                // base64-encoded in "content".
                Hashtable notes = (Hashtable)((ArrayList)emails[0]["attachments"]).Cast<Hashtable>().Single();
                Assert.Equal("notes.txt", notes["filename"]);
                Assert.StartsWith("Meeting notes", Encoding.UTF8.GetString(Convert.FromBase64String((string)notes["content"])));
                Assert.Equal("Hello, our quote: 40 licences at 25.00 each. Bob", emails[1]["description"]);
                // Each attached mail is marked with the user property "Norvivo" set to "attached".
                Assert.All(new[] { 1, 2 }, p => Assert.Equal("attached", ((Outlook.MailItem)inbox.Items[p]).UserProperties["Norvivo"].Value));

                // Again from the mail's context menu, without its attachment this time.
                session.Outlook.ActiveExplorer().SetSelection(new object[] { review });
                attach(session, form =>
                {
                    find<CheckBox>(form, "sendAttachments").Checked = false;
                    searchAndPick(form);
                    click(form, "AddvtigerCRM");
                }, () => ((CommandBarButton)session.Outlook.RaiseItemContextMenuDisplay().Controls.Cast<CommandBarControl>().Single()).Execute());
                // The duplicate warning is shown exactly once, yet the mail is still stored: the
                // count below goes from 2 to 3.
                Assert.Single(session.Messages, "Email you are trying to add is already attached to Norvivo");
                emails = crmRecords("Emails", "parent_id", "12x1");
                Assert.Equal(3, emails.Count);
                // The third email has no attachments at all, not an empty list.
                Assert.Null(emails[2]["attachments"]);
            }
        }

        /// <summary>
        /// Presses Stop (confirmed) in the sending window as soon as it shows, before its first
        /// mail is sent: the filter sees the messages that window's first DoEvents handles.
        /// </summary>
        private class StopWhenSending : IMessageFilter
        {
            /// <summary>
            /// Makes sure Stop is pressed only once, since the filter keeps seeing messages after
            /// the window appears.
            /// </summary>
            private bool pressed;

            public bool PreFilterMessage(ref Message message)
            {
                // Finds the sending window by type name; only a visible one counts, so the filter
                // waits until it shows.
                Form sending = Application.OpenForms.Cast().FirstOrDefault(f => f.GetType().Name == "ProgressStatus" && f.Visible);
                if (!pressed && sending != null)
                {
                    pressed = true;
                    // The click is queued with BeginInvoke rather than done inside the filter, so
                    // it runs on the form's thread after the current message is handled.
                    sending.BeginInvoke((Action)(() => find<Button>(sending, "stopSyncButton").PerformClick()));
                }
                // Returning false lets every message go on to its normal handling.
                return false;
            }
        }

        [Fact]
        public void StopWhileSendingShowsNoSuccessAndMarksNoMail()
        {
            using (AddinSession session = new AddinSession())
            {
                session.Login();
                Outlook.MAPIFolder inbox = select(session, Outlook.OlDefaultFolders.olFolderInbox, 1, 2);
                StopWhenSending stopper = new StopWhenSending();
                attach(session, form =>
                {
                    searchAndPick(form);
                    // The filter is added only just before the attach click, so it cannot react to
                    // any earlier window.
                    Application.AddMessageFilter(stopper);
                    click(form, "AddvtigerCRM");
                });
                // Message filters apply to the whole application, so the filter is removed before
                // the checks and later tests.
                Application.RemoveMessageFilter(stopper);
                // The stop confirmation is the last message: no success message follows it.
                Assert.Equal("Do you want to stop?", session.Messages.Last());
                // Exactly one email is left under the record, and neither selected mail is marked.
                Assert.Single(crmRecords("Emails", "parent_id", "12x1"));
                Assert.All(new[] { 1, 2 }, p => Assert.Null(((Outlook.MailItem)inbox.Items[p]).UserProperties["Norvivo"]));
            }
        }

        [Fact]
        public void NoSelectionNonMailsAndNoTickedFieldGiveTheirMessages()
        {
            using (AddinSession session = new AddinSession())
            {
                session.Login();
                select(session, Outlook.OlDefaultFolders.olFolderInbox);
                session.Click(Config.attachEmaiMenuButtonName);
                Assert.Equal("Please select the emails to attach.", session.Messages.Last());

                select(session, Outlook.OlDefaultFolders.olFolderContacts, 1);
                // A selected contact gets no context-menu command, and the menu button reports
                // that the selection holds no mails.
                Assert.Empty(session.Outlook.RaiseItemContextMenuDisplay().Controls.Cast<CommandBarControl>());
                session.Click(Config.attachEmaiMenuButtonName);
                Assert.Equal("The selected items are not emails.", session.Messages.Last());

                select(session, Outlook.OlDefaultFolders.olFolderInbox, 1);
                attach(session, form =>
                {
                    // Attaching before any record is picked is refused with a message, and the
                    // form stays open.
                    click(form, "AddvtigerCRM");
                    Assert.Equal("Please select a record.", session.Messages.Last());
                    // Reference, owner and autogenerated fields are not offered; email and naming
                    // fields are ticked.
                    List<CheckBox> fields = find<Panel>(form, "FieldsSelectionPanel").Controls[0].Controls.Cast<CheckBox>().ToList();
                    Assert.DoesNotContain(fields, f => new[] { "account_id", "assigned_user_id", "contact_no" }.Contains(f.Name));
                    // Sorted so the check does not depend on the order of the check boxes in the
                    // panel.
                    Assert.Equal(new[] { "email", "lastname", "secondaryemail" }, fields.Where(f => f.Checked).Select(f => f.Name).OrderBy(n => n));
                    fields.ForEach(f => f.Checked = false);
                    click(form, "SerachButton");
                    Assert.Equal("Please select at least one field to search in.", session.Messages.Last());
                    // Only the ticked fields are searched: the address is in no last name.
                    fields.Single(f => f.Name == "lastname").Checked = true;
                    click(form, "SerachButton");
                    Assert.Equal("No records found.", session.Messages.Last());
                });
            }
        }

        [Fact]
        public void CreateMakesARecordFromTheAddressWhenTheSearchFindsNone()
        {
            using (AddinSession session = new AddinSession())
            {
                session.Login();
                select(session, Outlook.OlDefaultFolders.olFolderInbox, 3);
                attach(session, form =>
                {
                    // SelectedValue takes the module name; the list itself shows labels.
                    find<ComboBox>(form, "moduleList").SelectedValue = "Potentials";
                    click(form, "SerachButton");
                    Assert.Equal("No records found.", session.Messages.Last());
                    // Attach stays disabled until a record exists to attach to.
                    Assert.False(find<Button>(form, "AddvtigerCRM").Enabled);
                    click(form, "Create");
                    Assert.Equal("Successfully Created", session.Messages.Last());
                    Assert.True(find<Button>(form, "AddvtigerCRM").Enabled);
                });
                Hashtable deal = crmRecords("Potentials", "email", "carol.new@example.org").Single();
                // The new record's name is the part of the sender address before the @.
                Assert.Equal("carol.new", deal["potentialname"]);
                // Mandatory fields the address does not give are filled: a date, the default.
                Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), deal["closingdate"]);
                Assert.Equal("Prospecting", deal["sales_stage"]);
            }
        }

        [Fact]
        public void ARecordWithoutEmailGetsTheChosenAddressThenTheMail()
        {
            using (AddinSession session = new AddinSession())
            {
                session.Login();
                // A contact is stored without any email field, so picking it prompts for an
                // address.
                new NorvivoCrmConnector().saveRecord("Contacts", new Hashtable { { "firstname", "Bob" }, { "lastname", "Carter" } });
                string carterId = (string)crmRecords("Contacts", "lastname", "Carter").Single()["id"];
                select(session, Outlook.OlDefaultFolders.olFolderInbox, 2);
                attach(session, form =>
                {
                    find<TextBox>(form, "SearchPattern").Text = "Carter";
                    searchAndPick(form);
                    click(form, "AddvtigerCRM");
                    Assert.Equal("The selected record has no email address. Do you want to add one?", session.Messages.Last());
                    Assert.True(find<Panel>(form, "emailUpdatePanel").Visible);
                    find<ComboBox>(form, "listOfEmailFields").SelectedValue = "secondaryemail";
                    // The address is offered from the mail's addresses; only the chosen field is
                    // written, so other fields are kept, as the first name check shows.
                    find<ComboBox>(form, "listOfEmailAddress").SelectedItem = "bob@acme.example";
                    click(form, "acceptUpdateEmailButton");
                });
                Hashtable carter = crmRecords("Contacts", "lastname", "Carter").Single();
                Assert.Equal("bob@acme.example", carter["secondaryemail"]);
                Assert.Equal("Bob", carter["firstname"]);
                // The mail is attached only after the address update, under the contact's own id.
                Assert.Equal("Quote for 40 licences", crmRecords("Emails", "parent_id", carterId).Single()["subject"]);
            }
        }

        [Fact]
        public void InSentItemsTheSearchHoldsTheFirstRecipient()
        {
            using (AddinSession session = new AddinSession())
            {
                session.Login();
                select(session, Outlook.OlDefaultFolders.olFolderSentMail, 1);
                string searched = null;
                // In Sent Items the search box is filled from a recipient instead of the sender.
                attach(session, form => searched = find<TextBox>(form, "SearchPattern").Text);
                Assert.Equal("alice.miller@example.com", searched);
            }
        }

        [Fact]
        public void MandatoryFieldsLeftEmptyGetTheUserOrAPlainValueAndGivenOnesStay()
        {
            using (AddinSession session = new AddinSession())
            {
                session.Login();
                session.User.VtUserId = "19x5";
                // fillMandatoryFieldValues fills only the missing mandatory fields of the HelpDesk
                // module and returns the table.
                Hashtable ticket = new Utils().fillMandatoryFieldValues(new Hashtable { { "ticketstatus", "Closed" }, { "email", "" } }, "HelpDesk");
                Assert.Equal("Closed", ticket["ticketstatus"]);
                // A missing mandatory text field gets "-", and the owner field gets the session
                // user's VtUserId set above.
                Assert.Equal("-", ticket["ticket_title"]);
                Assert.Equal("19x5", ticket["assigned_user_id"]);
                Assert.Equal("", ticket["email"]);
                // The two given entries plus the two filled ones: nothing else is added, and the
                // empty non-mandatory email stays empty.
                Assert.Equal(4, ticket.Count);
            }
        }
    }
}
