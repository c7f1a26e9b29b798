using System;
using System.Collections;
using System.Globalization;
using Microsoft.Office.Interop.Outlook;

namespace GarleNix.Models
{
    /// <summary>
    /// One task that can be filled from an Outlook item or from the CRM's task values (module
    /// "Calendar"), and written back to either side.
    /// </summary>
    class OutlookTaskModel : OutlookBaseModel
    {
        /// <summary>
        /// CRM task statuses at the index of the matching OlTaskStatus value.
        /// </summary>
        static readonly string[] statusNames = { "Not Started", "In Progress", "Completed", "Pending Input", "Deferred" };
        /// <summary>
        /// Outlook's date for "no date".
        /// </summary>
        static readonly DateTime noDate = DateTime.SpecifyKind(new DateTime(4501, 1, 1), DateTimeKind.Utc);
        Utils olAddinUtils;

        /// <summary>
        /// Loads the task from Outlook by entry id, so the item must exist in the MAPI store.
        /// </summary>
        public OutlookTaskModel(string entryId)
        {
            olAddinUtils = new Utils();
            fillProperties();
            setOutlookId(entryId);
            load();
        }

        public OutlookTaskModel(TaskItem taskItem)
        {
            olAddinUtils = new Utils();
            fillProperties();
            setOutlookId(taskItem.EntryID);
            load(taskItem);
        }

        public OutlookTaskModel()
        {
            olAddinUtils = new Utils();
            fillProperties();
        }

        /// <summary>
        /// Builds the model from a CRM record. Mode must already be known, since load(Hashtable)
        /// reads it.
        /// </summary>
        public OutlookTaskModel(Hashtable wsValues)
        {
            olAddinUtils = new Utils();
            fillProperties();
            load(wsValues);
        }

        public string Subject { get; set; }
        /// <summary>
        /// Task dates are whole days, kept as UTC midnight: SyncModel turns Outlook times into UTC
        /// before comparing days with the CRM's, and a UTC value keeps its day. 4501-01-01 means
        /// none, as in Outlook.
        /// </summary>
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary>
        /// The CRM's status text, e.g. "In Progress".
        /// </summary>
        public string Status { get; set; }
        public OlImportance Priority { get; set; }
        public string Description { get; set; }

        public override void load()
        {
            load((TaskItem)Utils.getOutlookApplicationObj().GetNamespace("MAPI").GetItemFromID(OutlookEntryId, null));
        }

        public void load(TaskItem taskItem)
        {
            Subject = taskItem.Subject;
            StartTime = DateTime.SpecifyKind(taskItem.StartDate.Date, DateTimeKind.Utc);
            EndTime = DateTime.SpecifyKind(taskItem.DueDate.Date, DateTimeKind.Utc);
            Status = statusNames[(int)taskItem.Status];
            Priority = taskItem.Importance;
            Description = taskItem.Body;
            LastModifiedTime = taskItem.LastModificationTime;
        }

        public void load(Hashtable wsValues)
        {
            Subject = (string)wsValues["subject"];
            StartTime = toDay((string)wsValues["date_start"]);
            EndTime = toDay((string)wsValues["due_date"]);
            Status = (string)wsValues["taskstatus"];
            // "Medium" maps to Normal, and any other value than "High" falls to Low.
            string priority = ((string)wsValues["taskpriority"] ?? "").ToLower();
            Priority = priority == "high" ? OlImportance.olImportanceHigh : priority == "medium" ? OlImportance.olImportanceNormal : OlImportance.olImportanceLow;
            Description = (string)wsValues["description"];

            _lastModifiedTime = Convert.ToDateTime((string)wsValues["modifiedtime"]);

            // In create mode the record is keyed by the CRM id in "_id". In every other mode "id"
            // is taken as the Outlook entry id.
            if (Mode == "create")
                ServerId = (string)wsValues["_id"];
            else
                setOutlookId((string)wsValues["id"]);
        }

        /// <summary>
        /// Any mode other than create, update or delete does nothing.
        /// </summary>
        public override void triggerOperation()
        {
            if (Mode == "create")
                create();
            else if (Mode == "update")
                update();
            else if (Mode == "delete")
                delete();
        }

        public override void create()
        {
            if (LocalOpearation)
                localCreate();
            else
                remoteCreate();
        }

        public override void update()
        {
            if (LocalOpearation)
                localUpdate();
            else
                remoteUpdate();
        }

        public override void delete()
        {
            if (LocalOpearation)
                localDelete();
            else
                remoteDelete();
        }

        public void localCreate()
        {
            MAPIFolder folder = olAddinUtils.getOlFolderInstance(UserModel.getcurrentUserInfo().SyncTasksFolderId);
            saveItem((TaskItem)folder.Items.Add(OlItemType.olTaskItem));
        }

        /// <summary>
        /// As in the calendar model, a failure (such as an item that no longer exists) is only
        /// logged.
        /// </summary>
        public void localUpdate()
        {
            try
            {
                saveItem((TaskItem)Utils.getOutlookApplicationObj().GetNamespace("MAPI").GetItemFromID(OutlookEntryId, null));
            }
            catch (System.Exception exception)
            {
                LogManager.writeToDebug(exception.Message);
                LogManager.writeToDebug(exception.StackTrace);
            }
        }

        public void localDelete()
        {
            try
            {
                ((TaskItem)Utils.getOutlookApplicationObj().GetNamespace("MAPI").GetItemFromID(OutlookEntryId, null)).Delete();
            }
            catch (System.Exception exception)
            {
                LogManager.writeToDebug(exception.Message);
                LogManager.writeToDebug(exception.StackTrace);
            }
        }

        /// <summary>
        /// Writes the model into the item and saves it; EntryID and LastModificationTime are read
        /// after Save, so they reflect the stored item. An unknown status becomes Not Started.
        /// </summary>
        private void saveItem(TaskItem taskItem)
        {
            taskItem.Subject = Subject;
            taskItem.StartDate = DateTime.SpecifyKind(StartTime, DateTimeKind.Unspecified);
            taskItem.DueDate = DateTime.SpecifyKind(EndTime, DateTimeKind.Unspecified);
            taskItem.Status = (OlTaskStatus)Math.Max(0, Array.IndexOf(statusNames, Status));
            taskItem.Importance = Priority;
            taskItem.Body = Description;
            taskItem.Save();
            setOutlookId(taskItem.EntryID);
            LastModifiedTime = taskItem.LastModificationTime;
        }

        /// <summary>
        /// The remote operations differ only in Mode, which setWsValues copies into the value set.
        /// </summary>
        public void remoteCreate()
        {
            setWsValues();
        }

        public void remoteUpdate()
        {
            setWsValues();
        }

        public void remoteDelete()
        {
            setWsValues();
        }

        public override void setWsValues()
        {
            Hashtable webServiceArray = new Hashtable();

            // "crmid" is sent only for a duplicate, tying this item to an existing CRM record.
            if (Duplicate)
                webServiceArray.Add("crmid", ServerId);

            webServiceArray.Add("id", OutlookEntryId);
            webServiceArray.Add("module", "Calendar");
            webServiceArray.Add("mode", Mode);

            // A delete sends only id, module and mode, with no "values" table.
            if (Mode != "delete")
            {
                Hashtable values = new Hashtable();
                values.Add("subject", Subject);
                // The CRM needs a start date: a task without one sends its due date, or else the
                // day it was changed.
                DateTime start = StartTime != noDate ? StartTime : EndTime != noDate ? EndTime : LastModifiedTime.Date;
                values.Add("date_start", toCrmDate(start));
                values.Add("due_date", toCrmDate(EndTime));
                values.Add("taskstatus", Status);
                values.Add("taskpriority", Priority == OlImportance.olImportanceHigh ? "High" : Priority == OlImportance.olImportanceNormal ? "Medium" : "Low");
                values.Add("description", Description);
                values.Add("activitytype", "Task");
                // The modification stamp is sent twice, once as local time and once as UTC.
                values.Add("lastmodifiedtime", LastModifiedTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                values.Add("utclastmodifiedtime", LastModifiedTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                webServiceArray.Add("values", values);
            }
            NorvivoWsValues = webServiceArray;
        }

        /// <summary>
        /// A CRM date ("yyyy-MM-dd", empty for none) as UTC midnight.
        /// </summary>
        private static DateTime toDay(string crmDate)
        {
            if (String.IsNullOrEmpty(crmDate))
                return noDate;
            return DateTime.SpecifyKind(DateTime.Parse(crmDate, CultureInfo.InvariantCulture).Date, DateTimeKind.Utc);
        }

        private static string toCrmDate(DateTime day)
        {
            return day == noDate ? "" : day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// These names must stay in step with the keys of getPropertyFieldMapping.
        /// </summary>
        public void fillProperties()
        {
            _properties = new ArrayList { "Subject", "StartTime", "EndTime", "Status", "Priority", "Description" };
        }

        public override Hashtable getPropertyFieldMapping()
        {
            Hashtable propertyFieldMapping = new Hashtable();
            propertyFieldMapping.Add("Subject", "subject");
            propertyFieldMapping.Add("StartTime", "date_start");
            propertyFieldMapping.Add("EndTime", "due_date");
            propertyFieldMapping.Add("Status", "taskstatus");
            propertyFieldMapping.Add("Priority", "taskpriority");
            propertyFieldMapping.Add("Description", "description");
            return propertyFieldMapping;
        }
    }
}
