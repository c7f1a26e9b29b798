/*
 * Runs the database updater program as a child process against a SQLite database prepared in a
 * temporary ApplicationData folder, then checks what it printed and the schema it left behind. The
 * first test builds an older database, runs the updater twice and expects the first run to create
 * and alter tables and raise the stored version, and the second run to report the same work as
 * already done. The second test runs it with no add-in folder and then with an empty one, and
 * expects error messages and no database file.
 */
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace GarleNix.Tests
{
    public class DatabaseUpdaterTests
    {
        /// <summary>
        /// Returns the first column of the first row, or null for statements such as CREATE and
        /// INSERT that return no rows; the command is disposed but the caller's connection stays
        /// open.
        /// </summary>
        private static object scalar(SQLiteConnection connection, string sql)
        {
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                return command.ExecuteScalar();
        }

        [Fact]
        public void UpgradesAnOlderDatabaseOnceAndReportsAlreadyOnTheRerun()
        {
            // NewAppData points this process's XDG_CONFIG_HOME at the new folder and RunProgram
            // passes the same folder to the child, so the updater looks for its database under it.
            string appData = TestSupport.NewAppData();
            string databaseFolder = Path.Combine(TestSupport.AddinFolder(appData), "database");
            Directory.CreateDirectory(databaseFolder);
            string databasePath = Path.Combine(databaseFolder, "norvivoCRMOutlook.db3");
            // The using block closes the connection before the updater starts, so the child opens
            // the file on its own.
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + databasePath))
            {
                connection.Open();
                // The preferences table has only userid, leaving the updater columns to add, and
                // the stored 3.2 is below the 3.3 expected after the run.
                scalar(connection, "CREATE TABLE norvivo_outlook_userpreferences (userid INTEGER)");
                scalar(connection, "CREATE TABLE norvivo_outlook_version (versionno REAL)");
                scalar(connection, "INSERT INTO norvivo_outlook_version VALUES (3.2)");
            }

            string firstRun = TestSupport.RunProgram("OutlookDBUpdate.exe", appData);
            // The output is trimmed and split on bare newlines and compared in order, so it must
            // be exactly one table creation, three table updates, then Success.
            Assert.Equal(new[] { "Updating Database", "NEW TABLES CREATED", "TABLE UPDATED", "TABLE UPDATED", "TABLE UPDATED", "Success" },
                firstRun.Trim().Split('\n'));
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + databasePath))
            {
                connection.Open();
                Assert.Equal(0L, scalar(connection, "SELECT count(*) FROM norvivo_outlook_mappedrecords"));
                // count of a column counts only non-null values, so a sum of 0 means the two added
                // columns exist and hold nothing yet.
                Assert.Equal(0L, scalar(connection, "SELECT count(syncdirection) + count(activitytype) FROM norvivo_outlook_userpreferences"));
                Assert.Equal(3.3, scalar(connection, "SELECT versionno FROM norvivo_outlook_version"));
            }

            string secondRun = TestSupport.RunProgram("OutlookDBUpdate.exe", appData);
            Assert.Contains("TABLE ALREADY CREATED", secondRun);
            // The two already-updated reports must be adjacent lines.
            Assert.Contains("TABLE ALREADY UPDATED\nTABLE ALREADY UPDATED", secondRun);
            Assert.EndsWith("Success", secondRun.Trim());
        }

        [Fact]
        public void ReportsAMissingAddinFolderAndAMissingDatabase()
        {
            string appData = TestSupport.NewAppData();
            // With no add-in folder the updater stops at its first check.
            Assert.Contains("Plugin not installed properly.", TestSupport.RunProgram("OutlookDBUpdate.exe", appData));

            Directory.CreateDirectory(TestSupport.AddinFolder(appData));
            string output = TestSupport.RunProgram("OutlookDBUpdate.exe", appData);
            Assert.Contains("DataBase you are trying to update is not there in the specified path", output);
            Assert.DoesNotContain("Success", output);
            // A missing database must not be created empty by the updater.
            Assert.False(File.Exists(Path.Combine(TestSupport.AddinFolder(appData), "database", "norvivoCRMOutlook.db3")));
        }
    }
}
