using System;
using System.Collections;
using System.Reflection;

namespace GarleNix.Models
{
    /// <summary>
    /// Common state of one synchronised record, whether it was read from an Outlook item or from
    /// the CRM's sync values. The subclasses map their own fields; SyncModel, ModelFactory and
    /// ConflictResolution work through this base.
    /// </summary>
    public abstract class OutlookBaseModel
    {
        protected ArrayList _properties;
        protected DateTime _lastModifiedTime;
        private string _outlookEntryId;
        private string _serverId;
        private DateTime _serverModifiedTime;
        private string _mode;
        private bool _localOpearation;
        private Hashtable _norvivoWsValues = new Hashtable();

        /// <summary>
        /// Names of the model properties shown side by side in ConflictResolution.
        /// </summary>
        public ArrayList Properties { get { return _properties; } }

        public DateTime LastModifiedTime
        {
            get { return _lastModifiedTime; }
            set { _lastModifiedTime = value; }
        }

        public string OutlookEntryId { get { return _outlookEntryId; } }

        public string ServerId
        {
            get { return _serverId; }
            set { _serverId = value; }
        }

        public DateTime ServerModifiedTime
        {
            get { return _serverModifiedTime; }
            set { _serverModifiedTime = value; }
        }

        /// <summary>
        /// "changed" for Outlook records, "create", "update" or "delete" for CRM records.
        /// </summary>
        public string Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// True when the operation writes into Outlook, false when it builds the CRM values.
        /// </summary>
        public bool LocalOpearation
        {
            get { return _localOpearation; }
            set { _localOpearation = value; }
        }

        public Hashtable NorvivoWsValues
        {
            get { return _norvivoWsValues; }
            set { _norvivoWsValues = value; }
        }

        public bool Duplicate { get; set; }
        public bool AddedToConflict { get; set; }
        public bool CreateIgnored { get; set; }
        public bool UpdateIgnored { get; set; }
        public bool DeleteIgnored { get; set; }
        public bool OperationIgnored { get; set; }
        public bool MandatoryIgnored { get; set; }

        public void setOutlookId(string entryId)
        {
            _outlookEntryId = entryId;
        }

        /// <summary>
        /// Saves the item again, so its LastModificationTime moves past the last sync time and
        /// the next sync sends it.
        /// </summary>
        public void updateLastModifiedTime(object item)
        {
            item.GetType().InvokeMember("Save", BindingFlags.InvokeMethod, null, item, null);
        }

        public abstract void load();
        public abstract void triggerOperation();
        public abstract void create();
        public abstract void update();
        public abstract void delete();
        public abstract void setWsValues();
        public abstract Hashtable getPropertyFieldMapping();
    }
}
