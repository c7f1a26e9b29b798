/*
 * Handles Outlook events for the add-in: right-click menus on mail selections and sync folders,
 * application quit, folder switches, item deletions and item additions. Each handler creates
 * short-lived helpers such as the menu handler, Utils or SyncController. Failures are reported
 * through an error dialog plus two debug-log lines. Event sources live in static fields shared by
 * all instances, and refreshOutlookFolderDeleteEvents moves the add and delete subscriptions from
 * the previously selected folder to the newly selected one.
 */
using Microsoft.Office.Interop.Outlook;
using stdole;
using System;
using GarleNix.Controllers;
using GarleNix.Models;
using Microsoft.Office.Core;

namespace GarleNix
{
    partial class OutlookEvents
    {
        //Globally acessible varible
        static Explorer outlookExp = null;
        static Microsoft.Office.Interop.Outlook.Application outlookApp;

        //Outlook events var
        static MAPIFolderEvents_12_Event contactsDeleteEventHandler;
        /// <summary>
        /// Static references keep these Outlook event sources reachable while a subscription is
        /// wanted. degisterItemAddEventForFolder drops one by nulling its field and forcing a
        /// collection.
        /// </summary>
        static MAPIFolderEvents_12_Event calendarDeleteEventHandler;
        static ItemsEvents_Event contactItemAddEvent;
        static ItemsEvents_Event calendarItemAddEvent;
        static ItemsEvents_Event taskItemAddEvent;
        static MAPIFolderEvents_12_Event tasksDeleteEventHandler;
        // Outlook on close event handler
        static ApplicationEvents_10_Event olOnCloseEvent;

        Utils olAddinUtils;

        public OutlookEvents()
        {
            olAddinUtils = new Utils();
        }

		#region custom events

        private void itemSelectionRightClickMenuEvent(CommandBar CommandBar, Selection Selection)
        {
            // Selection is one-based, so the Count check guards the Selection[1] access. Only the
            // first selected item's type decides whether the attach button appears.
            if (Selection.Count > 0 && Selection[1] is MailItem)
            {
                NorvivoCRMAddinMenu menuHandler = new NorvivoCRMAddinMenu();
                menuHandler.createAttachEmailRightClickMenuButton(CommandBar);
            }
        }

        private void folderRightClickMenuEvent(CommandBar CommandBar, MAPIFolder Folder)
        { 
            UserModel currentUser = UserModel.getcurrentUserInfo();
            // The sync button is added only when the folder's EntryID matches one of the current
            // user's three configured sync folders.
            if(Folder.EntryID == currentUser.SyncContactsFolderId
            || Folder.EntryID == currentUser.SyncCalendarFolderId
            || Folder.EntryID == currentUser.SyncTasksFolderId)
            { 
                NorvivoCRMAddinMenu menuHandler = new NorvivoCRMAddinMenu();
                menuHandler.createSyncRightClickMenuButton(CommandBar,Folder);
            }
        }

        private void outlookQuitEvent()
        {
            try
            {
                NorvivoCRMAddinMenu menuHandler = new NorvivoCRMAddinMenu();
                menuHandler.removeolAddinButtons();
            }
            catch (System.Exception ex)
            {
                Utils.showErrorDialog("ERROR_REMOVING_BUTTONS");
                LogManager.writeToDebug(ex.Message);
                LogManager.writeToDebug(ex.StackTrace);
            }    
        } 
        
		#endregion

        private void folderSwitch()
        {
             new NorvivoCRMAddinMenu().refreshMenuBar();
        }      
        
        /// <summary>
        /// cancel is never set, so the deletion always goes ahead, even when recording it fails.
        /// </summary>
        private void beforeDeleteHandler(object item, MAPIFolder moveTo, ref bool cancel)
        {
            try
            {
                Utils utils = new Utils();
                utils.recordDeletedItem(item);
            }
            catch (System.Exception ex)
            {
                Utils.showErrorDialog("ERROR_SAVING_DELETEINFO");
                LogManager.writeToDebug(ex.Message);
                LogManager.writeToDebug(ex.StackTrace);
            }
        }
		
        public void refreshOutlookFolderDeleteEvents(string currentlySelectedFolderId, string prevSelectedFolderId)
        {
            // there are not-needed events in 2003.
            if (String.Compare(olAddinUtils.getOutlookVersion(), "2003") <= 0)
                return;
			
            // Reselecting the same folder leaves the existing subscriptions untouched.
            if (String.Compare(currentlySelectedFolderId, prevSelectedFolderId) == 0)
                return;
			
            // Old subscriptions are released before new ones are added, so the type-specific
            // static fields end up tied to the current folder.
            degisterItemAddEventForFolder(prevSelectedFolderId);
            registerItemAddEventForFolder(currentlySelectedFolderId);
			
            deRegisterOutlookFolderItemDeleteEvent(prevSelectedFolderId);
            registerOutlookFolderItemDeleteEvent(currentlySelectedFolderId);
        }
		
        public void degisterItemAddEventForFolder(string folderId)
        {
            // Only contact, appointment and task folders have a matching field. Any other default
            // item type falls through the switch with no effect.
            OlItemType type = olAddinUtils.getOlFolderInstance(folderId).DefaultItemType;
            switch (type)
            {
                case OlItemType.olContactItem:
                    contactItemAddEvent = null; GC.Collect();
                    break;
				
                case OlItemType.olAppointmentItem:
                    calendarItemAddEvent = null; GC.Collect();
                    break;
				
                case OlItemType.olTaskItem:
                    taskItemAddEvent = null; GC.Collect();
                    break;
            }
        } 
        
        private void itemAddEvent(Object Item)
        {
            new SyncController().storeAddedEventIfNeeded(Item);
        }
    }
}
