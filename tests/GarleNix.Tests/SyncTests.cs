/*
 * Drives the Outlook add-in end to end: each test logs an AddinSession in, starts a contacts,
 * calendar or tasks sync from a menu button or a folder context menu, answers the SyncStatus
 * window and any ConflictResolution dialog through form callbacks, and checks both sides
 * afterwards. A second web service client logs into the CRM to read, create, revise and delete
 * records between syncs. SyncStatus counts come back as one four-number string, and most tests end
 * by syncing again and expecting all zeros. Local SQLite tables for recorded deletions and user
 * preferences are read and written directly through Utils.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GarleNix.Models;
using GarleNix.VtWsClient;
using Microsoft.Office.Core;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace GarleNix.Tests
{
    /// <summary>
    /// Contacts, calendar and tasks synchronised through the norvivoCRM menu and the sync
    /// folders' context menu (SyncController → SyncModel → SyncStatus), while another CRM user
    /// changes records through the web service.
    /// </summary>
    public class SyncTests
    {
        /// <summary>
        /// Menu button name of the contacts sync, used with the string overload of sync, which
        /// clicks it through session.Click.
        /// </summary>
        private static readonly string Contacts = Config.synchronizeContactsMenuButtonName;
        /// <summary>
        /// Final message the session records when a run finishes without trouble; tests compare it
        /// with the last entry of session.Messages.
        /// </summary>
        private const string Done = "Synchronization completed successfully.";

        /// <summary>
        /// Runs a sync with the click and presses the button of SyncStatus (after choosing the
        /// radio button, if any); returns the counts SyncStatus showed: Outlook changed, deleted,
        /// CRM changed, deleted.
        /// </summary>
        private static string sync(AddinSession session, Action click, string button = "okButton", string choice = null)
        {
            // Stays null if the click never opens SyncStatus.
            string counts = null;
            // The callback is registered before the click because the click itself opens
            // SyncStatus; counts are read before the radio button or the button is touched, so
            // they are the ones shown for this run.
            session.OnForm("SyncStatus", form =>
            {
                // Find searches nested controls too, and element 0 throws if a name is missing. A
                // run that found one Outlook change and two CRM changes gives "1 0 2 0".
                counts = string.Join(" ", new[] { "olChangedCount", "olDeletedCount", "vtChangedCount", "vtDeletedCount" }.Select(n => form.Controls.Find(n, true)[0].Text));
                if (choice != null)
                    ((RadioButton)form.Controls.Find(choice, true)[0]).Checked = true;
                ((Button)form.Controls.Find(button, true)[0]).PerformClick();
            });
            // The callback runs while the click is handled, so counts is filled in by the time it
            // returns.
            click();
            return counts;
        }

        private static string sync(AddinSession session, string menuButton, string button = "okButton", string choice = null)
        {
            return sync(session, () => session.Click(menuButton), button, choice);
        }

        /// <summary>
        /// A separate client logged in as the CRM user, so changes made through it count as changes
        /// from outside the add-in's sync.
        /// </summary>
        private static WSClient crmUser(AddinSession session)
        {
            WSClient crm = new WSClient(session.Crm.Url);
            crm.DoLogin(CrmStandIn.UserName, CrmStandIn.AccessKey);
            return crm;
        }

        private static List<Hashtable> records(WSClient crm, string module)
        {
            // Every record of the module, each a Hashtable of field name to value.
            return crm.DoQuery("SELECT * From " + module + ";").Cast<Hashtable>().ToList();
        }

        private static Hashtable record(WSClient crm, string module, string field, string value)
        {
            // Null when no record has the value; SingleOrDefault throws when more than one has it,
            // so a duplicate made by the sync fails the test.
            return records(crm, module).SingleOrDefault(r => (string)r[field] == value);
        }

        /// <summary>
        /// The CRM stand-in deletes only through a sync key, so the record is deleted as another
        /// Outlook's sync deletes it.
        /// </summary>
        private static void delete(WSClient crm, Hashtable record)
        {
            // Registers a sync client to get a key, maps a client id to the record's server id
            // under that key, then puts a delete for that client id.
            string key = (string)((Hashtable)crm.DoInvoke("wsapp_register", new Dictionary<string, string> { { "type", "Outlook" } }, "POST"))["key"];
            crm.DoInvoke("wsapp_map", new Dictionary<string, string> { { "key", key }, { "element", "[{\"clientid\":\"x\",\"mode\":\"create\",\"values\":{\"serverid\":\"" + record["id"] + "\"}}]" } }, "POST");
            crm.DoInvoke("wsapp_put", new Dictionary<string, string> { { "key", key }, { "element", "[{\"id\":\"x\",\"mode\":\"delete\"}]" } }, "POST");
        }

        private static Outlook.MAPIFolder folder(AddinSession session, Outlook.OlDefaultFolders type)
        {
            return session.Outlook.GetNamespace("MAPI").GetDefaultFolder(type);
        }

        private static List<T> items<T>(Outlook.MAPIFolder folder)
        {
            return folder.Items.Cast<T>().ToList();
        }

        private static int deletedItems()
        {
            // Counts Outlook deletions the add-in has recorded and not yet sent; the tests expect
            // 1 right after an item is deleted and 0 after the next sync.
            return new Utils().executeQuery("SELECT * FROM norvivo_outlook_deleteditems").Count;
        }

        private static void prefer(AddinSession session, string preferences)
        {
            // The caller's text is the SET clause, such as "decideonconflict = 1", applied to
            // every row; the user object is then saved.
            new Utils().executeNonQuery("UPDATE norvivo_outlook_userpreferences SET " + preferences);
            session.User.save();
        }

        [Fact]
        public void ContactsCrossBothWaysAndASecondSyncMovesNothing()
        {
            using (AddinSession session = new AddinSession())
            {
                session.Login();
                WSClient crm = crmUser(session);
                Outlook.MAPIFolder contacts = folder(session, Outlook.OlDefaultFolders.olFolderContacts);
                // Made in the Inbox, outside the sync folder, so the first syncs must not see it.
                Outlook.ContactItem solo = (Outlook.ContactItem)folder(session, Outlook.OlDefaultFolders.olFolderInbox).Items.Add(Outlook.OlItemType.olContactItem);
                solo.LastName = "Solo";
                solo.Save();

                // Alice is on both sides with the same e-mail: one pair, and the CRM wins by the
                // stored preference. David goes up, Eve comes down.
                Assert.Equal("1 0 2 0", sync(session, Contacts));
                Assert.Equal(Done, session.Messages.Last());
                // Three records after the run show that the contact present on both sides stayed a
                // single record.
                Assert.Equal(3, records(crm, "Contacts").Count);
                Hashtable david = record(crm, "Contacts", "lastname", "Stone");
                Assert.Equal("1980-05-17", david["birthday"]);
                Assert.Equal("david.stone@example.net", david["email"]);
                Assert.Equal(3, contacts.Items.Count);
                Outlook.ContactItem alice = items<Outlook.ContactItem>(contacts).Single(c => c.LastName == "Miller");
                Assert.Equal("Buyer", alice.JobTitle);
                Outlook.ContactItem eve = items<Outlook.ContactItem>(contacts).Single(c => c.LastName == "O'Neil");
                Assert.Equal("eve.oneil@example.com", eve.Email1Address);
                // Nothing moves on the rerun, so the items the first run wrote are not read back
                // as new changes.
                Assert.Equal("0 0 0 0", sync(session, Contacts));

                // In Outlook: Alice, whom the sync wrote, changed; Eve deleted; the older Solo moved
                // into the sync folder.
                Thread.Sleep(1100);
                alice.JobTitle = "Owner";
                alice.Save();
                eve.Delete();
                // The deletion is recorded locally as soon as it happens, before any sync.
                Assert.Equal(1, deletedItems());
                // Moving the item into the sync folder makes it new for the next run; with the job
                // title edit that gives two Outlook changes and one Outlook deletion.
                solo.Move(contacts);
                Assert.Equal("2 1 0 0", sync(session, Contacts));
                Assert.Equal("Owner", record(crm, "Contacts", "lastname", "Miller")["title"]);
                Assert.Null(record(crm, "Contacts", "lastname", "O'Neil"));
                Assert.NotNull(record(crm, "Contacts", "lastname", "Solo"));
                // The recorded deletion is cleared once it has been sent.
                Assert.Equal(0, deletedItems());

                // In the CRM: David changed, Alice deleted; the sync's own delete is not recorded.
                crm.DoRevise(new Hashtable { { "id", david["id"] }, { "mobile", "+44 1" } });
                delete(crm, record(crm, "Contacts", "lastname", "Miller"));
                Assert.Equal("0 0 1 1", sync(session, Contacts));
                // The revised mobile number came down into Outlook.
                Assert.Equal("+44 1", items<Outlook.ContactItem>(contacts).Single(c => c.LastName == "Stone").MobileTelephoneNumber);
                Assert.DoesNotContain(items<Outlook.ContactItem>(contacts), c => c.LastName == "Miller");
                Assert.Equal(0, deletedItems());
                Assert.Equal("0 0 0 0", sync(session, Contacts));
                // No stop prompt or error message appeared anywhere in the session.
                Assert.DoesNotContain(session.Messages, m => m != Done);
            }
        }

        /// <summary>
        /// Runs in a zone away from UTC (Mono reads TZ), so the UTC conversions show.
        /// </summary>
        [Fact]
        public void CalendarSyncFromTheFolderMenuPairsEventsBySubjectAndTimes()
        {
            // The old TZ is kept for the finally block; ClearCachedData makes TimeZoneInfo drop
            // the cached local zone and read the new one.
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Kolkata");
            TimeZoneInfo.ClearCachedData();
            try
            {
                using (AddinSession session = new AddinSession())
                {
                    session.Login();
                    WSClient crm = crmUser(session);
                    Outlook.MAPIFolder calendar = folder(session, Outlook.OlDefaultFolders.olFolderCalendar);
                    // The CRM has the dentist at the same times (in UTC) and the review an hour later.
                    foreach (Outlook.AppointmentItem appointment in items<Outlook.AppointmentItem>(calendar))
                    {
                        // The appointment titled Dentist is copied at the same UTC times; every
                        // other one is shifted an hour, so it does not match its Outlook
                        // counterpart by times.
                        int shift = appointment.Subject == "Dentist" ? 0 : 1;
                        crm.DoCreate("Events", new Hashtable { { "subject", appointment.Subject }, { "location", "CRM" },
                            { "start_time", appointment.Start.AddHours(shift).ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss") },
                            { "end_time", appointment.End.AddHours(shift).ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss") } });
                    }

                    // The test raises the context menu event itself and finds the sync entry by
                    // its Tag, as the add-in set it.
                    CommandBar bar = session.Outlook.RaiseFolderContextMenuDisplay(calendar);
                    CommandBarButton button = (CommandBarButton)bar.Controls.Cast<CommandBarControl>().Single(c => c.Tag == Config.rightClickSyncMenuButtonName);
                    Assert.Equal("1 0 3 0", sync(session, () => button.Execute()));
                    Assert.Equal(Done, session.Messages.Last());
                    List<Hashtable> events = records(crm, "Events");
                    Assert.Equal(4, events.Count);
                    Hashtable review = events.Single(e => (string)e["subject"] == "Product review" && (string)e["location"] == "Room 2");
                    // Uploaded times are stored in UTC: Kolkata is UTC+5:30, so a 10:00 local
                    // start is stored as 04:30 and an 11:30 end as 06:00.
                    Assert.Equal("2026-03-06 04:30:00", review["start_time"]);
                    Assert.Equal("2026-03-06 06:00:00", review["end_time"]);
                    List<Outlook.AppointmentItem> appointments = items<Outlook.AppointmentItem>(calendar);
                    Assert.Equal(4, appointments.Count);
                    Assert.Equal("CRM", appointments.Single(a => a.Subject == "Dentist").Location);
                    Outlook.AppointmentItem quarterly = appointments.Single(a => a.Subject == "Quarterly review");
                    // Outlook times are local wall-clock values, checked with no zone conversion.
                    Assert.Equal(new DateTime(2030, 3, 4, 14, 30, 0), quarterly.Start);
                    Assert.Equal(new DateTime(2030, 3, 4, 16, 0, 0), quarterly.End);
                    Assert.Equal("Room 1", quarterly.Location);
                    // A second run from the same menu entry finds nothing new.
                    Assert.Equal("0 0 0 0", sync(session, () => button.Execute()));

                    // An event without its times stops the reading of the server's records; the
                    // server time stays, so the meeting after it comes once the times are given.
                    Thread.Sleep(1100);
                    string untimed = (string)crm.DoCreate("Events", new Hashtable { { "subject", "Untimed" }, { "date_start", "2030-05-02" }, { "due_date", "2030-05-02" }, { "start_time", "" }, { "end_time", "" } })["id"];
                    string planningId = (string)crm.DoCreate("Events", new Hashtable { { "subject", "Planning" }, { "activitytype", "Meeting" },
                        { "start_time", "2030-05-03 08:00:00" }, { "end_time", "2030-05-03 09:00:00" }, { "attendees", new ArrayList { "bob@acme.example" } } })["id"];
                    // The result is not checked: this run stops at the event without times.
                    sync(session, () => button.Execute());
                    crm.DoRevise(new Hashtable { { "id", untimed }, { "start_time", "2030-05-02 08:00:00" }, { "end_time", "2030-05-02 09:00:00" } });
                    sync(session, () => button.Execute());
                    Outlook.AppointmentItem planning = items<Outlook.AppointmentItem>(calendar).Single(a => a.Subject == "Planning");
                    // The meeting came down with one recipient for its single attendee.
                    Assert.Equal(1, planning.Recipients.Count);

                    // A change of the meeting in the CRM keeps one recipient for each attendee.
                    Thread.Sleep(1100);
                    crm.DoRevise(new Hashtable { { "id", planningId }, { "location", "Room 3" } });
                    // Only the location changed in the CRM, so one CRM change comes into Outlook.
                    Assert.Equal("0 0 1 0", sync(session, () => button.Execute()));
                    Assert.Equal("Room 3", planning.Location);
                    // Updating the meeting must not add the attendee again beside the existing
                    // recipient.
                    Assert.Equal(new[] { "bob@acme.example" }, planning.Recipients.Cast<Outlook.Recipient>().Select(r => r.Address));
                }
            }
            finally
            {
                // Restored even when an assertion fails, so later tests in this process run in the
                // original zone.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void TasksCrossWithTheirDaysStatusAndPriority()
        {
            using (AddinSession session = new AddinSession())
            {
                session.Login();
                WSClient crm = crmUser(session);
                // Two tasks are found in Outlook and one in the CRM; the three then all exist in
                // the CRM.
                Assert.Equal("2 0 1 0", sync(session, Config.synchronizeTasksMenuButtonName));
                Assert.Equal(3, records(crm, "Calendar").Count);
                Hashtable quote = record(crm, "Calendar", "subject", "Send quote to Bob");
                // Task days are stored as dates with no time, and Outlook's status and importance
                // are turned into the CRM's status and priority names.
                Assert.Equal("2026-03-03", quote["date_start"]);
                Assert.Equal("2026-03-05", quote["due_date"]);
                Assert.Equal("In Progress", quote["taskstatus"]);
                Assert.Equal("High", quote["taskpriority"]);
                Assert.Equal("2026-04-01", record(crm, "Calendar", "subject", "Renew domain")["due_date"]);
                Outlook.TaskItem proposal = items<Outlook.TaskItem>(folder(session, Outlook.OlDefaultFolders.olFolderTasks)).Single(t => t.Subject == "Send proposal");
                // The CRM task arrives with its days at midnight and its status and priority
                // turned into Outlook's enums.
                Assert.Equal(new DateTime(2030, 3, 5), proposal.StartDate);
                Assert.Equal(new DateTime(2030, 3, 8), proposal.DueDate);
                Assert.Equal(Outlook.OlTaskStatus.olTaskInProgress, proposal.Status);
                Assert.Equal(Outlook.OlImportance.olImportanceHigh, proposal.Importance);
                Assert.Equal("0 0 0 0", sync(session, Config.synchronizeTasksMenuButtonName));
            }
        }

        [Fact]
        public void ConflictsAreDecidedInTheDialogOrByTheStoredPreference()
        {
            using (AddinSession session = new AddinSession())
            {
                session.Login();
                WSClient crm = crmUser(session);
                // The same task, by subject and days, made on both sides before the first sync.
                crm.DoCreate("Calendar", new Hashtable { { "subject", "Send quote to Bob" }, { "date_start", "2026-03-03" }, { "due_date", "2026-03-05" }, { "taskstatus", "Completed" } });
                // With this flag the sync asks through the ConflictResolution dialog instead of
                // applying a stored winner.
                prefer(session, "decideonconflict = 1");
                string[] status = null;
                session.OnForm("ConflictResolution", form =>
                {
                    DataGridView table = (DataGridView)form.Controls.Find("conflictTable", true)[0];
                    // Takes the row whose first cell is Status; Single throws unless exactly one
                    // such row exists, and Convert.ToString turns a null cell into an empty
                    // string.
                    status = table.Rows.Cast<DataGridViewRow>().Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)).ToArray()).Single(r => r[0] == "Status");
                    ((RadioButton)form.Controls.Find("vtWin", true)[0]).Checked = true;
                    ((Button)form.Controls.Find("acceptButton", true)[0]).PerformClick();
                });
                Assert.Equal("1 0 2 0", sync(session, Config.synchronizeTasksMenuButtonName));
                // The row lists the field name, then the Outlook value, then the CRM value.
                Assert.Equal(new[] { "Status", "In Progress", "Completed" }, status);
                Outlook.MAPIFolder tasks = folder(session, Outlook.OlDefaultFolders.olFolderTasks);
                // Choosing vtWin wrote the CRM's Completed into the Outlook task.
                Assert.Equal(Outlook.OlTaskStatus.olTaskComplete, items<Outlook.TaskItem>(tasks).Single(t => t.Subject == "Send quote to Bob").Status);
                // The task made on both sides stayed a single CRM record.
                Assert.Equal(3, records(crm, "Calendar").Count);

                // Changed on both sides after that: Outlook wins by the stored preference, unasked.
                prefer(session, "decideonconflict = 0, outlookwinconflict = 1, norvivowinconflict = 0");
                Thread.Sleep(1100);
                Outlook.TaskItem renew = items<Outlook.TaskItem>(tasks).Single(t => t.Subject == "Renew domain");
                renew.Importance = Outlook.OlImportance.olImportanceHigh;
                renew.Save();
                // The CRM changes a different field from the one changed in Outlook, yet the two
                // edits still count as a conflict.
                crm.DoRevise(new Hashtable { { "id", record(crm, "Calendar", "subject", "Renew domain")["id"] }, { "taskstatus", "Deferred" } });
                bool asked = false;
                // If the dialog opens anyway, asked records it and closing the form lets the run
                // go on.
                session.OnForm("ConflictResolution", form => { asked = true; form.Close(); });
                Assert.Equal("1 0 0 0", sync(session, Config.synchronizeTasksMenuButtonName));
                Assert.False(asked);
                Hashtable renewed = record(crm, "Calendar", "subject", "Renew domain");
                Assert.Equal("High", renewed["taskpriority"]);
                // Outlook's task replaced the CRM record whole, so the CRM's Deferred status was
                // overwritten by Outlook's status.
                Assert.Equal("Not Started", renewed["taskstatus"]);
                // The Outlook task did not take the CRM's status.
                Assert.Equal(Outlook.OlTaskStatus.olTaskNotStarted, renew.Status);
            }
        }

        [Fact]
        public void StopInTheProgressWindowEndsTheRunAndTheNextRunMovesTheRest()
        {
            using (AddinSession session = new AddinSession())
            {
                session.Login();
                WSClient crm = crmUser(session);
                crm.DoCreate("Contacts", new Hashtable { { "firstname", "Frank" }, { "lastname", "Hill" } });
                // Stop is pressed (and confirmed) once the first new contact is written into Outlook.
                Outlook.MAPIFolder contacts = folder(session, Outlook.OlDefaultFolders.olFolderContacts);
                // Item additions in the contacts folder fire while the sync writes contacts into
                // Outlook.
                Outlook.ItemsEvents_Event watched = (Outlook.ItemsEvents_Event)contacts.Items;
                // Presses Stop in the static progress window; its confirmation prompt ends up in
                // session.Messages, checked below.
                Outlook.ItemsEvents_ItemAddEventHandler stop = item => ((Button)SyncModel.progressViewer.Controls.Find("stopSyncButton", true)[0]).PerformClick();
                watched.ItemAdd += stop;
                Assert.Equal("1 0 3 0", sync(session, Contacts));
                // Unhooked so the next run writes the remaining contacts without stopping.
                watched.ItemAdd -= stop;
                Assert.Equal("Do you want to stop?", session.Messages.Single());
                // The run ended after the first contact it wrote into Outlook.
                Assert.Equal(3, contacts.Items.Count);

                // The same three CRM changes are read again, so the stopped run did not advance
                // the CRM sync time past them.
                Assert.Equal("0 0 3 0", sync(session, Contacts));
                Assert.Equal(new[] { "Hill", "Miller", "O'Neil", "Stone" }, items<Outlook.ContactItem>(contacts).Select(c => c.LastName).OrderBy(n => n));
                Assert.Equal(4, records(crm, "Contacts").Count);
                Assert.Equal("0 0 0 0", sync(session, Contacts));
            }
        }

        [Fact]
        public void AChangeMeetingADeleteOnTheOtherSideGivesWayToTheDelete()
        {
            using (AddinSession session = new AddinSession())
            {
                session.Login();
                WSClient crm = crmUser(session);
                Outlook.MAPIFolder contacts = folder(session, Outlook.OlDefaultFolders.olFolderContacts);
                // A first sync pairs the contacts on both sides, so the later changes and
                // deletions concern known pairs.
                sync(session, Contacts);
                Thread.Sleep(1100);
                // David changed in Outlook, deleted in the CRM; Eve the other way round; Alice
                // deleted on both sides.
                List<Outlook.ContactItem> before = items<Outlook.ContactItem>(contacts);
                Outlook.ContactItem david = before.Single(c => c.LastName == "Stone");
                david.JobTitle = "Owner";
                david.Save();
                before.Single(c => c.LastName == "O'Neil").Delete();
                before.Single(c => c.LastName == "Miller").Delete();
                delete(crm, record(crm, "Contacts", "lastname", "Stone"));
                crm.DoRevise(new Hashtable { { "id", record(crm, "Contacts", "lastname", "O'Neil")["id"] }, { "title", "CEO" } });
                delete(crm, record(crm, "Contacts", "lastname", "Miller"));
                // Each contact changed on one side and deleted on the other ends deleted on both
                // sides: one Outlook change, two Outlook deletions, one CRM change and two CRM
                // deletions.
                Assert.Equal("1 2 1 2", sync(session, Contacts));
                Assert.Equal(0, contacts.Items.Count);
                // The CRM's change of Eve and its delete of Alice leave Deleted Items alone.
                List<Outlook.ContactItem> deleted = items<Outlook.ContactItem>(folder(session, Outlook.OlDefaultFolders.olFolderDeletedItems));
                Assert.Equal(new[] { "Miller", "O'Neil", "Stone" }, deleted.Select(c => c.LastName).OrderBy(n => n));
                Assert.Equal("", deleted.Single(c => c.LastName == "O'Neil").JobTitle);
                // The change made in Outlook did not bring back the contact the CRM deleted.
                Assert.Empty(records(crm, "Contacts"));
                // Deletions that came from the CRM leave no recorded Outlook deletion behind.
                Assert.Equal(0, deletedItems());
                // A further run finds nothing left to move.
                Assert.Equal("0 0 0 0", sync(session, Contacts));
            }
        }

        [Fact]
        public void SyncTimesMoveOnlyForTheSideTheUserAccepts()
        {
            using (AddinSession session = new AddinSession())
            {
                session.Login();
                WSClient crm = crmUser(session);
                // Only the CRM's changes are taken: David stays behind, the CRM's time moves on.
                Assert.Equal("1 0 2 0", sync(session, Contacts, choice: "acceptNorvivo"));
                Assert.Equal(2, records(crm, "Contacts").Count);
                Assert.Equal(3, folder(session, Outlook.OlDefaultFolders.olFolderContacts).Items.Count);
                // With no Outlook time stored all items are read again; those the sync wrote
                // itself are left out by their mapping rows. Cancel stores nothing.
                Assert.Equal("1 0 0 0", sync(session, Contacts, "cancelButton"));
                // The Outlook change is still pending after the cancel, so the same counts show
                // and pressing OK this time sends it up.
                Assert.Equal("1 0 0 0", sync(session, Contacts));
                Assert.NotNull(record(crm, "Contacts", "lastname", "Stone"));
                // After the upload both sides agree, so nothing moves.
                Assert.Equal("0 0 0 0", sync(session, Contacts));
            }
        }
    }
}
