/*
 * Runs one synchronisation pass for a single module between an Outlook folder and the server
 * reached through NorvivoCrmConnector. getSyncRecords runs first. It reads changed and deleted
 * Outlook items, then the server's created, updated and deleted records, and marks clashing
 * update/delete pairs before settling conflicts between the two sides. putSyncRecords runs next.
 * It pushes the Outlook changes to the server, writes the server changes into Outlook, stores the
 * new sync times and key, and clears the locally stored deletion records. The record lists, the id
 * dictionaries keyed by Outlook entry id, the times and the sync key carry state from the read
 * phase to the write phase. Each step opens its own progress window, pumps UI messages with
 * Application.DoEvents, and turns the window's stop request into StopSync, which later steps
 * check.
 */
using GarleNix.Connectors;
using GarleNix.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Forms;

namespace GarleNix.Models
{
    public class SyncModel
    {
        private Utils olAddinUtils;
        /// <summary>
        /// Ticks of the latest Outlook modification or deletion time seen in getOutlookSyncRecords;
        /// assigned only when that pass ends without a stop.
        /// </summary>
        private long _olMaxModifiedTime;
        /// <summary>
        /// Server lastModifiedTime from the response; prepeareNorvivoSyncRecords sets it back to
        /// prevVtSyncTime when parsing fails, so putOutlookRecords then cannot move the server time
        /// forward.
        /// </summary>
        private long _vtMaxModifiedTime;
        /// <summary>
        /// Outlook last sync time as read from storage; putSyncRecordsInBatch starts its running
        /// maximum from this value.
        /// </summary>
        private DateTime prevOlSyncTime;
        /// <summary>
        /// Server sync time as read from storage; restored into _currVtSyncTime whenever a write
        /// pass is stopped.
        /// </summary>
        private long prevVtSyncTime;
        /// <summary>
        /// Outlook time that updateOutlookSyncTime stores. It starts at the stored time, is raised
        /// by putSyncRecordsInBatch, and is then raised again by putOutlookRecords, which starts
        /// from whatever value the batch push left.
        /// </summary>
        private DateTime _currOlSyncTime;
        /// <summary>
        /// Server time that updateNorvivoSyncTime stores; it equals prevVtSyncTime until
        /// putOutlookRecords finishes without a stop and moves it to VtMaxModifiedTime.
        /// </summary>
        private long _currVtSyncTime;
        /// <summary>
        /// Static, so the module name set through SyncModule is shared by every instance of this
        /// class.
        /// </summary>
        private static string _module;
        private int _olChangedCount;
        private int _olDeletedCount;
        private int _vtChangedCount;
        private int _vtDeletedCount;
        /// <summary>
        /// Set by the read and write steps when the progress window reports a stop; later steps
        /// test it and skip their work.
        /// </summary>
        private bool _stopSync;
        private string _serverSyncKey;
        /// <summary>
        /// Static; holds the entry id of the last Outlook item putOutlookRecords began to delete,
        /// and it is not cleared afterwards.
        /// </summary>
        private static string _currentOlDeletedItem;

        /// <summary>
        /// Description of SyncModule fetched at the start of getSyncRecords; its Creatable,
        /// Updatable and Deletable flags decide which Outlook operations are marked ignored.
        /// </summary>
        private NorvivoModuleDescription syncModuleDescription;
        /// <summary>
        /// Static and replaced by each step with a new window, so the catch blocks close whichever
        /// window is current at the time of the failure.
        /// </summary>
        public static ProgressStatus progressViewer;

        /// <summary>
        /// Object for outlook addin utils file
        /// </summary>
        Utils outlookUtils = new Utils();

        /// <summary>
        /// Object for client connection generic manager.
        /// </summary>
        ClientConnector clientConn = new ClientConnector();

        /// <summary>
        /// Outlook records which we got from outlook server
        /// </summary>
        List<OutlookBaseModel> outlookSyncRecords = new List<OutlookBaseModel>();

        /// <summary>
        /// Records built from the server response, in created, updated, deleted order;
        /// prepeareNorvivoSyncRecords replaces the list, and conflict resolution removes the losing
        /// entries from it.
        /// </summary>
        List<OutlookBaseModel> norvivoSyncRecords = new List<OutlookBaseModel>();

        /// <summary>
        /// Result which will be recieved from server after syncing
        /// </summary>
        Hashtable norvivoServerResult = new Hashtable();

        /// <summary>
        /// Contains the list of record which are modifed with respect to initial dataset
        /// </summary>
        List<OutlookBaseModel> outlookReplicatedRecords = new List<OutlookBaseModel>();

        /// <summary>
        /// Outlook records that putNorvivoRecords has handed to triggerOperation, kept in the order
        /// they were processed.
        /// </summary>
        List<OutlookBaseModel> norvivoReplicatedRecords = new List<OutlookBaseModel>();

        /// <summary>
        /// Default number of map records per batch.. the actual size of this may vary depends upon the size of records
        /// </summary>
        private int numOfMapRecordsPerBatch = 1000;

        /// <summary>
        /// Connection to server.
        /// </summary>
        NorvivoCrmConnector serverConnector = new NorvivoCrmConnector();

        /// <summary>
        /// Gets the synchronized Module.
        /// </summary>
        public string SyncModule { get { return _module; } set { _module = value; } }

        /// <summary>
        /// Gets the number of modified outlook records.
        /// </summary>
        public int OlChangedCount { get { return _olChangedCount; } }

        /// <summary>
        /// Gets the number of numbe rof deleted outlook records.
        /// </summary>
        public int OlDeletedCount { get { return _olDeletedCount; } }

        /// <summary>
        /// Gets the number of modified norvivo records.
        /// </summary>
        public int VtChangedCount { get { return _vtChangedCount; } }

        /// <summary>
        /// Gets the number of deleted norvivo records.
        /// </summary>
        public int VtDeletedCount { get { return _vtDeletedCount; } }

        /// <summary>
        /// Gets the maximum modified time for outlook records.
        /// </summary>
        public long OlMaxModifiedTime { get { return _olMaxModifiedTime; } }

        /// <summary>
        /// Gets the maximum modified time for norvivo records.
        /// </summary>
        public long VtMaxModifiedTime { get { return _vtMaxModifiedTime; } }

        /// <summary>
        /// Gets the current outlook synchronization time.
        /// </summary>
        public DateTime CurrOlSyncTime { get { return _currOlSyncTime; } }

        /// <summary>
        /// Gets the current norvivo synchroniztion time.
        /// </summary>
        public long CurrVtSyncTime { get { return _currVtSyncTime; } }

        /// <summary>
        /// Gets the information of currently deleting outlook item.
        /// </summary>
        public static string CurrentOlDeletedItem { get { return _currentOlDeletedItem; } }

        /// <summary>
        /// Gets the outlook records which are changed
        /// </summary>
        public List<OutlookBaseModel> OutlookRecords { get { return outlookSyncRecords; } }

        /// <summary>
        /// Gets norvivo records which are changed
        /// </summary>
        public List<OutlookBaseModel> NorvivoRecords { get { return norvivoSyncRecords; } }

        /// <summary>
        /// Sync Key used to synchrnoize the data
        /// </summary>
        public string SyncKey { get { return _serverSyncKey; } set { _serverSyncKey = value; } }

        /// <summary>
        /// Raw server response of the last pull, or the merged pages after getAllSyncRecords; it
        /// stays an empty table when the user does not pull from the server.
        /// </summary>
        public Hashtable NorvivoServerResult { get { return norvivoServerResult; } }

        /// <summary>
        /// To stop current synchronization process
        /// </summary>
        public bool StopSync { get { return _stopSync; } set { _stopSync = value; } }

        /// <summary>
        /// Action to get the records which needs to be synchronized.
        /// </summary>
        public void getSyncRecords()
        {
            // Both sides must be read before checkUpdateDeleteCombination and
            // checkConflictResolution, because those compare the two record sets. Any exception
            // closes the current progress window, is logged and is rethrown.
            try
            {
                // Cleared at the start so that a stop left over from an earlier pass does not end
                // this one.
                StopSync = false;

                // Read before any records, since getOutlookSyncRecords uses its create, update and
                // delete flags for every item.
                syncModuleDescription = outlookUtils.getModuleInstance(SyncModule);

                if (StopSync) return;

                LogManager.writeToDebug("getting outlook sync records");
                getOutlookSyncRecords();
                LogManager.writeToDebug("Successfully recieved outlook records");
                // A stop during the Outlook pass returns before the server is contacted and before
                // any clash check runs.
                if (StopSync) return;

                LogManager.writeToDebug("getting norvivo sync records");
                // No stop check follows this call, so the clash and conflict checks still run
                // after a stop while the server was being read.
                getNorvivoSyncRecords();
                LogManager.writeToDebug("Successfully recieved norvivo records");
                //if syncing data has same entries for update and delete then resolve combination
                checkUpdateDeleteCombination();

                //To handle conflict resolution...
                checkConflictResolution();

            }
            catch (Exception e)
            {
                LogManager.writeToDebug("getsyncrecords");
                LogManager.writeToDebug(e.Message);
                LogManager.writeToDebug(e.StackTrace);
                // Null before any step has opened a window.
                if (progressViewer != null)
                    progressViewer.Close();
                throw e;
            }
        }

        /// <summary>
        /// Outlook deletions keyed by OutlookEntryId; also used to skip a deleted id that is
        /// already listed.
        /// </summary>
        private Dictionary<string, OutlookBaseModel> olDeletedItemIds = new Dictionary<string, OutlookBaseModel>();
        /// <summary>
        /// Outlook changes that passed filterOutlookRecords, keyed by OutlookEntryId;
        /// Dictionary.Add throws if the same id comes twice.
        /// </summary>
        private Dictionary<string, OutlookBaseModel> olChangedItemIds = new Dictionary<string, OutlookBaseModel>();
        /// <summary>
        /// Server updates keyed by the Outlook id the server returned with them; rebuilt by every
        /// prepeareNorvivoSyncRecords call.
        /// </summary>
        private Dictionary<string, OutlookBaseModel> vtChangedItemIds = new Dictionary<string, OutlookBaseModel>();
        /// <summary>
        /// Server deletions keyed by Outlook id; rebuilt together with vtChangedItemIds.
        /// </summary>
        private Dictionary<string, OutlookBaseModel> vtDeletedItemIds = new Dictionary<string, OutlookBaseModel>();

        /// <summary>
        /// Action to get the outlook records which needs to be synchronized.
        /// </summary>
        public void getOutlookSyncRecords()
        {
            DateTime olMaxModifiedTime = new DateTime();
            // Counts restart at zero on each call, while outlookSyncRecords itself is appended to
            // and not cleared here.
            _olChangedCount = _olDeletedCount = 0;

            UserModel currentUser = UserModel.getcurrentUserInfo();

            string folderEntryId = outlookUtils.getSyncFolderEntryId(SyncModule);

            // The stored time is converted to local time before it is compared with the item times
            // below and used as the starting maximum.
            DateTime olLastsyncTime = outlookUtils.getLastSyncTime(currentUser.UserId, currentUser.VtUserName, folderEntryId).ToLocalTime();
            // A stored value of DateTime.MinValue marks the first sync of this folder. That skips
            // reading deletions here and later makes clearOlStoredDeletedItemsInfo clear every
            // stored deletion.
            if (olLastsyncTime == DateTime.MinValue)
                initialSync = true;
            else
                initialSync = false;
            // The running maximum starts at the stored time, so when no item is newer it stays
            // there.
            olMaxModifiedTime = olLastsyncTime;

            prevOlSyncTime = olLastsyncTime;
            _currOlSyncTime = olLastsyncTime;

            // Outlook is read only when the user syncs Outlook to the server or both ways.
            // Otherwise the counts stay zero, nothing is added, and _olMaxModifiedTime keeps its
            // earlier value.
            if (currentUser.outlookToNorvivo || currentUser.bothWay)
            {
                Outlook.Items changedOlItems = outlookUtils.getOutlookSyncRecords(SyncModule, olLastsyncTime);
                // The second argument false means ascending order, so items are visited from the
                // oldest modification to the newest.
                changedOlItems.Sort("[LastModificationTime]", false);

                // The bar runs over the item count. Outlook collections are indexed from 1, which
                // is why the loop runs from 1 to Count inclusive.
                progressViewer = new ProgressStatus(ProgressBarStyle.Continuous, 0, changedOlItems.Count,0);
                progressViewer.Message = LanguageTranslator.getTranslatedString("SYNC_STATUS_READ_OL_DATA");
                progressViewer.Show();

                //get all changed and new records from outlook
                for (int i = 1; i <= changedOlItems.Count; i++)
                {
                    progressViewer.Message = LanguageTranslator.getTranslatedString("SYNC_STATUS_READ_OL_ITEM") + " " + i.ToString();
                    progressViewer.BringToFront();

                    OutlookBaseModel currentOlModel = null;

                    try
                    {
                        // A failure building the model closes the window before rethrowing, since
                        // no outer handler in this method would do so.
                        currentOlModel = ModelFactory.getOutlookModel(SyncModule, changedOlItems[i]);
                    }
                    catch (Exception e)
                    {
                        progressViewer.Close();
                        throw e;
                    }
                    // Times are compared as text in Config.dateComparisionTimeFormat, so only the
                    // parts that format shows take part; the greater text becomes the new maximum.
                    if (String.Compare(currentOlModel.LastModifiedTime.ToString(Config.dateComparisionTimeFormat), olMaxModifiedTime.ToString(Config.dateComparisionTimeFormat)) > 0)
                        olMaxModifiedTime = currentOlModel.LastModifiedTime;

                    // Only items strictly after the stored sync time are taken; an item whose
                    // formatted time equals it is skipped.
                    if (String.Compare(currentOlModel.LastModifiedTime.ToString(Config.dateComparisionTimeFormat), olLastsyncTime.ToString(Config.dateComparisionTimeFormat)) > 0)
                    {
                        currentOlModel.Mode = "changed";

                        // Called for setWsValues, which fills NorvivoWsValues for the later push
                        // to the server.
                        getRecordDetails(currentOlModel);

                        currentOlModel.CreateIgnored = !syncModuleDescription.Creatable;
                        currentOlModel.UpdateIgnored = !syncModuleDescription.Updatable;
                        // OperationIgnored is set when either create or update is not allowed for
                        // the module. A module that allows create but not update therefore ignores
                        // every changed item.
                        currentOlModel.OperationIgnored = currentOlModel.CreateIgnored || currentOlModel.UpdateIgnored;

                        // filterOutlookRecords compares UTC ticks with the stored mapping time. An
                        // item whose mapping time is not older is dropped, for example one whose
                        // last change was the write recorded by putOutlookRecords.
                        if(filterOutlookRecords(currentOlModel.OutlookEntryId, currentOlModel.LastModifiedTime.ToUniversalTime().Ticks))
                        {
                            olChangedItemIds.Add(currentOlModel.OutlookEntryId, currentOlModel);
                            outlookSyncRecords.Add(currentOlModel);
                            _olChangedCount++;
                        }
                    }

                    // A stop returns before deletions are read and before _olMaxModifiedTime is
                    // assigned.
                    if (progressViewer.StopSync)
                    {
                        StopSync = true;
                        progressViewer.Close();
                        return;
                    }

                    progressViewer.Value = i;
                    // DoEvents lets the progress window repaint and lets its stop button register
                    // while this loop runs.
                    System.Windows.Forms.Application.DoEvents();
                }

                //get all deleted records for this particular user.
                //not required if this is the first sync
                if (!initialSync && !StopSync)
                {
                    ArrayList deletedOlItems = outlookUtils.getDeletedItems(currentUser.UserId, folderEntryId);

                    for (int i = 0; i < deletedOlItems.Count; i++)
                    {
                        Hashtable row = (Hashtable)deletedOlItems[i];
                        OutlookBaseModel outlookModel = ModelFactory.getOutlookModel(SyncModule);

                            // Ids already in olDeletedItemIds are skipped. That dictionary is not
                            // cleared in this class, so an id listed by an earlier call on this
                            // instance is skipped too.
                            if (!olDeletedItemIds.ContainsKey((string)row["olitementryid"]))
                            {
                                // The stored modification time is a tick count held as text.
                                DateTime lastModifiedTime = new DateTime(Convert.ToInt64((string)row["lastmodificationtime"]));
                                if (String.Compare(lastModifiedTime.ToString(Config.dateComparisionTimeFormat), olMaxModifiedTime.ToString(Config.dateComparisionTimeFormat)) > 0)
                                    olMaxModifiedTime = lastModifiedTime;

                                outlookModel.setOutlookId((string)row["olitementryid"]);

                                outlookModel.Mode = "delete";
                                // A deletion is ignored when the module is not deletable, but such
                                // a row is still listed and counted.
                                outlookModel.DeleteIgnored = !syncModuleDescription.Deletable;
                                outlookModel.OperationIgnored = outlookModel.DeleteIgnored;

                                outlookSyncRecords.Add(outlookModel);
                                olDeletedItemIds.Add(outlookModel.OutlookEntryId, outlookModel);
                                _olDeletedCount++;
                                // The stop check sits inside the new-id branch, so it is reached
                                // only after a row was added.
                                if (progressViewer.StopSync)
                                {
                                    StopSync = true;
                                    progressViewer.Close();
                                    return;
                                }
                            }
                    }
                }
                progressViewer.Close();
                // Stored as ticks, and only after both the change loop and the deletion loop
                // completed.
                _olMaxModifiedTime = olMaxModifiedTime.Ticks;
            }
        }

        /// <summary>
        /// Action to get the norvivo records which needs to be synchronized
        /// </summary>
        public void getNorvivoSyncRecords()
        {
            // The bar is fixed at 50 of 100 because the server call reports no progress of its
            // own.
            progressViewer = new ProgressStatus(ProgressBarStyle.Continuous, 0, 100, 50);
            progressViewer.Message = LanguageTranslator.getTranslatedString("SYNC_STATUS_READ_VT_DATA");
            progressViewer.Show();
            System.Windows.Forms.Application.DoEvents();
            UserModel currentUserModel = UserModel.getcurrentUserInfo();
            string folderEntryId = outlookUtils.getSyncFolderEntryId(SyncModule);
            string vtLastsyncTime = outlookUtils.getNorvivoLastSyncTime(currentUserModel.UserId, currentUserModel.VtUserName, folderEntryId);
            // The stored server time is text. It is parsed into prevVtSyncTime here and also sent
            // unchanged as the lower bound of the request.
            prevVtSyncTime = Convert.ToInt64(vtLastsyncTime);

            // The key is read before the direction check, so updateNorvivoSyncTime can store it
            // even when nothing is pulled.
            SyncKey = outlookUtils.getNorvivoSyncKey(currentUserModel.UserId, currentUserModel.VtUserName, folderEntryId, true);

            Hashtable serverResult = new Hashtable();
            // With no pull direction, norvivoServerResult and norvivoSyncRecords keep their
            // earlier contents and only the window is closed.
            if (currentUserModel.norvivoToOutlook || currentUserModel.bothWay)
            {
                try
                {
                    if (progressViewer.StopSync)
                    {
                        StopSync = true;
                        progressViewer.Close();
                        return;
                    }
                    LogManager.writeToDebug("connecting server");
                    // getAllSyncRecords passes false for the same argument when it asks for the
                    // follow-up pages.
                    serverResult = serverConnector.getSyncRecords(SyncModule, vtLastsyncTime, SyncKey, true);
                    LogManager.writeToDebug("response from servver recieved");
                    if (progressViewer.StopSync)
                    {
                        StopSync = true;
                        progressViewer.Close();
                        return;
                    }
                }
                catch (Exception e)
                {
                    LogManager.writeToDebug("getNorvivoSyncRecords");
                    LogManager.writeToDebug(e.Message);
                    // On the server error WSAPP04 a new sync key is registered and the request is
                    // retried once. A second failure is not caught. The new key stays in SyncKey,
                    // and updateNorvivoSyncTime stores it on either branch.
                    if (e.Message == "WSAPP04")
                    {
                        SyncKey = serverConnector.registerApplicationForSync();
                        serverResult = serverConnector.getSyncRecords(SyncModule, vtLastsyncTime, SyncKey, true);

                    }else
                        throw e;
                }
                // Stored before parsing, so NorvivoServerResult exposes the raw response even when
                // a stop follows.
                norvivoServerResult = serverResult;
                if (progressViewer.StopSync)
                {
                    StopSync = true;
                    progressViewer.Close();
                    return;
                }

                // Builds norvivoSyncRecords and the server-side id dictionaries from the response.
                prepeareNorvivoSyncRecords(norvivoServerResult);
                if (progressViewer.StopSync)
                {
                    StopSync = true;
                    progressViewer.Close();
                    return;
                }                
            }
            progressViewer.Close();
        }

        /// <summary>
        /// Deferred LINQ query over two id snapshots taken in checkUpdateDeleteCombination; each
        /// foreach over it recomputes the same set from those snapshots. It is null until that
        /// method has run.
        /// </summary>
        IEnumerable deleteCommonIds;

        /// <summary>
        /// Function to gather all norvivo records if the synchronized timestamp is initial timestamp
        /// </summary>
        /// <param name="intialSyncRecords">Sync records sent by the norvivo Server</param>
        /// <param name="lastSyncTime">Last synchronized time</param>
        public void getAllSyncRecords(Hashtable intialSyncRecords, long lastSyncTime)
        {
            try
            {
                progressViewer = new ProgressStatus(ProgressBarStyle.Continuous, 0, 100, 50);
                progressViewer.Message = LanguageTranslator.getTranslatedString("SYNC_STATUS_READ_ALL_VT_DATA");
                progressViewer.Show();
                System.Windows.Forms.Application.DoEvents();

                UserModel currentUserModel = UserModel.getcurrentUserInfo();
                string folderEntryId = outlookUtils.getSyncFolderEntryId(SyncModule);

                // A missing or non-bool "more" entry throws here and ends in the catch below, with
                // norvivoServerResult left unchanged.
                bool more = (bool)intialSyncRecords["more"];
                bool notStopped = true;

                // The key is read from storage rather than taken from the SyncKey property.
                string syncKey = outlookUtils.getNorvivoSyncKey(currentUserModel.UserId, currentUserModel.VtUserName, folderEntryId, true);

                Hashtable allNorvivoSyncRecords = intialSyncRecords;
                int count = 0;
                string progressText = " ";

                // Pages are fetched until the server reports no more or the user stops. Each
                // request starts from the previous page's lastModifiedTime. Any exception is
                // logged and swallowed, leaving norvivoServerResult as it was.
                while (more && notStopped)
                {
                    // Each follow-up request starts from lastSyncTime, which the loop advances
                    // from the latest merged page.
                    Hashtable moreNorvivoSyncRecords = serverConnector.getSyncRecords(SyncModule, lastSyncTime.ToString(), syncKey, false);
                    allNorvivoSyncRecords = mergeTwoServerResults(allNorvivoSyncRecords, moreNorvivoSyncRecords);
                    // Shows a running total, for example 1000 created, 200 updated and 5 deleted
                    // after merging gives 1205.
                    count = ((ArrayList)allNorvivoSyncRecords["created"]).Count + ((ArrayList)allNorvivoSyncRecords["updated"]).Count + ((ArrayList)allNorvivoSyncRecords["deleted"]).Count;
                    progressText = LanguageTranslator.getTranslatedString("SYNC_STATUS_GOT_MESSAGE") + " " + count + " " + LanguageTranslator.getTranslatedString("SYNC_STATUS_RECORD_MESSAGE");
                    progressViewer.Message = progressText;
                    System.Windows.Forms.Application.DoEvents();

                    more = (bool)allNorvivoSyncRecords["more"];
                    lastSyncTime = Convert.ToInt64(allNorvivoSyncRecords["lastModifiedTime"]);
                    // The stop flag is read once per page, so a stop takes effect only after the
                    // current request returns.
                    notStopped = !progressViewer.StopSync;
                }
                norvivoServerResult = allNorvivoSyncRecords;
                // The merged pages are parsed as one response, replacing what
                // prepeareNorvivoSyncRecords built from the first page.
                prepeareNorvivoSyncRecords(norvivoServerResult);
                // prepeareNorvivoSyncRecords replaces the server-side id sets, so the
                // update/delete combination is checked again against them.
                checkUpdateDeleteCombination();
                progressViewer.Close();
            }
            catch (Exception e)
            {
                LogManager.writeToDebug("getAllSyncRecords");
                LogManager.writeToDebug(e.Message);
                LogManager.writeToDebug(e.StackTrace);
                // The window is closed here because the exception is not rethrown.
                progressViewer.Close();
            }
        }
        
        /// <summary>
        /// Action to process the sync records
        /// </summary>
        /// <param name="syncRecords"></param>
        public void prepeareNorvivoSyncRecords(Hashtable syncRecords)
        {
            try
            {
                ArrayList createdItems = (ArrayList)syncRecords["created"];
                ArrayList modifiedItems = (ArrayList)syncRecords["updated"];
                ArrayList deletedItems = (ArrayList)syncRecords["deleted"];
                // The response must carry created, updated and deleted lists and lastModifiedTime.
                // A missing list throws at Count and lands in the catch below.
                long lastModifiedTime = Convert.ToInt64(syncRecords["lastModifiedTime"]);

                // The sets are reset on every call, so a second call replaces the earlier server
                // records instead of adding to them. Exceptions are logged and swallowed, which
                // can leave the lists partly filled; the server time then stays where it was, so
                // the records left out come again next run.
                vtChangedItemIds = new Dictionary<string, OutlookBaseModel>();
                vtDeletedItemIds = new Dictionary<string, OutlookBaseModel>();

                // Counts are taken from the raw lists before any record is built;
                // checkConflictResolution later lowers them for each losing record.
                _vtChangedCount = createdItems.Count + modifiedItems.Count;
                _vtDeletedCount = deletedItems.Count;
                _vtMaxModifiedTime = lastModifiedTime;
                // Reset to the stored time; putOutlookRecords moves it forward only after a write
                // pass that is not stopped.
                _currVtSyncTime = prevVtSyncTime;

                // A new list, so records from an earlier call are dropped rather than added to.
                norvivoSyncRecords = new List<OutlookBaseModel>();
                for (int i = 0; i < createdItems.Count; i++)
                {
                    // Created records get their ServerId from "_id" but no Outlook id, and they
                    // are not put in vtChangedItemIds, so they take no part in the update/delete
                    // clash checks.
                    OutlookBaseModel currentSyncModel = ModelFactory.getNorvivoModel(SyncModule, (Hashtable)createdItems[i]);
                    currentSyncModel.ServerId = (string)((Hashtable)createdItems[i])["_id"];
                    currentSyncModel.ServerModifiedTime = Convert.ToDateTime((string)((Hashtable)createdItems[i])["_modifiedtime"]);
                    currentSyncModel.Mode = "create";
                    getRecordDetails(currentSyncModel);
                    norvivoSyncRecords.Add(currentSyncModel);
                }

                for (int i = 0; i < modifiedItems.Count; i++)
                {
                    OutlookBaseModel currentSyncModel = ModelFactory.getNorvivoModel(SyncModule, (Hashtable)modifiedItems[i]);
                    // Updated records carry the Outlook entry id of their item in "id".
                    currentSyncModel.setOutlookId((string)((Hashtable)modifiedItems[i])["id"]);
                    currentSyncModel.ServerModifiedTime = Convert.ToDateTime((string)((Hashtable)modifiedItems[i])["_modifiedtime"]);
                    currentSyncModel.Mode = "update";
                    getRecordDetails(currentSyncModel);
                    norvivoSyncRecords.Add(currentSyncModel);
                    // A repeated id keeps its first record in the dictionary, while every record
                    // stays in norvivoSyncRecords.
                    if(!vtChangedItemIds.ContainsKey(currentSyncModel.OutlookEntryId))
                        vtChangedItemIds.Add(currentSyncModel.OutlookEntryId, currentSyncModel);
                }

                for (int i = 0; i < deletedItems.Count; i++)
                {
                    OutlookBaseModel currentSyncModel = ModelFactory.getNorvivoModel(SyncModule);
                    // The deleted list holds bare id strings, not tables, so these models carry
                    // nothing but the id and mode.
                    currentSyncModel.setOutlookId((string)deletedItems[i]);
                    currentSyncModel.Mode = "delete";
                    norvivoSyncRecords.Add(currentSyncModel);
                    if (!vtDeletedItemIds.ContainsKey(currentSyncModel.OutlookEntryId))
                        vtDeletedItemIds.Add(currentSyncModel.OutlookEntryId, currentSyncModel);
                }
            }
            catch (Exception e)
            {
                LogManager.writeToDebug(e.Message);
                LogManager.writeToDebug(e.StackTrace);
                // Sets the maximum back so that putOutlookRecords can only store the previous
                // server time after this failure.
                _vtMaxModifiedTime = prevVtSyncTime;
            }
        }

        /// <summary>
        /// Merge two server transaction results
        /// </summary>
        /// <param name="currentSyncRecords">Processed Sync Records</param>
        /// <param name="nextSyncRecords">newly obtained sync records</param>
        /// <returns>Merged Result</returns>
        public Hashtable mergeTwoServerResults(Hashtable currentSyncRecords, Hashtable nextSyncRecords)
        {
            // The newer page's lists are reused and grown in place, with the older records
            // appended after the newer ones. For example, current with 3 created and next with 2
            // gives 5 created, the 2 new ones first.
            ArrayList nextCreatedItems = (ArrayList)nextSyncRecords["created"];
            ArrayList nextModifiedItems = (ArrayList)nextSyncRecords["updated"];
            ArrayList nextDeletedItems = (ArrayList)nextSyncRecords["deleted"];

            ArrayList currentCreatedItems = (ArrayList)currentSyncRecords["created"];
            ArrayList currentModifiedItems = (ArrayList)currentSyncRecords["updated"];
            ArrayList currentDeletedItems = (ArrayList)currentSyncRecords["deleted"];

            nextCreatedItems.AddRange(currentCreatedItems);
            nextModifiedItems.AddRange(currentModifiedItems);
            nextDeletedItems.AddRange(currentDeletedItems);

            // lastModifiedTime and "more" come from the newer page only, so the loop in
            // getAllSyncRecords continues from that page.
            return new Hashtable()
                {
                    {
                        "created",nextCreatedItems
                    },
                    {
                        "updated",nextModifiedItems
                    },
                    {
                        "deleted",nextDeletedItems
                    },
                    {
                        "lastModifiedTime",nextSyncRecords["lastModifiedTime"]
                    },
                    {
                        "more",nextSyncRecords["more"]
                    }
                };
        }

        /// <summary>
        /// Action to put the syncrecords
        /// </summary>
        /// <param name="acceptNorvivoChanges">whether to accept the norvivo changes</param>
        /// <param name="acceptOutlookChanges">whether to accept the outlook changes</param>
        /// <param name="acceptBothChanges">whether to accept both the modifications</param>
        public void putSyncRecords(bool acceptNorvivoChanges, bool acceptOutlookChanges, bool acceptBothChanges)
        {
            try
            {
                LogManager.writeToLog("Writting the records");

                // Operator | binds tighter than &&, so this reads !StopSync &&
                // (acceptOutlookChanges | acceptBothChanges). Outlook changes go to the server
                // first, because putNorvivoRecords raises _currOlSyncTime and putOutlookRecords
                // then starts from it.
                if (!StopSync && acceptOutlookChanges | acceptBothChanges)
                {
                    putNorvivoRecords();
                    LogManager.writeToLog("Successfully sending norvivo records");
                }
                // Server changes are written into Outlook second, and only if no stop happened
                // during the push above.
                if (!StopSync && acceptNorvivoChanges | acceptBothChanges)
                {
                    putOutlookRecords();
                    LogManager.writeToLog("Successfully sending outlook records");

                }
                // Times are stored even after a stop; in that case the put methods have already
                // kept or lowered the times they set.
                UpdateSyncTimes(acceptNorvivoChanges, acceptOutlookChanges, acceptBothChanges);
                LogManager.writeToLog("Updating the synchronization times");
                // Runs last, after putSyncRecordsInBatch and checkUpdateDeleteCombination have
                // finished filling replicatedDeletedIds.
                clearOlStoredDeletedItemsInfo();
                 
            }
            catch (Exception e)
            {
                LogManager.writeToDebug(e.Message);
                LogManager.writeToDebug(e.StackTrace);
                if (progressViewer != null)
                    progressViewer.Close();
                throw e;
            }
        }

        /// <summary>
        /// Action to put the outlook records
        /// </summary>
        public void putOutlookRecords()
        {

            // The bar runs over all server records, including those that are skipped.
            progressViewer = new ProgressStatus(ProgressBarStyle.Blocks, 0, norvivoSyncRecords.Count,0);
            progressViewer.Message = LanguageTranslator.getTranslatedString("SYNC_STATUS_WRITE_OL_DATA");
            progressViewer.Show();
            progressViewer.BringToFront();
            System.Windows.Forms.Application.DoEvents();

            // Starts from CurrOlSyncTime, which putSyncRecordsInBatch may already have raised
            // earlier in the same pass.
            DateTime olMaxModifiedTime = CurrOlSyncTime;

            ArrayList updateItems = new ArrayList();
            // now Replicate fresh records here.
            for(int i=0; i<norvivoSyncRecords.Count;i++)
            {
                progressViewer.Value = i + 1;
                OutlookBaseModel currentOlRecord = norvivoSyncRecords[i];              
                {
                    // Records flagged for missing mandatory fields or for an ignored operation are
                    // skipped, so they get no mapping row and are not sent in the map batch.
                    if (!currentOlRecord.MandatoryIgnored && !currentOlRecord.OperationIgnored)
                    {
                        // Set true here and false in putNorvivoRecords before the same
                        // triggerOperation call.
                        currentOlRecord.LocalOpearation = true;

                        // The id is published through CurrentOlDeletedItem before the delete runs.
                        if (currentOlRecord.Mode == "delete")
                            _currentOlDeletedItem = currentOlRecord.OutlookEntryId;

                        progressViewer.Message = LanguageTranslator.getTranslatedString("SYNC_STATUS_WRITE_OL_ITEM") + " " + (i + 1) + "/" + norvivoSyncRecords.Count;
                        System.Windows.Forms.Application.DoEvents();
                        currentOlRecord.triggerOperation();
                        // After the write, the item's LastModifiedTime feeds the new Outlook sync
                        // time.
                        if (String.Compare(currentOlRecord.LastModifiedTime.ToString(Config.dateComparisionTimeFormat), olMaxModifiedTime.ToString(Config.dateComparisionTimeFormat)) > 0)
                            olMaxModifiedTime = currentOlRecord.LastModifiedTime;

                        // A duplicate paired by checkConflictResolution arrives with Mode "update"
                        // and becomes a create here, so a mapping row with the server id is
                        // inserted. Example: update with Duplicate true gives one insert, and the
                        // update branch below is skipped; update with Duplicate false gives one
                        // mapping update.
                        if (currentOlRecord.Mode == "create" ||
                            currentOlRecord.Duplicate)
                        {
                            currentOlRecord.Mode = "create";
                            Hashtable syncResult = new Hashtable();
                            Hashtable result = new Hashtable();
                            result.Add("serverid", currentOlRecord.ServerId);
                            // The server gets the Outlook time as UTC text, while the mapping row
                            // stores UTC ticks of the same time, which filterOutlookRecords
                            // compares on the next pass.
                            result.Add("modifiedtime", currentOlRecord.LastModifiedTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));
                            result.Add("_modifiedtime", currentOlRecord.ServerModifiedTime.ToString(Config.dateComparisionTimeFormat));
                            syncResult.Add("clientid", currentOlRecord.OutlookEntryId);
                            syncResult.Add("mode", currentOlRecord.Mode);
                            syncResult.Add("values", result);
                            updateItems.Add(syncResult);

                            Hashtable mappingRow = new Hashtable();
                            mappingRow.Add("serverid", currentOlRecord.ServerId);
                            mappingRow.Add("clientid", currentOlRecord.OutlookEntryId);
                            mappingRow.Add("modifiedtime", currentOlRecord.LastModifiedTime.ToUniversalTime().Ticks);
                            mappingRow.Add("_modifiedtime", currentOlRecord.ServerModifiedTime.Ticks);
                            outlookUtils.insertSyncRecordDetails(mappingRow);
                        }
                        if (currentOlRecord.Mode == "update" && !currentOlRecord.Duplicate)
                        {
                            Hashtable syncResult = new Hashtable();
                            Hashtable result = new Hashtable();
                            result.Add("serverid", currentOlRecord.ServerId);
                            result.Add("modifiedtime", currentOlRecord.LastModifiedTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));
                            result.Add("_modifiedtime", currentOlRecord.ServerModifiedTime.ToString(Config.dateComparisionTimeFormat));
                            syncResult.Add("clientid", currentOlRecord.OutlookEntryId);
                            syncResult.Add("mode", currentOlRecord.Mode);
                            syncResult.Add("values", result);
                            updateItems.Add(syncResult);

                            Hashtable mappingRow = new Hashtable();
                            mappingRow.Add("clientid", currentOlRecord.OutlookEntryId);
                            mappingRow.Add("modifiedtime", currentOlRecord.LastModifiedTime.ToUniversalTime().Ticks);
                            mappingRow.Add("_modifiedtime", currentOlRecord.ServerModifiedTime.Ticks);
                            outlookUtils.updateSyncRecordDetails(mappingRow);
                        }

                        // Deletions are mapped with a client id and mode only, and their local
                        // mapping row is removed.
                        if (currentOlRecord.Mode == "delete")
                        {
                            Hashtable syncResult = new Hashtable();
                            syncResult.Add("clientid", currentOlRecord.OutlookEntryId);
                            syncResult.Add("mode", currentOlRecord.Mode);
                            updateItems.Add(syncResult);

                            Hashtable mappingRow = new Hashtable();
                            mappingRow.Add("clientid", currentOlRecord.OutlookEntryId);
                            outlookUtils.deleteSyncRecordDetails(mappingRow);
                        }
                        outlookReplicatedRecords.Add(currentOlRecord);
                        // A stop breaks after the current record; records already handled are
                        // still mapped on the server below.
                        if (progressViewer.StopSync)
                        {
                            StopSync = true;
                            progressViewer.Close();
                            break;
                        }                        
                    }
                }                
            }

            
            // including the conflict records which are deleted in norvivo...
            if (deleteCommonIds != null)
            {
                // Ids deleted on both sides are sent as rows carrying only a client id, with no
                // mode and no values.
                foreach (string clientId in deleteCommonIds)
                {
                    Hashtable syncResult = new Hashtable();
                    syncResult.Add("clientid", clientId);
                    updateItems.Add(syncResult);
                }
            }

            // After a stop the previous server time is kept, so the same server changes are pulled
            // again on the next pass.
            if (StopSync)
                _currVtSyncTime = prevVtSyncTime;
            else
                _currVtSyncTime = VtMaxModifiedTime;

            // The mapping rows are sent in batches of numOfMapRecordsPerBatch, 1000 by default.
            if(updateItems.Count > 0)
                serverConnector.mapSyncRecordsInBatch(updateItems, SyncKey, numOfMapRecordsPerBatch);
            // Assigned even after a stop, so it covers the items written before the stop.
            _currOlSyncTime = olMaxModifiedTime;

            progressViewer.Close();
        }

        /// <summary>
        /// Action to put the norvivo records
        /// </summary>
        public void putNorvivoRecords()
        {
            // The bar runs over all Outlook records, but its value advances only for records that
            // are pushed.
            progressViewer = new ProgressStatus(ProgressBarStyle.Blocks, 0, outlookSyncRecords.Count,0);
            progressViewer.Message = LanguageTranslator.getTranslatedString("SYNC_STATUS_WRITE_VT_DATA");
            progressViewer.Show();
            progressViewer.BringToFront();
            System.Windows.Forms.Application.DoEvents();
            ArrayList allValues = new ArrayList();
            
            for (int i = 0; i < outlookSyncRecords.Count; i++)
            {
                OutlookBaseModel currentOlModel = outlookSyncRecords[i];
                // Skipped records are neither pushed nor added to norvivoReplicatedRecords.
                if (!currentOlModel.MandatoryIgnored && !currentOlModel.OperationIgnored)
                {
                    progressViewer.Value = i + 1;
                    currentOlModel.LocalOpearation = false;

                    currentOlModel.triggerOperation();


                    // The row sent is NorvivoWsValues as it stands after triggerOperation;
                    // setWsValues first filled it in getRecordDetails.
                    allValues.Add(currentOlModel.NorvivoWsValues);
                    norvivoReplicatedRecords.Add(currentOlModel);
                    // A stop returns before the batch push below, so nothing from this pass
                    // reaches the server and _currOlSyncTime keeps its value.
                    if (progressViewer.StopSync)
                    {
                        StopSync = true;
                        progressViewer.Close();
                        return;
                    }
                }
                
            }
            // The batch size comes from Config.numOfRecordsFromOltoVt; with no rows the push, and
            // its time update, are skipped.
            if(allValues.Count>0)
                putSyncRecordsInBatch(allValues, SyncKey, Config.numOfRecordsFromOltoVt);
            
            progressViewer.Value = outlookSyncRecords.Count;
            progressViewer.Close();
            
        }

        /// <summary>
        /// Action to check update and delete combination
        /// If update is in outlook and delete is done is norvivo... outlook delete operation will be ignored..
        /// </summary>
        public void checkUpdateDeleteCombination()
        {
            // Keys are copied into lists, so the intersections below work on fixed snapshots.
            List<string> olChangedIds = olChangedItemIds.Keys.ToList();

            List<string> olDeletedIds = olDeletedItemIds.Keys.ToList();

            List<string> vtChangedIds = vtChangedItemIds.Keys.ToList();

            List<string> vtDeletedIds = vtDeletedItemIds.Keys.ToList();

            // An item changed in Outlook and deleted on the server: the Outlook change is ignored.
            var update = olChangedIds.Intersect(vtDeletedIds);

            foreach (string updateId in update)
            {
                olChangedItemIds[updateId].OperationIgnored = true;
            }

            // An item changed on the server and deleted in Outlook: the server change is ignored.
            var delete = vtChangedIds.Intersect(olDeletedIds);

            foreach (string deleteId in delete)
            {
                vtChangedItemIds[deleteId].OperationIgnored = true;
            }
            
            // Deleted on both sides: both deletions are ignored, and the id goes to
            // replicatedDeletedIds so its stored deletion record is cleared. Example: Outlook
            // deleted {a, b} and the server deleted {b, c} gives {b}.
            deleteCommonIds = vtDeletedIds.Intersect(olDeletedIds);

            foreach (string deleteId in deleteCommonIds)
            {
                OutlookBaseModel olDeleteModel = olDeletedItemIds[deleteId];
                OutlookBaseModel vtDeleteModel = vtDeletedItemIds[deleteId];
                olDeleteModel.OperationIgnored = true;
                vtDeleteModel.OperationIgnored = true;
                replicatedDeletedIds.Add(deleteId);
            }
            
        }

        /// <summary>
        /// Action to update last syncronize times in both outlook and norvivo
        /// </summary>
        /// <param name="acceptNorvivoChanges">whether to accept norvivo changes</param>
        /// <param name="acceptOutlookChanges">whether to accept outlook changes</param>
        /// <param name="acceptBothChanges">whether to accept both the changes</param>
        public void UpdateSyncTimes(bool acceptNorvivoChanges,bool acceptOutlookChanges,bool acceptBothChanges)
        {
            
            // The module description is fetched again. The Outlook time is stored only for modules
            // that allow both create and update, so for other modules the same Outlook items are
            // read again on the next pass.
            NorvivoModuleDescription moduleDesc = outlookUtils.getModuleInstance(SyncModule);

            if (moduleDesc.Creatable && moduleDesc.Updatable)
                updateOutlookSyncTime(acceptOutlookChanges, acceptBothChanges);

            // Always called; it stores either the time and the key, or only the key.
            updateNorvivoSyncTime(acceptNorvivoChanges, acceptBothChanges);
            
        }

        /// <summary>
        /// Action to update outlook last sync time
        /// </summary>
        /// <param name="acceptOutlookChanges">whether to accept only outlook sync</param>
        /// <param name="acceptBothChanges">whether to accept both norvivo and outlook syncing</param>
        public void updateOutlookSyncTime(bool acceptOutlookChanges, bool acceptBothChanges)
        {
            
            // The Outlook time is stored only when Outlook changes were accepted, since only then
            // were they pushed.
            if (acceptOutlookChanges |acceptBothChanges)
            {
                UserModel currentUserModel = UserModel.getcurrentUserInfo();
                string folderEntryId = outlookUtils.getSyncFolderEntryId(SyncModule);
                outlookUtils.updateLastSyncTime(currentUserModel.UserId, currentUserModel.VtUserName, folderEntryId, CurrOlSyncTime);
            }
        }

        /// <summary>
        /// Stores the server time together with SyncKey when server changes were accepted.
        /// Otherwise it stores only SyncKey, so a key renewed after WSAPP04 is kept while the old
        /// server time stays.
        /// </summary>
        public void updateNorvivoSyncTime(bool acceptNorvivoChanges, bool acceptBothChanges)
        {
            UserModel currentUserModel = UserModel.getcurrentUserInfo();
            string folderEntryId = outlookUtils.getSyncFolderEntryId(SyncModule);

            if (acceptNorvivoChanges | acceptBothChanges)
                outlookUtils.updateNorvivoLastSyncTime(currentUserModel.UserId, currentUserModel.VtUserName, folderEntryId, CurrVtSyncTime.ToString(), SyncKey);
            else
                outlookUtils.updataeNorvivoSyncKey(currentUserModel.UserId, currentUserModel.VtUserName, folderEntryId, SyncKey);
        }
        /// <summary>
        /// Clears the stored deleted items_Olinfo
        /// </summary>
        public void clearOlStoredDeletedItemsInfo()
        {
            UserModel currentUser = UserModel.getcurrentUserInfo();
            string folderEntryId = outlookUtils.getSyncFolderEntryId(SyncModule);
            
            // A first sync clears every stored deletion for the folder, since none were read in
            // getOutlookSyncRecords.
            if (initialSync)
                outlookUtils.clearDeletedItems(currentUser.UserId, folderEntryId);
            else
            {
                // Pushed and doubly deleted ids are cleared only for deletable modules; the doubly
                // deleted ids below are cleared either way.
                if (outlookUtils.getModuleInstance(SyncModule).Deletable)
                    outlookUtils.clearDeletedItems(currentUser.UserId, folderEntryId, replicatedDeletedIds);

                if (deleteCommonIds != null)
                {
                    ArrayList clearedDeletedIds = new ArrayList();

                    foreach (string delId in deleteCommonIds)
                        clearedDeletedIds.Add(delId);
                    outlookUtils.clearDeletedItems(currentUser.UserId, folderEntryId, clearedDeletedIds);
                }
            }
        }

        /// <summary>
        /// Ids whose stored deletion record may be cleared, filled by checkUpdateDeleteCombination
        /// and by putSyncRecordsInBatch for each pushed deletion.
        /// </summary>
        private ArrayList replicatedDeletedIds = new ArrayList();

        /// <summary>
        /// Set by getOutlookSyncRecords and read by clearOlStoredDeletedItemsInfo.
        /// </summary>
        private bool initialSync;

        /// <summary>
        /// Action to check the conflict resolution where both record updated simaltaneously
        /// </summary>
        public void checkConflictResolution()
        {
            // Pairs an Outlook record (key) with a server record (value). AddedToConflict keeps
            // each record in at most one pair, so a record pairs only with its first match.
            Dictionary<OutlookBaseModel, OutlookBaseModel> conflictingRecords = new Dictionary<OutlookBaseModel, OutlookBaseModel>();

            // Every server record is compared with every Outlook record, so the work grows with
            // the product of the two counts; deletions on either side never pair.
            for (int i = 0; i < norvivoSyncRecords.Count; i++)
            {
                for (int j = 0; j < outlookSyncRecords.Count; j++)
                {
                    OutlookBaseModel outlookrecord = outlookSyncRecords[j];
                    OutlookBaseModel vtigerrecord = norvivoSyncRecords[i];
                    if (outlookSyncRecords[j].Mode != "delete" && norvivoSyncRecords[i].Mode != "delete" && !outlookrecord.AddedToConflict && !vtigerrecord.AddedToConflict)
                    {
                        // A matching Outlook entry id makes a pair without changing any mode.
                        if (String.Compare(outlookSyncRecords[j].OutlookEntryId, norvivoSyncRecords[i].OutlookEntryId) == 0)
                        {
                            conflictingRecords.Add(outlookSyncRecords[j], norvivoSyncRecords[i]);

                            outlookrecord.AddedToConflict = true;
                            vtigerrecord.AddedToConflict = true;
                        }
                        else if (SyncModule == "Contacts")
                        {
                            // The runtime model type must expose EmailAddress. Records pair when
                            // both addresses are present and equal under case-sensitive
                            // comparison.
                            object outlookEmail = outlookrecord.GetType().GetProperty("EmailAddress").GetValue(outlookrecord, null);
                            object norvivoEmail = vtigerrecord.GetType().GetProperty("EmailAddress").GetValue(vtigerrecord, null);

                            if (outlookEmail != null && norvivoEmail != null)
                            {
                                if (String.Compare(outlookEmail.ToString(), norvivoEmail.ToString()) == 0)
                                {
                                    conflictingRecords.Add(outlookSyncRecords[j], norvivoSyncRecords[i]);

                                    outlookrecord.AddedToConflict = true;
                                    vtigerrecord.AddedToConflict = true;

                                    //to update entry, not create entry...whose mailid is same in both outlook and norvivo
                                    norvivoSyncRecords[i].Mode = "update";
                                    outlookSyncRecords[j].Duplicate = true;
                                    //to update where a record is created in outlook side and same email record is created in norvivo side, but norvivo record doesnt contains outlookid in it
                                    norvivoSyncRecords[i].Duplicate = true;
                                }
                            }
                        }
                        else if (SyncModule == "Calendar" || SyncModule == "Tasks")
                        {
                            if (outlookSyncRecords[j].Mode != "delete" && norvivoSyncRecords[i].Mode != "delete")
                            {

                                LogManager.writeToDebug("Sync Module : " + SyncModule);
                                object outlookSubject, norvivoSubject;

                                // Subject, StartTime and EndTime are read by reflection, so each
                                // must exist as a property on both model types.
                                outlookSubject = outlookrecord.GetType().GetProperty("Subject").GetValue(outlookrecord, null);
                                norvivoSubject = vtigerrecord.GetType().GetProperty("Subject").GetValue(vtigerrecord, null);

                                LogManager.writeToDebug("Outlook Subject : " + outlookSubject);
                                LogManager.writeToDebug("Norvivo Subject : " + norvivoSubject);

                                DateTime outlookStart, norvivoStart, outlookEnd, norvivoEnd;

                                outlookStart = Convert.ToDateTime(outlookrecord.GetType().GetProperty("StartTime").GetValue(outlookrecord, null));
                                norvivoStart = Convert.ToDateTime(vtigerrecord.GetType().GetProperty("StartTime").GetValue(vtigerrecord, null));
                                outlookEnd = Convert.ToDateTime(outlookrecord.GetType().GetProperty("EndTime").GetValue(outlookrecord, null));
                                norvivoEnd = Convert.ToDateTime(vtigerrecord.GetType().GetProperty("EndTime").GetValue(vtigerrecord, null));
                                string norvivoStartTime, norvivoEndTime, outlookStartTime, outlookEndTime;

                                // Tasks compare dates only. Outlook times are converted to UTC
                                // first and server times are used as parsed, so an Outlook start
                                // at 2 a.m. local at UTC+3 falls on the previous UTC day.
                                if (SyncModule.Equals("Tasks"))
                                {
                                    norvivoStartTime = norvivoStart.ToString("yyyy-MM-dd");
                                    norvivoEndTime = norvivoEnd.ToString("yyyy-MM-dd");
                                    outlookStartTime = outlookStart.ToUniversalTime().ToString("yyyy-MM-dd");
                                    outlookEndTime = outlookEnd.ToUniversalTime().ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    // Calendar items compare the full formatted time after the
                                    // same UTC conversion on the Outlook side only.
                                    norvivoStartTime = norvivoStart.ToString(Config.dateComparisionTimeFormat);
                                    norvivoEndTime = norvivoEnd.ToString(Config.dateComparisionTimeFormat);
                                    outlookStartTime = outlookStart.ToUniversalTime().ToString(Config.dateComparisionTimeFormat);
                                    outlookEndTime = outlookEnd.ToUniversalTime().ToString(Config.dateComparisionTimeFormat);
                                }

                                LogManager.writeToDebug("OUTLOOK START TIME : " + outlookStartTime);
                                LogManager.writeToDebug("NORVIVO START TIME : " + norvivoStartTime);
                                LogManager.writeToDebug("OUTLOOK END TIME : " + outlookEndTime);
                                LogManager.writeToDebug("NORVIVO END TIME : " + norvivoEndTime);
                                //to find the record which is created in both ends
                                if (String.Compare(outlookSubject.ToString(), norvivoSubject.ToString()) == 0 &&
                                    String.Compare(outlookStartTime, norvivoStartTime) == 0 &&
                                    String.Compare(outlookEndTime, norvivoEndTime) == 0)
                                {
                                    try
                                    {
                                        // Both records are marked as paired, so neither pairs
                                        // again. Should Add still throw, the empty catch keeps the
                                        // first pairing and skips the mode changes below.
                                        conflictingRecords.Add(outlookSyncRecords[j], norvivoSyncRecords[i]);
                                        outlookrecord.AddedToConflict = true;
                                        vtigerrecord.AddedToConflict = true;

                                        //to update entry, not create entry...whose subject and times are same in both outlook and norvivo
                                        norvivoSyncRecords[i].Mode = "update";
                                        outlookSyncRecords[j].Duplicate = true;
                                        //to update where a record is created in outlook side and same record is created in norvivo side, but norvivo record doesnt contains outlookid in it
                                        norvivoSyncRecords[i].Duplicate = true;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }

            UserModel currentUserModel = UserModel.getcurrentUserInfo();

            bool loopConflicts = true;

            // Stored preferences decide every pair unless DecideOnConflict is set. Then a dialog
            // asks for each pair until the user ticks the same-action option, whose choice is
            // reused for the rest.
            bool outlookWin = currentUserModel.OutlookWinConflict;
            bool norvivoWin = currentUserModel.NorvivoCRMWinConflict;

            if (currentUserModel.DecideOnConflict)
                loopConflicts = false;

            int count = 0;
            foreach (KeyValuePair<OutlookBaseModel, OutlookBaseModel> conflictPair in conflictingRecords)
            {
                OutlookBaseModel outlookrecord = conflictPair.Key;
                OutlookBaseModel vtigerrecord = conflictPair.Value;
                if (!loopConflicts)
                {
                    // The last argument is the number of pairs left, so three pairs show 3, 2,
                    // then 1.
                    ConflictResolution frmconflictResolution = new ConflictResolution(outlookrecord, vtigerrecord, SyncModule, (conflictingRecords.Count - count));
                    frmconflictResolution.ShowDialog();
                    outlookWin = frmconflictResolution.OutlookWin;
                    norvivoWin = frmconflictResolution.NorvivoWin;
                    loopConflicts = frmconflictResolution.SameActionEnabled;
                }


                // When neither flag is set, both records stay and both sides are written.
                if (outlookWin)
                {
                    if (outlookrecord.Duplicate)
                        outlookrecord.ServerId = vtigerrecord.ServerId;
                    // The losing server record is dropped, so it is not written into Outlook, and
                    // the server change count drops by one.
                    norvivoSyncRecords.Remove(vtigerrecord);
                    _vtChangedCount--;
                }
                else if (norvivoWin)
                {
                    if (vtigerrecord.Duplicate)
                    {
                        // The Outlook id goes into the duplicate server record, so
                        // putOutlookRecords maps the existing Outlook item to this server id.
                        vtigerrecord.setOutlookId(outlookrecord.OutlookEntryId);
                        outlookrecord.ServerId = vtigerrecord.ServerId;
                    }
                    // The losing Outlook record is dropped, so it is not pushed, and the Outlook
                    // change count drops by one.
                    outlookSyncRecords.Remove(outlookrecord);
                    _olChangedCount--;
                }
                count++;
            }


        }

        /// <summary>
        /// Action to format the existing fields to outlook suitable properties
        /// </summary>
        /// <param name="outlookModel">selected outlook module</param>
        /// <returns>Outlook properties hashtable</returns>
        private Hashtable getRecordDetails(OutlookBaseModel outlookModel)
        {
            Hashtable rowResult = new Hashtable();

            // Callers use this for setWsValues, which fills NorvivoWsValues for the later push.
            // Delete records get an empty table back.
            outlookModel.setWsValues();

            Hashtable allRow = outlookModel.NorvivoWsValues;

            // Only records that are not deletions return the "values" part of NorvivoWsValues.
            if (outlookModel.Mode != "delete")
                rowResult = (Hashtable)allRow["values"];

            return rowResult;
        }

        /// <summary>
        /// Action to check whether the module and outlook specific module has no mandatory field empty
        /// </summary>
        /// <param name="rowResult">row result containing field values of contacts</param>
        /// <param name="module">the name of the module to check the record</param>
        /// <returns>yes if all the mandatory fields are filled else returns false</returns>
        private bool hasMandatoryFieldsFilled(Hashtable rowResult, string module)
        {
            // Stays empty unless the module is calendar-type, so field names are then used as they
            // are.
            Dictionary<string, string> convFields = new Dictionary<string, string>();
            NorvivoModuleDescription moduleDet = outlookUtils.getModuleInstance(module);
            // Calendar-type modules look up the converted field name before checking the row.
            if (Utils.getCalendarTypeModules().Contains(module))
                convFields = outlookUtils.getCalendarTypeModuleEquivalentConvertedFields();


            ArrayList mandFields = moduleDet.getMandatoryFields();
            ArrayList ownerFields = moduleDet.getOwnerFields();
            //to ignore the indiviudal owner fields from checking madatory fields
            ArrayList tobeCheckedFields = mandFields;
            // Owner fields are left out of the check; tobeCheckedFields is the same list object as
            // mandFields.
            foreach (NorvivoFieldDetails ownerField in ownerFields)
                tobeCheckedFields.Remove(ownerField);

            bool allFilled = true;
            string fieldname = "";
            // The loop does not stop at the first gap, so every missing field is logged.
            foreach (NorvivoFieldDetails mandField in tobeCheckedFields)
            {
                fieldname = mandField.Name;
                if (convFields.ContainsKey(fieldname))
                    fieldname = convFields[fieldname];
                // Only a null value counts as missing; an empty string passes.
                if (rowResult[fieldname] == null)
                {
                    LogManager.writeToLog(" there is no value for field " + fieldname);
                    allFilled = false;
                }
            }
            return allFilled;
        }

        /// <summary>
        /// Put the records into CRM in batches with the given number of
        /// </summary>
        /// <param name="allValues">_norvivoWsValues of all the records</param>
        /// <param name="synckey">synckey to synchronize the records</param>
        /// <param name="numOfRecordsPerBatch">number of records need to be synced per batch</param>
        public void putSyncRecordsInBatch(ArrayList allValues, string synckey, int numOfRecordsPerBatch)
        {
            // The running maximum starts from the stored Outlook time, not from CurrOlSyncTime.
            DateTime olMaxModifiedTime = prevOlSyncTime;

            DateTime lastSyncTime = olMaxModifiedTime;

            int indexStart = 0;

            do
            {
                // Takes a full batch or the remainder. Example: 2500 rows in batches of 1000 give
                // ranges 0–999, 1000–1999 and 2000–2499.
                int count = numOfRecordsPerBatch;
                if ((allValues.Count - indexStart) < count)
                    count = allValues.Count - indexStart;
                progressViewer.Message = LanguageTranslator.getTranslatedString("SYNC_STATUS_PUSHING") + " " + (indexStart + 1) + "-" + (indexStart + count) + " / " + allValues.Count + " " + LanguageTranslator.getTranslatedString("SYNC_STATUS_TO_VTIGERCRM");
                progressViewer.Value = indexStart + 1;
                System.Windows.Forms.Application.DoEvents();
                ArrayList pushRows = allValues.GetRange(indexStart, count);

                foreach (Hashtable row in pushRows)
                {
                    // Rows without values are deletions; their id is queued in
                    // replicatedDeletedIds so the stored deletion record is cleared after the
                    // pass.
                    if (!row.ContainsKey("values"))
                        replicatedDeletedIds.Add(row["id"]);
                    else
                    {
                        Hashtable rowValues = (Hashtable)row["values"];
                        // Each row's lastmodifiedtime text is parsed and compared in the
                        // comparison format to raise the maximum.
                        if (String.Compare(Convert.ToDateTime(rowValues["lastmodifiedtime"].ToString()).ToString(Config.dateComparisionTimeFormat), olMaxModifiedTime.ToString(Config.dateComparisionTimeFormat)) > 0)
                            olMaxModifiedTime = Convert.ToDateTime((String)rowValues["lastmodifiedtime"]);
                    }
                }

                // If this call throws, the exception propagates and _currOlSyncTime keeps the
                // value it had before this batch.
                serverConnector.putSyncRecords(pushRows, synckey);

                // Raised only after the server accepted the batch, so a failure never records
                // unsent rows.
                lastSyncTime = olMaxModifiedTime;

                progressViewer.Value = indexStart + count;
                progressViewer.Message = LanguageTranslator.getTranslatedString("SYNC_STATUS_SUCESSFULLY_SENT") + " " + (indexStart + count);

                // Advances by the full batch size. After the last batch in the 2500-row example it
                // reaches 3000, and 3001 <= 2500 ends the loop.
                indexStart = indexStart + numOfRecordsPerBatch;

                System.Windows.Forms.Application.DoEvents();

                // The stop flag is read only between batches, so a started batch is always sent.
                if (progressViewer.StopSync)
                {
                    progressViewer.Close();
                    StopSync = true;
                    _currOlSyncTime = lastSyncTime;
                    System.TimeSpan oneSecond = new System.TimeSpan(0, 0, 1);
                    // The time is stored one second earlier than the last pushed time, so items
                    // stamped in that second are newer than the stored time on the next run.
                    _currOlSyncTime = _currOlSyncTime.Subtract(oneSecond);
                    return;
                }
            } while ((indexStart + 1) <= allValues.Count);

            // After a full run the stored Outlook time becomes the latest pushed time, or stays at
            // the stored time when no row had a later one.
            _currOlSyncTime = lastSyncTime;
        }

        /// <summary>
        /// Returns whether an Outlook item should be pushed, given its id and its last modification
        /// as UTC ticks; items with no mapping row always pass.
        /// </summary>
        public bool filterOutlookRecords(string id, long lastmodifiedtime)
        {
            // Null when the mapping table has no row for this id.
            string olLastmodifiedtime = outlookUtils.getSyncRecordDetails(id);
            
            if (olLastmodifiedtime != null)
            {
                long oltime = Convert.ToInt64(olLastmodifiedtime);
                long outlookLastModifiedTime = lastmodifiedtime;
                LogManager.writeToDebug(oltime.ToString());
                LogManager.writeToDebug(outlookLastModifiedTime.ToString());
                // Only a strictly newer time passes. With a stored 150 and a current 200 the item
                // is pushed, but with 150 and 150 it is skipped.
                if (outlookLastModifiedTime > oltime)
                {
                    return true;
                }
            }
            else
                return true;
            return false;
        }
    }
}
