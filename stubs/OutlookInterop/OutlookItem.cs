// A plain stand-in for Outlook (not the real thing): the common part of every stored item.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Stand-in only: the base of MailItem, ContactItem, AppointmentItem and TaskItem. Fields are
    /// kept as strings by property name, which is also how the store file holds them.
    /// </summary>
    public abstract class OutlookItem
    {
        internal static readonly DateTime None = new DateTime(4501, 1, 1, 0, 0, 0, DateTimeKind.Local);
        private readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        internal MailStore Store;
        internal StoreFolder Folder;
        internal bool Stored;
        internal bool Removed;
        internal readonly List<Recipient> RecipientList = new List<Recipient>();
        internal readonly List<Attachment> AttachmentList = new List<Attachment>();
        internal readonly List<UserProperty> PropertyList = new List<UserProperty>();

        internal static OutlookItem Create(string className, MailStore store, StoreFolder folder)
        {
            OutlookItem item;
            switch (className)
            {
                case "ContactItem":
                    item = new ContactItem();
                    break;
                case "AppointmentItem":
                    item = new AppointmentItem();
                    break;
                case "TaskItem":
                    item = new TaskItem();
                    break;
                default:
                    item = new MailItem();
                    break;
            }
            item.Store = store;
            item.Folder = folder;
            item.EntryID = "";
            return item;
        }

        /// <summary>Empty until the item is first saved.</summary>
        public string EntryID { get; private set; }

        public DateTime LastModificationTime
        {
            get { return D("LastModificationTime", DateTime.Now); }
        }

        public DateTime CreationTime
        {
            get { return D("CreationTime", LastModificationTime); }
        }

        public string Subject
        {
            get { return S("Subject"); }
            set { Set("Subject", value); }
        }

        public string Body
        {
            get { return S("Body"); }
            set { Set("Body", value); }
        }

        public string Categories
        {
            get { return S("Categories"); }
            set { Set("Categories", value); }
        }

        public OlImportance Importance
        {
            get { return E("Importance", OlImportance.olImportanceNormal); }
            set { Set("Importance", value); }
        }

        public OlSensitivity Sensitivity
        {
            get { return E("Sensitivity", OlSensitivity.olNormal); }
            set { Set("Sensitivity", value); }
        }

        /// <summary>The folder the item is in (a new wrapper).</summary>
        public object Parent
        {
            get { return Folder == null ? null : Folder.Wrap(); }
        }

        public UserProperties UserProperties
        {
            get { return new UserProperties(this); }
        }

        /// <summary>Stamps LastModificationTime, stores the item (first save: into its folder) and writes the file.</summary>
        public void Save()
        {
            if (Removed || Folder == null)
            {
                throw new COMException("The item has been moved or deleted.", unchecked((int)0x8004010F));
            }
            bool added = !Stored;
            DateTime now = DateTime.Now;
            if (added)
            {
                EntryID = MailStore.NewId();
                Set("CreationTime", now);
                Folder.List.Add(this);
                Stored = true;
            }
            Set("LastModificationTime", now);
            Store.Write();
            if (added)
            {
                Folder.RaiseItemAdd(this);
            }
            else
            {
                Folder.RaiseItemChange(this);
            }
        }

        /// <summary>Moves the item to Deleted Items; from Deleted Items it is removed for good.</summary>
        public void Delete()
        {
            StoreFolder deleted = Store.Default(OlDefaultFolders.olFolderDeletedItems);
            Store.MoveItem(this, Folder == deleted ? null : deleted);
        }

        /// <summary>Moves the item to another folder and returns it (its EntryID stays the same).</summary>
        public object Move(MAPIFolder DestFldr)
        {
            if (DestFldr.Target != Folder)
            {
                Store.MoveItem(this, DestFldr.Target);
            }
            return this;
        }

        internal string S(string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : "";
        }

        internal void Set(string name, object value)
        {
            fields[name] = Sink.Text(value is Enum ? value.ToString() : value);
        }

        internal bool Has(string name)
        {
            return fields.ContainsKey(name) && fields[name].Length > 0;
        }

        internal DateTime D(string name, DateTime fallback)
        {
            DateTime value;
            if (Has(name) && DateTime.TryParse(S(name), CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
            {
                return DateTime.SpecifyKind(value, DateTimeKind.Local);
            }
            return fallback;
        }

        internal int I(string name, int fallback)
        {
            int value;
            return int.TryParse(S(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        internal bool B(string name, bool fallback)
        {
            bool value;
            return bool.TryParse(S(name), out value) ? value : fallback;
        }

        internal T E<T>(string name, T fallback) where T : struct
        {
            T value;
            return Has(name) && Enum.TryParse(S(name), out value) ? value : fallback;
        }

        internal XElement ToXml()
        {
            XElement x = new XElement("item", new XAttribute("class", GetType().Name), new XAttribute("id", EntryID));
            foreach (KeyValuePair<string, string> f in fields)
            {
                x.Add(new XElement(f.Key, f.Value));
            }
            foreach (UserProperty p in PropertyList)
            {
                x.Add(new XElement("UserProperty", new XAttribute("name", p.Name), new XAttribute("type", p.Type.ToString()), Sink.Text(p.Value)));
            }
            foreach (Recipient r in RecipientList)
            {
                x.Add(new XElement("Recipient", new XAttribute("name", r.Name), new XAttribute("address", r.Address),
                    new XAttribute("resolved", r.Resolved), new XAttribute("type", r.Type)));
            }
            foreach (Attachment a in AttachmentList)
            {
                x.Add(new XElement("Attachment", new XAttribute("file", a.FileName), new XAttribute("display", a.DisplayName),
                    Convert.ToBase64String(a.Data)));
            }
            return x;
        }

        /// <summary>Reads the item; true when it had no id and was given one.</summary>
        internal bool FromXml(XElement x)
        {
            EntryID = (string)x.Attribute("id") ?? "";
            foreach (XElement e in x.Elements())
            {
                string name = e.Name.LocalName;
                if (name == "UserProperty")
                {
                    OlUserPropertyType type = (OlUserPropertyType)Enum.Parse(typeof(OlUserPropertyType), (string)e.Attribute("type") ?? "olText");
                    PropertyList.Add(new UserProperty((string)e.Attribute("name"), type, UserProperty.FromText(type, e.Value)));
                }
                else if (name == "Recipient")
                {
                    Recipient r = new Recipient(this, (string)e.Attribute("name") ?? "");
                    r.Address = (string)e.Attribute("address") ?? "";
                    r.Resolved = (bool?)e.Attribute("resolved") ?? false;
                    r.Type = (int?)e.Attribute("type") ?? 1;
                    RecipientList.Add(r);
                }
                else if (name == "Attachment")
                {
                    string file = (string)e.Attribute("file") ?? "attachment";
                    AttachmentList.Add(new Attachment(this, file, (string)e.Attribute("display") ?? file, Convert.FromBase64String(e.Value.Trim())));
                }
                else
                {
                    fields[name] = e.Value;
                }
            }
            if (EntryID.Length == 0)
            {
                EntryID = MailStore.NewId();
                return true;
            }
            return false;
        }
    }
}
