/*
 * Wires the add-in's handlers to Outlook: explorer folder switches, the item and folder context
 * menus and application quit, plus an item-add handler and a before-move handler on each of the
 * current user's sync folders for contacts, calendar and tasks. Each per-folder registration first
 * unhooks what it held before, then hooks the new event source and keeps it in the field for the
 * folder's default item type, so at most one source per item type is kept. The folder last shown
 * is held in a static field so that each switch can hand on both the folder left and the folder
 * entered.
 */
using Microsoft.Office.Interop.Outlook;
using GarleNix.Models;

namespace GarleNix
{
    /// <summary>
    /// Hooks the handlers of OutlookEvents.cs to Outlook's events.
    /// </summary>
    partial class OutlookEvents
    {
        /// <summary>
        /// EntryID of the folder the explorer showed before the latest switch; it is static, so
        /// every OutlookEvents instance shares it.
        /// </summary>
        static string previousFolderId;

        /// <summary>
        /// Folder switch, the item and folder context menus and quit; item add and item delete on
        /// the three sync folders.
        /// </summary>
        public void registerOutlookEvents()
        {
            outlookApp = Utils.getOutlookApplicationObj();
            outlookExp = outlookApp.ActiveExplorer();
            // Seeded here so that the first folder switch already has a previous folder to pass
            // on.
            previousFolderId = outlookExp.CurrentFolder.EntryID;
            ((ExplorerEvents_10_Event)outlookExp).FolderSwitch += folderSwitch;
            ((ExplorerEvents_10_Event)outlookExp).FolderSwitch += folderSwitchRefreshEvents;
            ((ApplicationEvents_11_Event)outlookApp).ItemContextMenuDisplay += itemSelectionRightClickMenuEvent;
            ((ApplicationEvents_11_Event)outlookApp).FolderContextMenuDisplay += folderRightClickMenuEvent;
            // The quit event source is kept in a field rather than a local, so the object whose
            // event is hooked stays referenced after this method returns.
            olOnCloseEvent = (ApplicationEvents_10_Event)outlookApp;
            olOnCloseEvent.Quit += outlookQuitEvent;

            UserModel currentUser = UserModel.getcurrentUserInfo();
            // Each id is checked again by isSyncFolder inside both registration methods, which
            // read the user info afresh.
            foreach (string folderId in new string[] { currentUser.SyncContactsFolderId, currentUser.SyncCalendarFolderId, currentUser.SyncTasksFolderId })
            {
                registerItemAddEventForFolder(folderId);
                registerOutlookFolderItemDeleteEvent(folderId);
            }
        }

        /// <summary>
        /// Passes the folder entered and then the folder left, and only afterwards stores the
        /// entered one; updating previousFolderId before the call would pass the same id twice.
        /// </summary>
        private void folderSwitchRefreshEvents()
        {
            string currentFolderId = outlookExp.CurrentFolder.EntryID;
            refreshOutlookFolderDeleteEvents(currentFolderId, previousFolderId);
            previousFolderId = currentFolderId;
        }

        public void registerItemAddEventForFolder(string folderId)
        {
            if (!isSyncFolder(folderId))
                return;
            // A handler left from an earlier registration would report each item twice.
            degisterItemAddEventForFolder(folderId);
            MAPIFolder folder = olAddinUtils.getOlFolderInstance(folderId);
            // The Items collection whose event is hooked is the object kept in the type's field
            // below.
            ItemsEvents_Event itemsEvents = (ItemsEvents_Event)folder.Items;
            itemsEvents.ItemAdd += itemAddEvent;
            // A folder whose default item type is none of these three still gets the handler but
            // is kept in no field.
            switch (folder.DefaultItemType)
            {
                case OlItemType.olContactItem:
                    contactItemAddEvent = itemsEvents;
                    break;
                case OlItemType.olAppointmentItem:
                    calendarItemAddEvent = itemsEvents;
                    break;
                case OlItemType.olTaskItem:
                    taskItemAddEvent = itemsEvents;
                    break;
            }
        }

        public void registerOutlookFolderItemDeleteEvent(string folderId)
        {
            if (!isSyncFolder(folderId))
                return;
            deRegisterOutlookFolderItemDeleteEvent(folderId);
            MAPIFolder folder = olAddinUtils.getOlFolderInstance(folderId);
            MAPIFolderEvents_12_Event folderEvents = (MAPIFolderEvents_12_Event)folder;
            // BeforeItemMove is raised before an item is moved out of the folder, deletes
            // included, so the handler runs while the item is still there.
            folderEvents.BeforeItemMove += beforeDeleteHandler;
            switch (folder.DefaultItemType)
            {
                case OlItemType.olContactItem:
                    contactsDeleteEventHandler = folderEvents;
                    break;
                case OlItemType.olAppointmentItem:
                    calendarDeleteEventHandler = folderEvents;
                    break;
                case OlItemType.olTaskItem:
                    tasksDeleteEventHandler = folderEvents;
                    break;
            }
        }

        /// <summary>
        /// Chooses the field by the folder's item type, not by its id, so it unhooks whichever
        /// folder of that type was registered last. The field is set to null even when it already
        /// was, so calling this twice is harmless.
        /// </summary>
        public void deRegisterOutlookFolderItemDeleteEvent(string folderId)
        {
            switch (olAddinUtils.getOlFolderInstance(folderId).DefaultItemType)
            {
                case OlItemType.olContactItem:
                    if (contactsDeleteEventHandler != null)
                        contactsDeleteEventHandler.BeforeItemMove -= beforeDeleteHandler;
                    contactsDeleteEventHandler = null;
                    break;
                case OlItemType.olAppointmentItem:
                    if (calendarDeleteEventHandler != null)
                        calendarDeleteEventHandler.BeforeItemMove -= beforeDeleteHandler;
                    calendarDeleteEventHandler = null;
                    break;
                case OlItemType.olTaskItem:
                    if (tasksDeleteEventHandler != null)
                        tasksDeleteEventHandler.BeforeItemMove -= beforeDeleteHandler;
                    tasksDeleteEventHandler = null;
                    break;
            }
        }

        private bool isSyncFolder(string folderId)
        {
            UserModel currentUser = UserModel.getcurrentUserInfo();
            // An id counts as a sync folder when it equals any one of the user's three sync folder
            // ids.
            return folderId == currentUser.SyncContactsFolderId || folderId == currentUser.SyncCalendarFolderId || folderId == currentUser.SyncTasksFolderId;
        }
    }
}
