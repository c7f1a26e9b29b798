using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using GarleNix.Connectors;
using GarleNix.Models;
using Microsoft.Office.Interop.Outlook;

namespace GarleNix
{
    /// <summary>
    /// The sync's helpers: changed Outlook items, the stored sync times and key of each sync
    /// folder, the mapping rows of items written into Outlook and the deleted items of sync
    /// folders.
    /// </summary>
    partial class Utils
    {
        #region outlook items
        /// <summary>
        /// The sync folder's items changed since the minute of the last sync (Restrict compares
        /// whole minutes; SyncModel drops the older ones), or all of them when there was none.
        /// </summary>
        public Items getOutlookSyncRecords(string module, DateTime lastSyncTime)
        {
            Items items = getOlFolderInstance(getSyncFolderEntryId(module)).Items;
            if (lastSyncTime == DateTime.MinValue)
                return items;
            DateTime since = lastSyncTime.AddTicks(-(lastSyncTime.Ticks % TimeSpan.TicksPerMinute));
            return items.Restrict("[LastModificationTime] >= '" + since.ToString("MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture) + "'");
        }
        #endregion

        #region sync times and key
        /// <summary>
        /// The stored time comes back in UTC. With none stored, DateTime.MinValue comes back with
        /// Kind Local, so SyncModel's ToLocalTime leaves it equal to DateTime.MinValue.
        /// </summary>
        public DateTime getLastSyncTime(int userId, string vtUserName, string folderId)
        {
            string ticks = getSyncTimeValue(userId, vtUserName, folderId, "outlooksynctime");
            if (ticks == null)
                return DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Local);
            return new DateTime(Convert.ToInt64(ticks), DateTimeKind.Utc);
        }

        /// <summary>
        /// Stores the time as UTC ticks; DateTime.MinValue (nothing synced yet) stays none.
        /// </summary>
        public void updateLastSyncTime(int userId, string vtUserName, string folderId, DateTime syncTime)
        {
            string ticks = syncTime == DateTime.MinValue ? null : syncTime.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture);
            setSyncTimeValue(userId, vtUserName, folderId, "outlooksynctime", ticks);
        }

        /// <summary>
        /// The CRM's token of the last sync, or null before the first.
        /// </summary>
        public string getNorvivoLastSyncTime(int userId, string vtUserName, string folderId)
        {
            return getSyncTimeValue(userId, vtUserName, folderId, "norvivosynctime");
        }

        public void updateNorvivoLastSyncTime(int userId, string vtUserName, string folderId, string time, string syncKey)
        {
            setSyncTimeValue(userId, vtUserName, folderId, "norvivosynctime", time);
            updataeNorvivoSyncKey(userId, vtUserName, folderId, syncKey);
        }

        /// <summary>
        /// With none stored and registerIfMissing, registers the add-in with the CRM for sync and
        /// stores the new key.
        /// </summary>
        public string getNorvivoSyncKey(int userId, string vtUserName, string folderId, bool registerIfMissing)
        {
            string syncKey = getSyncTimeValue(userId, vtUserName, folderId, "synckey");
            if (String.IsNullOrEmpty(syncKey) && registerIfMissing)
            {
                syncKey = new NorvivoCrmConnector().registerApplicationForSync();
                updataeNorvivoSyncKey(userId, vtUserName, folderId, syncKey);
            }
            return syncKey;
        }

        public void updataeNorvivoSyncKey(int userId, string vtUserName, string folderId, string syncKey)
        {
            setSyncTimeValue(userId, vtUserName, folderId, "synckey", syncKey);
        }

        private string getSyncTimeValue(int userId, string vtUserName, string folderId, string column)
        {
            ArrayList rows = executeQuery("SELECT " + column + " FROM norvivo_outlook_synctime WHERE userid = @p0 AND vtusername = @p1 AND folderid = @p2", userId, vtUserName, folderId);
            return rows.Count == 0 ? null : (string)((Hashtable)rows[0])[column];
        }

        private void setSyncTimeValue(int userId, string vtUserName, string folderId, string column, string value)
        {
            executeNonQuery("INSERT INTO norvivo_outlook_synctime (userid, vtusername, folderid) SELECT @p0, @p1, @p2 WHERE NOT EXISTS (SELECT 1 FROM norvivo_outlook_synctime WHERE userid = @p0 AND vtusername = @p1 AND folderid = @p2)", userId, vtUserName, folderId);
            executeNonQuery("UPDATE norvivo_outlook_synctime SET " + column + " = @p3 WHERE userid = @p0 AND vtusername = @p1 AND folderid = @p2", userId, vtUserName, folderId, value);
        }
        #endregion

        #region mapped records
        /// <summary>
        /// The Outlook modified time (UTC ticks) stored when the sync last wrote the item, or null.
        /// </summary>
        public string getSyncRecordDetails(string outlookId)
        {
            ArrayList rows = executeQuery("SELECT outlookmodifiedtime FROM norvivo_outlook_mappedrecords WHERE outlookid = @p0", outlookId);
            return rows.Count == 0 ? null : (string)((Hashtable)rows[0])["outlookmodifiedtime"];
        }

        /// <summary>
        /// mappingRow: clientid, serverid, modifiedtime and _modifiedtime (ticks); replaces any row
        /// of the same Outlook item.
        /// </summary>
        public void insertSyncRecordDetails(Hashtable mappingRow)
        {
            deleteSyncRecordDetails(mappingRow);
            executeNonQuery("INSERT INTO norvivo_outlook_mappedrecords (outlookmodifiedtime, vtigermodifiedtime, vtigerid, outlookid) VALUES (@p0, @p1, @p2, @p3)",
                Convert.ToString(mappingRow["modifiedtime"], CultureInfo.InvariantCulture), Convert.ToString(mappingRow["_modifiedtime"], CultureInfo.InvariantCulture), mappingRow["serverid"], mappingRow["clientid"]);
        }

        /// <summary>
        /// An item first sent from Outlook has no row yet, so its first update makes one.
        /// </summary>
        public void updateSyncRecordDetails(Hashtable mappingRow)
        {
            if (executeNonQuery("UPDATE norvivo_outlook_mappedrecords SET outlookmodifiedtime = @p0, vtigermodifiedtime = @p1 WHERE outlookid = @p2",
                Convert.ToString(mappingRow["modifiedtime"], CultureInfo.InvariantCulture), Convert.ToString(mappingRow["_modifiedtime"], CultureInfo.InvariantCulture), mappingRow["clientid"]) == 0)
                insertSyncRecordDetails(mappingRow);
        }

        public void deleteSyncRecordDetails(Hashtable mappingRow)
        {
            executeNonQuery("DELETE FROM norvivo_outlook_mappedrecords WHERE outlookid = @p0", mappingRow["clientid"]);
        }
        #endregion

        #region deleted items
        /// <summary>
        /// Rows {olitementryid, lastmodificationtime (local ticks of the delete)}.
        /// </summary>
        public ArrayList getDeletedItems(int userId, string folderId)
        {
            return executeQuery("SELECT olitementryid, lastmodificationtime FROM norvivo_outlook_deleteditems WHERE userid = @p0 AND folderid = @p1", userId, folderId);
        }

        /// <summary>
        /// Records an item leaving one of the user's sync folders, so the next sync deletes it in
        /// the CRM. The sync's own delete (SyncModel.CurrentOlDeletedItem) is left out.
        /// </summary>
        public void recordDeletedItem(object item)
        {
            string entryId = (string)getItemProperty(item, "EntryID");
            string folderId = ((MAPIFolder)getItemProperty(item, "Parent")).EntryID;
            UserModel user = UserModel.getcurrentUserInfo();
            if (entryId == SyncModel.CurrentOlDeletedItem
                || (folderId != user.SyncContactsFolderId && folderId != user.SyncCalendarFolderId && folderId != user.SyncTasksFolderId))
                return;
            executeNonQuery("INSERT INTO norvivo_outlook_deleteditems (userid, folderid, olitementryid, lastmodificationtime) VALUES (@p0, @p1, @p2, @p3)",
                user.UserId, folderId, entryId, DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture));
        }

        public void clearDeletedItems(int userId, string folderId)
        {
            executeNonQuery("DELETE FROM norvivo_outlook_deleteditems WHERE userid = @p0 AND folderid = @p1", userId, folderId);
        }

        public void clearDeletedItems(int userId, string folderId, ArrayList entryIds)
        {
            foreach (object entryId in entryIds)
                executeNonQuery("DELETE FROM norvivo_outlook_deleteditems WHERE userid = @p0 AND folderid = @p1 AND olitementryid = @p2", userId, folderId, entryId);
        }

        /// <summary>
        /// Reads a property of an Outlook item of any type (late bound, as COM items share no
        /// interface).
        /// </summary>
        private static object getItemProperty(object item, string name)
        {
            return item.GetType().InvokeMember(name, BindingFlags.GetProperty, null, item, null);
        }
        #endregion

        #region calendar modules
        /// <summary>
        /// Modules whose values rows carry start_time and end_time for the CRM's date_start and
        /// due_date (tasks send date_start and due_date themselves).
        /// </summary>
        public static List<string> getCalendarTypeModules()
        {
            return new List<string> { "Calendar" };
        }

        /// <summary>
        /// CRM mandatory field name to the key that holds its value in a calendar values row.
        /// </summary>
        public Dictionary<string, string> getCalendarTypeModuleEquivalentConvertedFields()
        {
            return new Dictionary<string, string> { { "date_start", "start_time" }, { "due_date", "end_time" } };
        }
        #endregion
    }
}
