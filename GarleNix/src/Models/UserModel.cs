/*
 * Keeps one user for the whole process, built on first request by getcurrentUserInfo from the
 * database's active-user row and that user's preferences row. Signing in runs setCredentials, then
 * login, which checks the credentials with the CRM, then save, which finds or inserts the user
 * row, writes the key and flags, makes sure a preferences row exists and reloads the preferences.
 * saveCurrentActiveUserId marks the user to restore at the next start, and logout removes that
 * mark. A sync folder with no stored id falls back to Outlook's default folder for that module.
 */
using System;
using System.Collections;
using GarleNix.Connectors;
using Microsoft.Office.Interop.Outlook;

namespace GarleNix.Models
{
    /// <summary>
    /// The add-in's user: CRM credentials, login state and the preferences stored in
    /// norvivo_outlook_userpreferences. One instance serves the whole process; it is read from
    /// the database's active user when first asked for.
    /// </summary>
    class UserModel
    {
        /// <summary>
        /// Private and assigned only in getcurrentUserInfo, so after logout the same object stays
        /// in use with IsLogin cleared.
        /// </summary>
        private static UserModel currentUserInfo;
        private Utils olAddinUtils = new Utils();
        /// <summary>
        /// Null means no stored folder. loadPreferences turns an empty stored column into null as
        /// well, so an empty column also falls back to the default folder.
        /// </summary>
        private string _syncContactsFolderId;
        private string _syncCalendarFolderId;
        private string _syncTasksFolderId;

        /// <summary>
        /// 0 means no stored row is known yet; save then looks the row up, or inserts it, by user
        /// name and URL.
        /// </summary>
        public int UserId { get; set; }
        public string VtUserName { get; set; }
        public string VtAccessKey { get; set; }
        public string VtUrl { get; set; }
        public string VtUserId { get; set; }
        public bool ForceLogin { get; set; }
        public bool IsLogin { get; set; }
        public DateTime ServerLastOperatedTime { get; set; } = DateTime.MinValue;
        public bool AutoLogin { get; set; }
        public bool RememberEnabled { get; set; }

        // Preferences, with their defaults until a stored row is read.
        public bool EnableDebugLog { get; set; }
        public string CurrentLanguage { get; set; } = Config.defaultLanguage;
        public bool ShowEditMessageBox { get; set; } = true;
        public bool DecideOnConflict { get; set; }
        public bool OutlookWinConflict { get; set; }
        public bool NorvivoCRMWinConflict { get; set; } = true;
        public string CalendarActivityType { get; set; } = "Call";
        /// <summary>
        /// 0 syncs both ways, 1 only from Outlook to the CRM, 2 only from the CRM to Outlook.
        /// </summary>
        public int SyncDirection { get; set; }

        /// <summary>
        /// A SyncDirection outside 0 to 2 makes all three of these false.
        /// </summary>
        public bool bothWay { get { return SyncDirection == 0; } }
        public bool outlookToNorvivo { get { return SyncDirection == 1; } }
        public bool norvivoToOutlook { get { return SyncDirection == 2; } }

        /// <summary>
        /// The sync folders default to Outlook's own Contacts, Calendar and Tasks folders.
        /// </summary>
        public string SyncContactsFolderId
        {
            // The default is not cached: each read with no stored id asks the running Outlook
            // again.
            get { return _syncContactsFolderId ?? getDefaultFolderId(OlDefaultFolders.olFolderContacts); }
            set { _syncContactsFolderId = value; }
        }

        public string SyncCalendarFolderId
        {
            get { return _syncCalendarFolderId ?? getDefaultFolderId(OlDefaultFolders.olFolderCalendar); }
            set { _syncCalendarFolderId = value; }
        }

        public string SyncTasksFolderId
        {
            get { return _syncTasksFolderId ?? getDefaultFolderId(OlDefaultFolders.olFolderTasks); }
            set { _syncTasksFolderId = value; }
        }

        public static UserModel getcurrentUserInfo()
        {
            // A failing load is caught and logged inside loadActiveUser, so the instance is kept
            // anyway and holds the defaults.
            if (currentUserInfo == null)
            {
                currentUserInfo = new UserModel();
                currentUserInfo.loadActiveUser();
            }
            return currentUserInfo;
        }

        /// <summary>
        /// A different user name or server starts a different stored user.
        /// </summary>
        public void setCredentials(string userName, string accessKey, string url)
        {
            // Example: switching from one user to another on the same URL resets UserId to 0, so
            // save stores a separate row instead of overwriting the first user's. A new access key
            // alone keeps UserId.
            if (userName != VtUserName || url != VtUrl)
                UserId = 0;
            VtUserName = userName;
            VtAccessKey = accessKey;
            VtUrl = url;
        }

        public bool login()
        {
            try
            {
                // Any error from the connector leaves IsLogin false and is rethrown as
                // NorvivoCRMOlAddinError carrying only the original message.
                IsLogin = new NorvivoCrmConnector().login(VtUserName, VtAccessKey, VtUrl);
            }
            catch (System.Exception e)
            {
                IsLogin = false;
                throw new NorvivoCRMOlAddinError(e.Message);
            }
            return IsLogin;
        }

        /// <summary>
        /// Ends the session: the next CRM call logs in again, and no user is signed in at the
        /// next start.
        /// </summary>
        public void logout()
        {
            IsLogin = false;
            ServerLastOperatedTime = DateTime.MinValue;
            // Clears every active-user row, so the join in loadActiveUser finds nothing at the
            // next start.
            olAddinUtils.executeNonQuery("DELETE FROM norvivo_outlook_activeuser");
        }

        /// <summary>
        /// Stores the user; the access key is kept only when remembering is enabled.
        /// </summary>
        public void save()
        {
            if (UserId == 0)
            {
                // The insert runs only when no row has this name and URL. The select that follows
                // then reads the id of either the new row or the existing one.
                olAddinUtils.executeNonQuery("INSERT INTO norvivo_outlook_users (vtusername, vturl) SELECT @p0, @p1 WHERE NOT EXISTS (SELECT 1 FROM norvivo_outlook_users WHERE vtusername = @p0 AND vturl = @p1)", VtUserName, VtUrl);
                ArrayList rows = olAddinUtils.executeQuery("SELECT userid FROM norvivo_outlook_users WHERE vtusername = @p0 AND vturl = @p1", VtUserName, VtUrl);
                UserId = Convert.ToInt32(((Hashtable)rows[0])["userid"]);
            }
            // Without remembering, an empty key replaces any stored key. Flags are written as 1 or
            // 0, which loadActiveUser compares with the text "1".
            olAddinUtils.executeNonQuery("UPDATE norvivo_outlook_users SET vtaccesskey = @p0, rememberenabled = @p1, autologin = @p2 WHERE userid = @p3",
                RememberEnabled ? VtAccessKey : "", RememberEnabled ? 1 : 0, AutoLogin ? 1 : 0, UserId);
            // Ensures loadPreferences finds a row, so the stored preferences of a returning user
            // replace the in-memory values.
            olAddinUtils.executeNonQuery("INSERT INTO norvivo_outlook_userpreferences (userid) SELECT @p0 WHERE NOT EXISTS (SELECT 1 FROM norvivo_outlook_userpreferences WHERE userid = @p0)", UserId);
            loadPreferences();
        }

        public void saveCurrentActiveUserId()
        {
            // Deleting before inserting keeps at most one active-user row.
            olAddinUtils.executeNonQuery("DELETE FROM norvivo_outlook_activeuser");
            olAddinUtils.executeNonQuery("INSERT INTO norvivo_outlook_activeuser (userid) VALUES (@p0)", UserId);
        }

        /// <summary>
        /// Without a database or an active user the defaults stay, so the add-in can start
        /// before its database exists.
        /// </summary>
        private void loadActiveUser()
        {
            try
            {
                if (!System.IO.File.Exists(olAddinUtils.getDatabaseFilePath()))
                    return;
                // If several rows were to match, only the first is used.
                ArrayList rows = olAddinUtils.executeQuery("SELECT u.* FROM norvivo_outlook_users u JOIN norvivo_outlook_activeuser a ON a.userid = u.userid");
                if (rows.Count == 0)
                    return;
                Hashtable user = (Hashtable)rows[0];
                UserId = Convert.ToInt32(user["userid"]);
                VtUserName = (string)user["vtusername"];
                VtUrl = (string)user["vturl"];
                VtAccessKey = (string)user["vtaccesskey"];
                RememberEnabled = (string)user["rememberenabled"] == "1";
                AutoLogin = (string)user["autologin"] == "1";
                loadPreferences();
            }
            catch (System.Exception e)
            {
                // Fields assigned before the failure keep their new values.
                LogManager.writeToLog("Could not read the stored user: " + e.Message);
            }
        }

        private void loadPreferences()
        {
            ArrayList rows = olAddinUtils.executeQuery("SELECT * FROM norvivo_outlook_userpreferences WHERE userid = @p0", UserId);
            // With no preferences row, the current in-memory values stay.
            if (rows.Count == 0)
                return;
            Hashtable preferences = (Hashtable)rows[0];
            _syncContactsFolderId = emptyToNull(preferences["synccontactsfolderid"]);
            _syncCalendarFolderId = emptyToNull(preferences["synccalendarfolderid"]);
            _syncTasksFolderId = emptyToNull(preferences["synctasksfolderid"]);
            DecideOnConflict = (string)preferences["decideonconflict"] == "1";
            OutlookWinConflict = (string)preferences["outlookwinconflict"] == "1";
            // A row whose value is not "1" turns this off, even though it is on by default.
            // ShowEditMessageBox, below, stays on unless the value is exactly "0".
            NorvivoCRMWinConflict = (string)preferences["norvivowinconflict"] == "1";
            ShowEditMessageBox = (string)preferences["showeditmessagebox"] != "0";
            EnableDebugLog = (string)preferences["enabledebuglog"] == "1";
            CurrentLanguage = emptyToNull(preferences["language"]) ?? Config.defaultLanguage;
            // A null column counts as 0. Text that is not a number throws: the exception is logged
            // when the call comes from loadActiveUser, and it reaches the caller of save.
            SyncDirection = Convert.ToInt32(preferences["syncdirection"] ?? "0");
            // The fallback is the current value, which is "Call" unless it was changed earlier.
            CalendarActivityType = emptyToNull(preferences["activitytype"]) ?? CalendarActivityType;
        }

        private static string emptyToNull(object value)
        {
            // Any value that is not a string gives null here.
            string text = value as string;
            return string.IsNullOrEmpty(text) ? null : text;
        }

        private string getDefaultFolderId(OlDefaultFolders folder)
        {
            // This needs Outlook to be running; the id is that of the default folder of the
            // current MAPI session.
            return Utils.getOutlookApplicationObj().GetNamespace("MAPI").GetDefaultFolder(folder).EntryID;
        }
    }
}
