using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GarleNix.Connectors;
using GarleNix.Models;
using Microsoft.Office.Interop.Outlook;

namespace GarleNix
{
    /// <summary>
    /// Shared helpers of the add-in: dialogs, its folders and shipped files, Outlook access, CRM
    /// metadata and its SQLite database. The sync and attach-email helpers are in the other
    /// Utils files.
    /// </summary>
    partial class Utils
    {
        /// <summary>
        /// Version of the database schema; checkAndUpgardeVersion brings older databases to it.
        /// </summary>
        public static readonly double databaseVersion = 3.3;
        public static readonly string addinFolderName = "norvivoCRM Outlook";
        public static readonly string databaseFileName = "norvivoCRMOutlook.db3";
        public static readonly string schemaFileName = "norvivoCRMOutlook.sql";

        #region dialogs
        // Callers pass either a language key or a text already translated; an unknown key is
        // shown as it is.
        public static void showErrorDialog(string message)
        {
            MessageBox.Show(LanguageTranslator.getTranslatedString(message), LanguageTranslator.getTranslatedString("ERROR_CAPTION"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void showInformationDialog(string message, string caption)
        {
            MessageBox.Show(LanguageTranslator.getTranslatedString(message), caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void showSucessDialog(string message, string caption)
        {
            MessageBox.Show(LanguageTranslator.getTranslatedString(message), caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        #endregion

        #region folders and files
        /// <summary>
        /// The add-in's own data folder under ApplicationData.
        /// </summary>
        public string getAddinDataFolderPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), addinFolderName);
        }

        public string getDatabaseFilePath()
        {
            return Path.Combine(getAddinDataFolderPath(), "database", databaseFileName);
        }

        public string getLogFolderPath()
        {
            return Path.Combine(getAddinDataFolderPath(), "log");
        }

        public string getEmailAttachmentsFolderPath()
        {
            return Path.Combine(getAddinDataFolderPath(), "attachments");
        }

        public void createFolder(string folderPath)
        {
            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);
        }

        /// <summary>
        /// Language files, images and the schema ship in folders beside garleNix.dll.
        /// </summary>
        public string getInstallationDirPath()
        {
            return Path.GetDirectoryName(typeof(Utils).Assembly.Location);
        }

        public string getLanguageDirPath()
        {
            return Path.Combine(getInstallationDirPath(), "language");
        }

        public string getImageDirPath()
        {
            return Path.Combine(getInstallationDirPath(), "images");
        }

        public string getImageFilePath(string imageName)
        {
            return Path.Combine(getImageDirPath(), imageName);
        }
        #endregion

        #region pictures
        public static Image getLogoPicture()
        {
            return loadPictureFromPath(new Utils().getImageFilePath(Config.logoPictureName));
        }

        public Icon getFormIconImage()
        {
            return new Icon(getImageFilePath(Config.iconPictureName));
        }

        /// <summary>
        /// Reads the file into memory first, so the image file is not kept open.
        /// </summary>
        public static Image loadPictureFromPath(string path)
        {
            return Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
        }
        #endregion

        #region outlook
        public static Microsoft.Office.Interop.Outlook.Application getOutlookApplicationObj()
        {
            return Connect.OutlookApp;
        }

        public Selection getSelectedItems()
        {
            return getOutlookApplicationObj().ActiveExplorer().Selection;
        }

        public MAPIFolder getOlFolderInstance(string folderId)
        {
            return getOutlookApplicationObj().GetNamespace("MAPI").GetFolderFromID(folderId, Type.Missing);
        }

        /// <summary>
        /// The user's sync folder for "Contacts", "Calendar" or "Tasks".
        /// </summary>
        public string getSyncFolderEntryId(string module)
        {
            UserModel currentUser = UserModel.getcurrentUserInfo();
            switch (module.ToLower())
            {
                case "contacts":
                    return currentUser.SyncContactsFolderId;
                case "calendar":
                    return currentUser.SyncCalendarFolderId;
                case "tasks":
                    return currentUser.SyncTasksFolderId;
            }
            return null;
        }

        /// <summary>
        /// Outlook's release year, e.g. "2016" for version 16.0, so callers can compare it with
        /// "2003".
        /// </summary>
        public string getOutlookVersion()
        {
            Dictionary<string, string> releaseYears = new Dictionary<string, string>() { { "11", "2003" }, { "12", "2007" }, { "14", "2010" }, { "15", "2013" } };
            string majorVersion = getOutlookApplicationObj().Version.Split('.')[0];
            return releaseYears.ContainsKey(majorVersion) ? releaseYears[majorVersion] : "2016";
        }
        #endregion

        #region crm metadata
        public NorvivoModuleDescription getModuleInstance(string module)
        {
            return getModuleInstance(module, true);
        }

        /// <summary>
        /// Describes the module once and keeps it in Cache; useCache false asks the CRM again.
        /// </summary>
        public NorvivoModuleDescription getModuleInstance(string module, bool useCache)
        {
            if (useCache && Cache.moduleDescriptionCache.ContainsKey(module))
                return (NorvivoModuleDescription)Cache.moduleDescriptionCache[module];
            NorvivoModuleDescription description = new NorvivoModuleDescription(new NorvivoCrmConnector().getModuleDescription(module));
            Cache.moduleDescriptionCache[module] = description;
            return description;
        }
        #endregion

        #region database
        /// <summary>
        /// Creates the database from the shipped schema when it is missing and brings an older
        /// one up to the current version: the schema adds only missing tables, and the columns
        /// of version 3.3 are added when absent.
        /// </summary>
        public void checkAndUpgardeVersion()
        {
            createFolder(Path.GetDirectoryName(getDatabaseFilePath()));
            string schema = File.ReadAllText(Path.Combine(getInstallationDirPath(), "database", schemaFileName));
            foreach (string statement in schema.Split(';'))
            {
                if (statement.Trim().Length > 0)
                    executeNonQuery(statement);
            }
            addColumnIfMissing("ALTER TABLE norvivo_outlook_userpreferences ADD syncdirection int(1) DEFAULT(0)");
            addColumnIfMissing("ALTER TABLE norvivo_outlook_userpreferences ADD activitytype CHAR(50) DEFAULT(0)");
            executeNonQuery("UPDATE norvivo_outlook_version SET versionno = @p0 WHERE versionno < @p0", databaseVersion);
        }

        private void addColumnIfMissing(string alterStatement)
        {
            try
            {
                executeNonQuery(alterStatement);
            }
            catch (SQLiteException e)
            {
                if (!e.Message.Contains("duplicate"))
                    throw;
            }
        }

        /// <summary>
        /// Runs one statement whose values are given as @p0, @p1, … in order.
        /// </summary>
        public int executeNonQuery(string sql, params object[] values)
        {
            using (SQLiteConnection connection = openDatabase())
            using (SQLiteCommand command = createCommand(connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the rows as Hashtables of column name to value as text (null for NULL).
        /// </summary>
        public ArrayList executeQuery(string sql, params object[] values)
        {
            ArrayList rows = new ArrayList();
            using (SQLiteConnection connection = openDatabase())
            using (SQLiteCommand command = createCommand(connection, sql, values))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    Hashtable row = new Hashtable();
                    for (int i = 0; i < reader.FieldCount; i++)
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
                    rows.Add(row);
                }
            }
            return rows;
        }

        private SQLiteConnection openDatabase()
        {
            SQLiteConnection connection = new SQLiteConnection("Data Source=" + getDatabaseFilePath());
            connection.Open();
            return connection;
        }

        private static SQLiteCommand createCommand(SQLiteConnection connection, string sql, object[] values)
        {
            SQLiteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return command;
        }
        #endregion
    }
}
