/*
 * Holds the add-in's shared settings as static members of Config: command-bar button identifiers,
 * image file names, a date-time format string, a record count, a version string and a default
 * language code. Nothing is computed here; other code reads the values directly through the class
 * name.
 */
using System.Windows.Forms;
using System.Web;
using System.Data.SQLite;
using Microsoft.Office.Core;

namespace GarleNix
{
    /// <summary>
    /// Config has a public constructor, but every member is static, so callers need no instance to
    /// read these values.
    /// </summary>
    class Config
    {
        public Config() { }

        //Button names
        public static string menuBarName = "ADDIN_BUTTON_VTIGERCRM";
        /// <summary>
        /// The button-name fields from menuBarName through logOutMenuButtonName are plain public
        /// statics that any code can reassign at runtime. The right-click names and picture names
        /// below are readonly and fixed once the type is initialized.
        /// </summary>
        public static string loginMenuButtonName = "ADDIN_BUTTON_LOGIN";
        public static string attachEmaiMenuButtonName = "ADDIN_BUTTON_ATTACH_EMAIL";
        public static string synchronizeContactsMenuButtonName = "ADDIN_BUTTON_SYNC_CNT";
        public static string synchronizeCalendarMenuButtonName = "ADDIN_BUTTON_SYNC_CAL";
        public static string synchronizeTasksMenuButtonName = "ADDIN_BUTTON_SYNC_TASK";
        public static string preferencesMenuButtonName = "ADDIN_BUTTON_PREFENCES";
        public static string helpButtonName = "ADDIN_BUTTON_HELP";
        public static string aboutButtonName = "ADDIN_BUTTON_ABOUT";
        public static string logOutMenuButtonName = "ADDIN_BUTTON_LOGOUT";
        public static readonly string rightClickSyncMenuButtonName = "ADDIN_BUTTON_RIGHT_CLICK_SYNC";
        public static readonly string rightClickMenuAttachEmailButtonName = "ADDIN_BUTTON_RIGHT_CLICK_ATTACH_EMAIL";

        public static readonly string logoPictureName = "logo.png";
        public static readonly string searchPictureName = "searching.png";
        public static readonly string iconPictureName = "vtigercrm_icon.ico";
        public static readonly string folderIconPicture = "folder.ico";
        public static readonly string deleteIconPicture = "delete.ico";
        public static readonly string loginPicture = "login.gif";
        public static readonly string attachEmailPicture = "attachemail.png";
        public static readonly string syncContactPicture = "contacts.png";
        public static readonly string syncCalendarPicture = "calendar.png";
        public static readonly string syncTaskPicture = "tasks.png";
        public static readonly string preferencePiture = "preferences.gif";
        public static readonly string logOutPicture = "logout.gif";
        public static readonly string loginHelpPicture = "help.png";

        // Time format used for comparing datetimes.
        public static readonly string dateComparisionTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// A writable static with a default of 20. Unlike the readonly fields, a change made
        /// anywhere in the process is seen by every later reader.
        /// </summary>
        public static int numOfRecordsFromOltoVt = 20;
        /// <summary>
        /// Kept as text rather than a number. Like the record count and defaultLanguage, it is not
        /// readonly.
        /// </summary>
        public static string version = "6.1";
        /// <summary>
        /// Contant for English-Us language
        /// </summary>
        public static string defaultLanguage = "en-US";
    }
}
