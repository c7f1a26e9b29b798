using System.Collections;
using System.Data.SQLite;
using System.IO;
using GarleNix.Controllers;
using GarleNix.Models;
using Xunit;

namespace GarleNix.Tests
{
    /// <summary>
    /// The add-in's start, login, auto-login, logout and quit, through the menu as a user works
    /// it.
    /// </summary>
    public class AddinCoreTests
    {
        /// <summary>
        /// MenuButton gives null once shutdown has removed the buttons, so this helper is only
        /// usable on a running session.
        /// </summary>
        private static bool menuEnabled(AddinSession session, string tag)
        {
            return session.MenuButton(tag).Enabled;
        }

        [Fact]
        public void StartCreatesTheDatabaseAndAMenuWithOnlyLoginUsable()
        {
            using (AddinSession session = new AddinSession())
            {
                // executeQuery returns an ArrayList with one Hashtable per row, keyed by column
                // name. The comparison is with the string "3.3", so it passes only when the stored
                // version comes back as that text.
                Assert.Equal("3.3", ((Hashtable)new Utils().executeQuery("SELECT versionno FROM norvivo_outlook_version")[0])["versionno"]);
                Assert.Equal("norvivoCRM", session.MenuButton(Config.menuBarName).Caption);
                Assert.Equal("Login", session.MenuButton(Config.loginMenuButtonName).Caption);
                Assert.True(menuEnabled(session, Config.loginMenuButtonName));
                Assert.False(menuEnabled(session, Config.attachEmaiMenuButtonName));
                Assert.False(menuEnabled(session, Config.synchronizeContactsMenuButtonName));
                Assert.False(menuEnabled(session, Config.logOutMenuButtonName));
            }
        }

        [Fact]
        public void LoginAsksForMissingFieldsShowsTheCrmErrorAndLogsInWithTheRightKey()
        {
            using (AddinSession session = new AddinSession())
            {
                // The handler fills only the URL and clicks login, leaving the user name and
                // access key empty. It then closes the form so that the modal LoginForm ends and
                // Click can return.
                session.OnForm("LoginForm", form =>
                {
                    AddinSession.setText(form, "Url", session.Crm.Url);
                    ((System.Windows.Forms.Button)form.Controls.Find("loginButton", true)[0]).PerformClick();
                    form.Close();
                });
                session.Click(Config.loginMenuButtonName);
                // Message boxes are answered OK by default and recorded in the order they open, so
                // the missing-fields message is entry 0.
                Assert.Equal("Please fill in the URL, the user name and the access key.", session.Messages[0]);

                // Login closes the form if it is still visible after the click, so a refused key
                // does not block the test. Messages keeps growing across the session, which makes
                // this message entry 1.
                session.Login("wrong-key");
                Assert.Equal("The user name or access key is wrong.", session.Messages[1]);
                Assert.False(session.User.IsLogin);

                session.Login();
                Assert.True(session.User.IsLogin);
                Assert.False(menuEnabled(session, Config.loginMenuButtonName));
                Assert.True(menuEnabled(session, Config.synchronizeTasksMenuButtonName));
                Assert.True(menuEnabled(session, Config.logOutMenuButtonName));
                // The join limits the rows to the user recorded in the active-user table, so row 0
                // is the account that just logged in.
                ArrayList users = new Utils().executeQuery("SELECT u.vtusername, u.vtaccesskey, u.autologin FROM norvivo_outlook_users u JOIN norvivo_outlook_activeuser a ON a.userid = u.userid");
                Assert.Equal(CrmStandIn.UserName, ((Hashtable)users[0])["vtusername"]);
                // Without auto-login the access key is not kept.
                Assert.Equal("", ((Hashtable)users[0])["vtaccesskey"]);
                // autologin is stored and read back as the text "0", matching the autoLogin
                // checkbox left unchecked.
                Assert.Equal("0", ((Hashtable)users[0])["autologin"]);
            }
        }

        /// <summary>
        /// All three sessions share one CrmStandIn and one ApplicationData folder. The mailbox copy
        /// in that folder is made only when it is missing, so later sessions reuse it.
        /// </summary>
        [Fact]
        public void AutoLoginAtTheNextStartThenLogoutEndsIt()
        {
            string appData;
            CrmStandIn crm = new CrmStandIn();
            using (AddinSession session = new AddinSession(crm))
            {
                appData = session.AppData;
                session.Login(autoLogin: true);
                Assert.True(session.User.IsLogin);
            }
            // The static user is reset when this session starts, so IsLogin can be true here only
            // through the auto-login data saved by the first session.
            using (AddinSession session = new AddinSession(crm, appData))
            {
                Assert.True(session.User.IsLogin);
                Assert.True(menuEnabled(session, Config.attachEmaiMenuButtonName));

                session.Click(Config.logOutMenuButtonName);
                Assert.Equal("You have been logged out of norvivoCRM.", session.Messages[0]);
                Assert.False(session.User.IsLogin);
                Assert.True(menuEnabled(session, Config.loginMenuButtonName));
                Assert.False(menuEnabled(session, Config.synchronizeCalendarMenuButtonName));
            }
            // A third start that does not log in shows that logout also cleared the stored
            // auto-login.
            using (AddinSession session = new AddinSession(crm, appData))
                Assert.False(session.User.IsLogin);
            // A session given an existing CrmStandIn does not dispose it, so the test stops the
            // CRM process itself.
            crm.Dispose();
        }

        [Fact]
        public void QuitRemovesTheButtons()
        {
            // No using block here, because the check runs on the session after Dispose has raised
            // Quit and the add-in's shutdown calls.
            AddinSession session = new AddinSession();
            session.Dispose();
            Assert.Null(session.MenuButton(Config.menuBarName));
        }

        [Fact]
        public void DebugLogIsWrittenOnlyWhenEnabled()
        {
            using (AddinSession session = new AddinSession())
            {
                string debugLog = Path.Combine(TestSupport.AddinFolder(session.AppData), "log", "Debug.log");
                LogManager.writeToDebug("first");
                // With debug logging off, writeToDebug creates no file at all.
                Assert.False(File.Exists(debugLog));
                // session.User is the add-in's current UserModel, so setting EnableDebugLog on it
                // changes what LogManager does next.
                session.User.EnableDebugLog = true;
                LogManager.writeToDebug("second");
                // Each entry ends with " - " and the message, so the last line of the file ends
                // with " - second".
                Assert.EndsWith(" - second", File.ReadAllText(debugLog).Trim());
            }
        }

        [Fact]
        public void AnOlderDatabaseIsUpgradedAtStart()
        {
            string appData = TestSupport.NewAppData();
            string databaseFolder = Path.Combine(TestSupport.AddinFolder(appData), "database");
            Directory.CreateDirectory(databaseFolder);
            // The 3.2-era database is built at the add-in's own path before the session starts.
            // Disposing the connection closes the file before the add-in opens it.
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Path.Combine(databaseFolder, "norvivoCRMOutlook.db3")))
            {
                connection.Open();
                // This schema has no syncdirection or activitytype column and no mappedrecords
                // table, so the checks below rely on the upgrade run at start.
                new SQLiteCommand("CREATE TABLE norvivo_outlook_userpreferences (userid INTEGER, synccontactsfolderid CHAR(300), synccalendarfolderid CHAR(300), synctasksfolderid CHAR(300), decideonconflict INT(1) DEFAULT(0), outlookwinconflict INT(1) DEFAULT(0), norvivowinconflict INT(1) DEFAULT(1), showeditmessagebox INT(1) DEFAULT(1), enabledebuglog INT(1) DEFAULT(0), language CHAR(10) DEFAULT('en-US'));"
                    + "CREATE TABLE norvivo_outlook_version (versionno REAL); INSERT INTO norvivo_outlook_version VALUES (3.2);", connection).ExecuteNonQuery();
            }
            using (AddinSession session = new AddinSession(appData: appData))
            {
                Utils utils = new Utils();
                Assert.Equal("3.3", ((Hashtable)utils.executeQuery("SELECT versionno FROM norvivo_outlook_version")[0])["versionno"]);
                Assert.Empty(utils.executeQuery("SELECT syncdirection, activitytype FROM norvivo_outlook_userpreferences"));
                Assert.Empty(utils.executeQuery("SELECT * FROM norvivo_outlook_mappedrecords"));
                session.Login();
                // A user who logs in on the upgraded database reads SyncDirection as 0.
                Assert.Equal(0, session.User.SyncDirection);
            }
        }

        [Fact]
        public void UnknownLanguageKeysShowThemselves()
        {
            // The translations have to be loaded before any lookup. A known key then gives its
            // text in the default language.
            LanguageTranslator.intializeLanguageStrings(Config.defaultLanguage);
            Assert.Equal("Logout", LanguageTranslator.getTranslatedString("ADDIN_BUTTON_LOGOUT"));
            // "Connection refused" is not a language key, so getErrorLabel returns the text
            // unchanged.
            Assert.Equal("Connection refused", new NorvivoCRMOlAddinError("Connection refused").getErrorLabel());
        }
    }
}
