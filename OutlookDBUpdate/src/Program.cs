/*
 * Brings a local SQLite database under the user's application data folder up to the current
 * schema. Main builds a Program and calls initComponents, which finds the database file and
 * creates (but does not open) the connection. Only when that returns true does Main call
 * updateDatabase, which opens the connection and runs the schema steps in order, finishing with
 * the version stamp. The table creation and both column additions skip or report work already
 * done, so a rerun does not fail on them. Any exception that reaches Main is printed, and the
 * program then waits for a key.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.IO;

namespace OutlookDBUpdate
{
    class Program
    {
        /// <summary>
        /// Appended to the SQL unquoted, so "3.3" goes in as a numeric literal, not a quoted
        /// string.
        /// </summary>
        string versionno = "3.3";
        /// <summary>
        /// Set only by initComponents; updateDatabase needs it set before it runs.
        /// </summary>
        SQLiteConnection sqliteConnection;

        /// <summary>
        /// Returns false after printing a message when either the plugin folder or the database
        /// file is missing.
        /// </summary>
        public bool initComponents()
        {
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string vtiggerpath = appDataPath + @"\norvivoCRM Outlook";
            if (!Directory.Exists(vtiggerpath)) 
            {
                System.Console.WriteLine("Plugin not installed properly.\nPlease consult norvivo team to fix your problem");
                return false;
            }
            string databasepath = vtiggerpath + @"\database";
            string DataSource = databasepath + @"\norvivoCRMOutlook.db3";
            if (!File.Exists(DataSource)) 
            {
                System.Console.WriteLine("DataBase you are trying to update is not there in the specified path");
                return false;
            
            }
            this.sqliteConnection = new SQLiteConnection("Data Source = " + DataSource);

            return true;
        }
        public void updateDatabase()
        {
            sqliteConnection.Open();
            int val;
            

            SQLiteCommand cmd = sqliteConnection.CreateCommand();
            // Any returned row means the table exists, so the CREATE is skipped.
            cmd.CommandText = "SELECT name FROM sqlite_master WHERE name ='norvivo_outlook_mappedrecords'";
            SQLiteDataReader reader;
            reader = cmd.ExecuteReader();
            if (reader.HasRows) {
                System.Console.WriteLine("TABLE ALREADY CREATED");
            }
            else
            {
                // The reader must be closed before the same command runs again; the Close after
                // the if/else covers the path where the table already existed.
                reader.Close();
                cmd.CommandText = "CREATE TABLE norvivo_outlook_mappedrecords(outlookmodifiedtime CHAR(500), vtigermodifiedtime CHAR(500), vtigerid CHAR(100), outlookid CHAR(300))";
                 val = cmd.ExecuteNonQuery();
                 // A CREATE affects no rows, so 0 is the expected count on success.
                 if (val == 0)
                     System.Console.WriteLine("NEW TABLES CREATED");
            }

            reader.Close();

            // The DEFAULT gives existing preference rows 0 in the new column.
            cmd.CommandText = "ALTER TABLE norvivo_outlook_userpreferences ADD syncdirection int(1) DEFAULT(0)";


            try
            {
                
                cmd.ExecuteNonQuery();
                System.Console.WriteLine("TABLE UPDATED");
            }

            catch (Exception e)
            {

                // A rerun fails with SQLite's "duplicate column name" error, which is treated as
                // already applied. Any other failure throws to Main, which prints it.
                if (e.Message.Contains("duplicate"))
                {
                    System.Console.WriteLine("TABLE ALREADY UPDATED");
                }
                else
                    throw;
            }


            // Handled like the previous ALTER: a "duplicate" error on rerun counts as already
            // applied.
            cmd.CommandText = "ALTER TABLE norvivo_outlook_userpreferences ADD activitytype CHAR(50) DEFAULT(0)";


            try
            {

                cmd.ExecuteNonQuery();
                System.Console.WriteLine("TABLE UPDATED");
            }
            catch (Exception e)
            {

                if (e.Message.Contains("duplicate"))
                {
                    System.Console.WriteLine("TABLE ALREADY UPDATED");
                }
                else
                    throw;
            }

            // With no WHERE clause, every row of the version table gets the new number.
            cmd.CommandText = "update norvivo_outlook_version set versionno=" + versionno;

            // A failure goes on to Main, which prints it and reports no success.
            cmd.ExecuteNonQuery();
            System.Console.WriteLine("TABLE UPDATED");


           

        }
       

        static void Main(string[] args)
        {
            System.Console.WriteLine("Updating Database");
            Program program = new Program();
            try{
           bool initialized = program.initComponents();
           if (initialized)
           {
               program.updateDatabase();
               System.Console.WriteLine("Success");

           }
           else
           {
               // Pauses only on this failure path so the message stays on screen; success exits
               // without waiting.
               System.Console.WriteLine("PRESS ANY KEY TO EXIT");
               System.Console.ReadKey();
           
           }
            }
            catch(Exception e)
            {
                System.Console.WriteLine(e.Message);
                System.Console.ReadKey();
            
            }
        }
    }
}
