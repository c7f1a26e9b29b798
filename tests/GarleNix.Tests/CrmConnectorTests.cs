/*
 * Checks the CRM connector with credentials stored in the session's UserModel, the way the add-in
 * keeps them, rather than passed to each call. The tests cover login and session reuse, module
 * descriptions, searching, creating and updating records, and the sync-key exchange. In that
 * exchange a key is registered, and records are fetched from a modified-time token. Rows from the
 * Outlook side are put and mapped to CRM ids, deletions are relayed, and finally the key is
 * deregistered. The helpers build the Hashtable rows that the sync calls take and read lists out
 * of their results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarleNix.Connectors;
using GarleNix.Models;
using GarleNix.VtWsClient;
using Xunit;

namespace GarleNix.Tests
{
    /// <summary>
    /// NorvivoCrmConnector against the CRM stand-in, with the credentials in UserModel as the
    /// add-in keeps them.
    /// </summary>
    public class CrmConnectorTests
    {
        private static NorvivoCrmConnector loggedIn(AddinSession session)
        {
            // login() takes no arguments, so the credentials must be stored in the user model
            // before the call.
            session.User.setCredentials(CrmStandIn.UserName, CrmStandIn.AccessKey, session.Crm.Url);
            NorvivoCrmConnector connector = new NorvivoCrmConnector();
            Assert.True(connector.login());
            return connector;
        }

        private static List<NorvivoFieldDetails> fields(NorvivoCrmConnector connector, string module, params string[] names)
        {
            // Keeps the module description's field order, not the order of the names given.
            return ((ArrayList)connector.getModuleDescription(module)["fields"]).Cast<Hashtable>()
                .Where(f => names.Contains((string)f["name"])).Select(f => new NorvivoFieldDetails(f)).ToList();
        }

        private static Hashtable contactRow(string outlookId, string mode, string lastName = null)
        {
            // Values are added only for create and update rows; delete rows carry just the Outlook
            // id, module and mode.
            Hashtable row = new Hashtable { { "id", outlookId }, { "module", "Contacts" }, { "mode", mode } };
            if (lastName != null)
                row["values"] = new Hashtable { { "lastname", lastName } };
            return row;
        }

        private static Hashtable mapRow(string outlookId, object crmId)
        {
            // A mapping row links an Outlook id (clientid) to a CRM id (serverid) and is always
            // sent in create mode.
            return new Hashtable { { "clientid", outlookId }, { "mode", "create" }, { "values", new Hashtable { { "serverid", crmId } } } };
        }

        private static ArrayList list(Hashtable syncResult, string name)
        {
            return (ArrayList)syncResult[name];
        }

        [Fact]
        public void LoginFailsWithTheServersCodeAndIsRepeatedOnlyWhenStaleOrForced()
        {
            using (AddinSession session = new AddinSession())
            {
                UserModel user = session.User;
                user.setCredentials(CrmStandIn.UserName, "wrong-key", session.Crm.Url);
                NorvivoCrmConnector connector = new NorvivoCrmConnector();
                // The exception message is the server's error code.
                Assert.Equal("INVALID_USER_CREDENTIALS", Assert.Throws<Exception>(() => connector.login()).Message);

                connector = loggedIn(session);
                // A successful login stores the CRM user id in the user model.
                Assert.Equal("19x1", user.VtUserId);
                // The argument is a time measured from the last server operation: at 24.9 minutes
                // the session is still fresh, and from 25 minutes a new login is needed.
                Assert.False(connector.isLoginNeeded(user.ServerLastOperatedTime.AddMinutes(24.9)));
                Assert.True(connector.isLoginNeeded(user.ServerLastOperatedTime.AddMinutes(25)));

                // A fresh session is not asked again, so a wrong key goes unnoticed until a login
                // is forced or the session is 25 minutes old.
                user.setCredentials(CrmStandIn.UserName, "wrong-key", session.Crm.Url);
                // While the session is fresh, login returns true without checking the new key.
                Assert.True(connector.login());
                user.ForceLogin = true;
                Assert.Throws<Exception>(() => connector.login());
                user.ForceLogin = false;
                // Moving the last operation 25 minutes back makes the session stale, so the wrong
                // key is now rejected.
                user.ServerLastOperatedTime = DateTime.UtcNow.AddMinutes(-25);
                Assert.Throws<Exception>(() => connector.login());

                // A failed login leaves no fresh session behind: with the key put right the next
                // call logs in again instead of using the client that never got a session.
                loggedIn(session);
                user.ForceLogin = true;
                // The overload with explicit credentials is used while a login is forced.
                Assert.Throws<Exception>(() => connector.login(CrmStandIn.UserName, "wrong-key", session.Crm.Url));
                user.ForceLogin = false;
                Assert.Equal("Contacts", connector.getModuleDescription("Contacts")["name"]);

                // Other credentials than the stored user's are checked even while that user's
                // session is fresh.
                Assert.Equal("INVALID_USER_CREDENTIALS", Assert.Throws<Exception>(() => connector.login(CrmStandIn.UserName, "wrong-key", session.Crm.Url)).Message);
            }
        }

        [Fact]
        public void DescribeListSearchCreateAndReviseGiveWhatTheAddinReads()
        {
            using (AddinSession session = new AddinSession())
            {
                NorvivoCrmConnector connector = loggedIn(session);
                // The description's name can differ from the requested module: Tasks is described
                // as Calendar, and Calendar as Events.
                Assert.Equal("Calendar", connector.getModuleDescription("Tasks")["name"]);
                Assert.Equal("Events", connector.getModuleDescription("Calendar")["name"]);
                Assert.True(fields(connector, "Contacts", "lastname")[0].Mandatory);

                // Returns only modules that have one of the listed fields, keyed by module name,
                // with both name and label.
                Hashtable emailModules = connector.getModuleListInformation(new ArrayList { "email" });
                Assert.Equal(new[] { "Accounts", "Contacts", "HelpDesk", "Leads", "Potentials", "Vendors" }, emailModules.Keys.Cast<string>().OrderBy(k => k));
                Assert.Equal("Accounts", ((Hashtable)emailModules["Accounts"])["name"]);
                Assert.Equal("Organizations", ((Hashtable)emailModules["Accounts"])["label"]);

                List<NorvivoFieldDetails> contactFields = fields(connector, "Contacts", "lastname", "email");
                // The search matches part of a value and ignores case, so "MILL" finds one
                // contact; an apostrophe in the pattern also works.
                Assert.Equal("Alice", ((Hashtable)connector.getFilteredRecords("Contacts", contactFields, "MILL").Cast<Hashtable>().Single())["firstname"]);
                Assert.Equal("Eve", ((Hashtable)connector.getFilteredRecords("Contacts", contactFields, "O'Neil").Cast<Hashtable>().Single())["firstname"]);
                Assert.Empty(connector.getFilteredRecords("Contacts", contactFields, "nobody"));

                connector.createElement("Accounts", new Hashtable { { "accountname", "Globex" }, { "email1", "sales@globex.example" } });
                List<NorvivoFieldDetails> accountName = fields(connector, "Accounts", "accountname");
                // "lob" matches inside the account name.
                Hashtable globex = (Hashtable)connector.getFilteredRecords("Accounts", accountName, "lob").Cast<Hashtable>().Single();
                // Only the given field is sent, so email1 keeps its value, as checked below.
                connector.updateFields(new Hashtable { { "id", globex["id"] }, { "email2", "info@globex.example" } });
                globex = (Hashtable)connector.getFilteredRecords("Accounts", accountName, "Globex")[0];
                Assert.Equal("info@globex.example", globex["email2"]);
                Assert.Equal("sales@globex.example", globex["email1"]);
            }
        }

        [Fact]
        public void SyncKeyExchangesCreatedUpdatedAndDeletedRecordsUntilDeregistered()
        {
            using (AddinSession session = new AddinSession())
            {
                NorvivoCrmConnector connector = loggedIn(session);
                string key = connector.registerApplicationForSync();
                // Token "0" fetches from the start; true keeps paging until "more" is false.
                Hashtable first = connector.getSyncRecords("Contacts", "0", key, true);
                Assert.Equal(new[] { "Miller", "O'Neil" }, list(first, "created").Cast<Hashtable>().Select(r => (string)r["lastname"]));
                Assert.Equal("12x1", ((Hashtable)list(first, "created")[0])["_id"]);
                Assert.False((bool)first["more"]);
                // The lastModifiedTime of a result is the token for the next fetch.
                string token = Convert.ToString(first["lastModifiedTime"]);
                Assert.Equal("Send proposal", ((Hashtable)list(connector.getSyncRecords("Tasks", "0", key, true), "created")[0])["subject"]);
                Assert.Equal("Quarterly review", ((Hashtable)list(connector.getSyncRecords("Calendar", "0", key, true), "created")[0])["subject"]);

                // The key's own changes are not handed back; an empty answer ends the paging.
                connector.putSyncRecordsInBatch(new ArrayList { contactRow("ol-new", "create", "Newman") }, key, Config.numOfRecordsFromOltoVt);
                connector.mapSyncRecordsInBatch(new ArrayList { mapRow("ol-alice", "12x1") }, key, 20);
                Hashtable nothing = connector.getSyncRecords("Contacts", token, key, true);
                // Neither the key's own create nor its mapping is handed back to it.
                Assert.Equal(0, list(nothing, "created").Count + list(nothing, "updated").Count + list(nothing, "deleted").Count);

                connector.updateFields(new Hashtable { { "id", "12x1" }, { "title", "Head buyer" } });
                Hashtable changed = connector.getSyncRecords("Contacts", token, key, true);
                Hashtable alice = (Hashtable)list(changed, "updated").Cast<Hashtable>().Single();
                // The update is reported under the mapped Outlook id, not the CRM id.
                Assert.Equal("ol-alice", alice["id"]);
                Assert.Equal("Head buyer", alice["title"]);

                // Another client deletes Alice in the CRM: this key gets her Outlook id.
                string otherKey = connector.registerApplicationForSync();
                connector.mapSyncRecordsInBatch(new ArrayList { mapRow("other-alice", "12x1") }, otherKey, 20);
                connector.putSyncRecordsInBatch(new ArrayList { contactRow("other-alice", "delete") }, otherKey, 20);
                // A delete made through another key reaches this key as a list of its own Outlook
                // ids.
                Assert.Equal(new ArrayList { "ol-alice" }, list(connector.getSyncRecords("Contacts", Convert.ToString(changed["lastModifiedTime"]), key, true), "deleted"));

                // The update row names the record only by its Outlook id; the search for "Newman"
                // then finds "Newmann" as a partial match.
                connector.putSyncRecordsInBatch(new ArrayList { contactRow("ol-new", "update", "Newmann") }, key, 20);
                Assert.Equal("Newmann", ((Hashtable)connector.getFilteredRecords("Contacts", fields(connector, "Contacts", "lastname"), "Newman").Cast<Hashtable>().Single())["lastname"]);

                connector.DeRegisterApplicationFromSync(key);
                // After deregistration the key is rejected with the server code WSAPP04.
                Assert.Equal("WSAPP04", Assert.Throws<Exception>(() => connector.getSyncRecords("Contacts", token, key, true)).Message);
            }
        }

        [Fact]
        public void LargeExchangesGoInSlicesAndPages()
        {
            using (AddinSession session = new AddinSession())
            {
                NorvivoCrmConnector connector = loggedIn(session);
                // With debug logging on, each slice sent is written to Debug.log.
                session.User.EnableDebugLog = true;
                ArrayList rows = new ArrayList();
                for (int i = 0; i < 250; i++)
                    rows.Add(contactRow("ol-" + i, "create", "Bulk " + i));
                // 250 rows sent in slices of 100 make three requests: 100, 100 and 50 rows.
                connector.putSyncRecordsInBatch(rows, connector.registerApplicationForSync(), 100);
                // putSyncRecords logs each slice it sends.
                IEnumerable<int> slices = File.ReadAllLines(Path.Combine(TestSupport.AddinFolder(session.AppData), "log", "Debug.log"))
                    .Select(line => line.Substring(line.IndexOf(" - ") + 3)).Where(text => text.StartsWith("[")).Select(text => ((ArrayList)JSON.JsonDecode(text)).Count);
                Assert.Equal(new[] { 100, 100, 50 }, slices);

                string key = connector.registerApplicationForSync();
                // Without paging only one page comes back: 100 records, with "more" set.
                Hashtable firstPage = new NorvivoCrmConnector().getSyncRecords("Contacts", "0", key, false);
                Assert.Equal(100, list(firstPage, "created").Count);
                Assert.True((bool)firstPage["more"]);
                Hashtable all = connector.getSyncRecords("Contacts", "0", key, true);
                // 250 bulk contacts plus the 2 already there make 252; Distinct shows no record is
                // repeated across pages.
                Assert.Equal(252, list(all, "created").Cast<Hashtable>().Select(r => r["_id"]).Distinct().Count());
                Assert.False((bool)all["more"]);
                // Nothing changed after the last token, so the next fetch is empty.
                Assert.Empty(list(connector.getSyncRecords("Contacts", Convert.ToString(all["lastModifiedTime"]), key, true), "created"));

                // Mapped in slices of 100, 100 and 52, every record comes back as an update.
                ArrayList maps = new ArrayList(list(all, "created").Cast<Hashtable>().Select(r => mapRow("ol-" + r["_id"], r["_id"])).ToList());
                connector.mapSyncRecordsInBatch(maps, key, 100);
                Hashtable again = connector.getSyncRecords("Contacts", "0", key, true);
                Assert.Empty(list(again, "created"));
                // Once mapped, a fetch from "0" reports all 252 records as updates, none as
                // creates.
                Assert.Equal(252, list(again, "updated").Count);
            }
        }
    }
}
