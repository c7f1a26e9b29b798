// A plain stand-in for Outlook (not the real thing): user properties, recipients, attachments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    public class UserProperties : IEnumerable
    {
        private readonly OutlookItem item;

        internal UserProperties(OutlookItem item)
        {
            this.item = item;
        }

        public int Count
        {
            get { return item.PropertyList.Count; }
        }

        /// <summary>By name (null when missing, as Outlook does) or 1-based index.</summary>
        public UserProperty this[object Index]
        {
            get
            {
                if (Index is string)
                {
                    return Find((string)Index);
                }
                return item.PropertyList[Convert.ToInt32(Index) - 1];
            }
        }

        public UserProperty Find(string Name, object Custom = null)
        {
            return item.PropertyList.Find(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Adds the property to the item (kept on Save); an existing one is returned.</summary>
        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            UserProperty property = Find(Name);
            if (property == null)
            {
                property = new UserProperty(Name, Type, null);
                item.PropertyList.Add(property);
            }
            return property;
        }

        public void Remove(int Index)
        {
            item.PropertyList.RemoveAt(Index - 1);
        }

        public IEnumerator GetEnumerator()
        {
            return item.PropertyList.ToArray().GetEnumerator();
        }
    }

    public class UserProperty
    {
        internal UserProperty(string name, OlUserPropertyType type, object value)
        {
            Name = name;
            Type = type;
            Value = value ?? FromText(type, "");
        }

        public string Name { get; private set; }

        public OlUserPropertyType Type { get; private set; }

        public object Value { get; set; }

        internal static object FromText(OlUserPropertyType type, string text)
        {
            switch (type)
            {
                case OlUserPropertyType.olYesNo:
                    return text.Length > 0 && bool.Parse(text);
                case OlUserPropertyType.olNumber:
                case OlUserPropertyType.olCurrency:
                case OlUserPropertyType.olPercent:
                    return text.Length > 0 ? double.Parse(text, CultureInfo.InvariantCulture) : 0.0;
                case OlUserPropertyType.olInteger:
                case OlUserPropertyType.olDuration:
                    return text.Length > 0 ? int.Parse(text, CultureInfo.InvariantCulture) : 0;
                case OlUserPropertyType.olDateTime:
                    return text.Length > 0 ? DateTime.Parse(text, CultureInfo.InvariantCulture) : OutlookItem.None;
                default:
                    return text;
            }
        }
    }

    public class Recipients : IEnumerable
    {
        private readonly OutlookItem item;

        internal Recipients(OutlookItem item)
        {
            this.item = item;
        }

        public int Count
        {
            get { return item.RecipientList.Count; }
        }

        public Recipient this[object Index]
        {
            get { return item.RecipientList[Convert.ToInt32(Index) - 1]; }
        }

        /// <summary>Adds an unresolved recipient (a name or an e-mail address).</summary>
        public Recipient Add(string Name)
        {
            Recipient recipient = new Recipient(item, Name ?? "");
            item.RecipientList.Add(recipient);
            return recipient;
        }

        public void Remove(int Index)
        {
            item.RecipientList.RemoveAt(Index - 1);
        }

        /// <summary>Resolves every recipient; true when all resolved.</summary>
        public bool ResolveAll()
        {
            bool all = true;
            foreach (Recipient recipient in item.RecipientList.ToArray())
            {
                all &= recipient.Resolve();
            }
            return all;
        }

        public IEnumerator GetEnumerator()
        {
            return item.RecipientList.ToArray().GetEnumerator();
        }
    }

    public class Recipient
    {
        private static readonly Regex mail = new Regex(@"^\s*(?:(?<name>[^<]*)<)?(?<addr>[^<>\s@]+@[^<>\s@]+\.[^<>\s@]+)>?\s*$");
        private readonly OutlookItem item;

        internal Recipient(OutlookItem item, string name)
        {
            this.item = item;
            Name = name;
            Address = "";
            Type = (int)OlMailRecipientType.olTo;
        }

        public string Name { get; set; }

        /// <summary>Empty until resolved.</summary>
        public string Address { get; internal set; }

        public bool Resolved { get; internal set; }

        public bool Sendable
        {
            get { return Resolved; }
            set { }
        }

        /// <summary>OlMailRecipientType: 1 = To, 2 = CC, 3 = BCC.</summary>
        public int Type { get; set; }

        public int Index
        {
            get { return item.RecipientList.IndexOf(this) + 1; }
        }

        /// <summary>An e-mail address resolves to itself; else a contact's full name or e-mail.</summary>
        public bool Resolve()
        {
            Match m = mail.Match(Name);
            if (m.Success)
            {
                Address = m.Groups["addr"].Value;
                string display = m.Groups["name"].Value.Trim().Trim('"');
                Name = display.Length > 0 ? display : Address;
                Resolved = true;
                return true;
            }
            foreach (OutlookItem stored in item.Store.Default(OlDefaultFolders.olFolderContacts).List)
            {
                ContactItem contact = stored as ContactItem;
                if (contact == null)
                {
                    continue;
                }
                string key = Name.Trim();
                bool byName = contact.FullName.Length > 0 && string.Equals(contact.FullName, key, StringComparison.OrdinalIgnoreCase);
                bool byMail2 = contact.Email2Address.Length > 0 && string.Equals(contact.Email2Address, key, StringComparison.OrdinalIgnoreCase);
                if (byName || byMail2)
                {
                    Address = byMail2 || contact.Email1Address.Length == 0 ? contact.Email2Address : contact.Email1Address;
                    Name = contact.FullName;
                    Resolved = Address.Length > 0;
                    return Resolved;
                }
            }
            Resolved = false;
            return false;
        }

        public void Delete()
        {
            item.RecipientList.Remove(this);
        }
    }

    public class Attachments : IEnumerable
    {
        private readonly OutlookItem item;

        internal Attachments(OutlookItem item)
        {
            this.item = item;
        }

        public int Count
        {
            get { return item.AttachmentList.Count; }
        }

        public Attachment this[object Index]
        {
            get { return item.AttachmentList[Convert.ToInt32(Index) - 1]; }
        }

        /// <summary>Attaches a copy of a file.</summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            string path = Source.ToString();
            string file = Path.GetFileName(path);
            string display = DisplayName == null || DisplayName is System.Reflection.Missing ? file : DisplayName.ToString();
            Attachment attachment = new Attachment(item, file, display, File.ReadAllBytes(path));
            item.AttachmentList.Add(attachment);
            return attachment;
        }

        public void Remove(int Index)
        {
            item.AttachmentList.RemoveAt(Index - 1);
        }

        public IEnumerator GetEnumerator()
        {
            return item.AttachmentList.ToArray().GetEnumerator();
        }
    }

    public class Attachment
    {
        private readonly OutlookItem item;
        internal readonly byte[] Data;

        internal Attachment(OutlookItem item, string fileName, string displayName, byte[] data)
        {
            this.item = item;
            FileName = fileName;
            DisplayName = displayName;
            Data = data;
        }

        public string FileName { get; private set; }

        public string DisplayName { get; set; }

        public int Size
        {
            get { return Data.Length; }
        }

        public int Index
        {
            get { return item.AttachmentList.IndexOf(this) + 1; }
        }

        /// <summary>Writes the attachment's bytes to a file.</summary>
        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, Data);
        }

        public void Delete()
        {
            item.AttachmentList.Remove(this);
        }
    }
}
