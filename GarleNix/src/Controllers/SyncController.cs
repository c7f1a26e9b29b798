/*
 * Synchronizes the records of one module. While intializeSync runs, the item-add event on that
 * module's sync folder is deregistered, and the finally block registers it again, even after an
 * early return or an error. It checks that the module is retrievable and loads its records into a
 * SyncModel. Unless that model sets StopSync, it then shows the SyncStatus dialog modally.
 * storeAddedEventIfNeeded updates an item's last-modified time through the model that ModelFactory
 * picks for it.
 */
using System;
using GarleNix.Forms;
using GarleNix.Models;

using outlook = Microsoft.Office.Interop.Outlook;

namespace GarleNix.Controllers
{
    class SyncController
    {
        string _SyncModule;
        SyncModel syncModelInfo;
        Utils olAddinUtils;

        public string SyncModule
        {
            get
            {
                return _SyncModule;
            }

            set
            {
                _SyncModule = value;
            }
        }

        public SyncController(string module)
        {
            olAddinUtils = new Utils(); SyncModule = module;
        }

        /// <summary>
        /// SyncModule stays null until the property is set, and intializeSync reads it for the
        /// folder id and the access check.
        /// </summary>
        public SyncController()
        {
            olAddinUtils = new Utils();
        }

        public void intializeSync()
        {
            OutlookEvents previousEvent = new OutlookEvents();

            try
            {
                LogManager.writeToLog("Intializing synchronization");
                previousEvent.degisterItemAddEventForFolder(olAddinUtils.getSyncFolderEntryId(SyncModule));
                syncModelInfo = new SyncModel();
                syncModelInfo.SyncModule = SyncModule;
                if (!olAddinUtils.getModuleInstance(SyncModule).Retrieveable)
                {
                    Utils.showErrorDialog("ACCESS_DENIED");
                    return;
                }

                LogManager.writeToLog("Retrieving records");
                syncModelInfo.getSyncRecords();
                // When StopSync is set during retrieval, the run ends without the status dialog,
                // and finally still re-registers the event.
                if (syncModelInfo.StopSync) return;

                new SyncStatus(syncModelInfo).ShowDialog();
                LogManager.writeToLog("Successfully completed the synchronization");
            }
            catch (Exception E)
            {
                Utils.showErrorDialog(E.Message);
                LogManager.writeToDebug(E.Message);
                LogManager.writeToDebug(E.StackTrace);
            }
            finally
            {
                previousEvent.registerItemAddEventForFolder(olAddinUtils.getSyncFolderEntryId(SyncModule));
            }
        }

        public void storeAddedEventIfNeeded(object item)
        {
            try
            {
                // Any exception from choosing the model or updating the time is swallowed, so the
                // caller never sees a failure.
                ModelFactory.getOutlookModel(item).updateLastModifiedTime(item);
            }
            catch (Exception) { }
        }
    }
}
