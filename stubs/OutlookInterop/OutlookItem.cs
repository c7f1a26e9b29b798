// A plain stand-in for Outlook (not the real thing): the common part of every stored item.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook;

// Stand-in only: the base of the item classes. Fields are kept as strings by property name; the
// store file holds them as attributes of <item>.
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
        OutlookItem item = className == "ContactItem" ? new ContactItem()
            : className == "AppointmentItem" ? new AppointmentItem()
            : className == "TaskItem" ? new TaskItem() : (OutlookItem)new MailItem();
        item.Store = store;
        item.Folder = folder;
        item.EntryID = "";
        return item;
    }

    // Empty until the item is first saved.
    public string EntryID { get; private set; }

    public DateTime LastModificationTime => D(DateTime.Now);
    /// <summary>
    /// Internal here, while Outlook items expose CreationTime as a public read-only property.
    /// </summary>
    internal DateTime CreationTime => D(LastModificationTime);
    public string Subject { get => S(); set => Set(value); }
    public string Body { get => S(); set => Set(value); }
    public OlImportance Importance { get => E(OlImportance.olImportanceNormal); set => Set(value); }
    public OlSensitivity Sensitivity { get => E(OlSensitivity.olNormal); set => Set(value); }

    // The folder the item is in (a new wrapper); the add-in reads it late-bound (Utils.recordDeletedItem).
    public object Parent => Folder?.Wrap();

    public UserProperties UserProperties => new UserProperties(this);

    // Stamps LastModificationTime, stores the item (the first time into its folder) and writes the file.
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
            Set(now, "CreationTime");
            Folder.List.Add(this);
            Stored = true;
        }
        Set(now, "LastModificationTime");
        Store.Write();
        if (added)
        {
            Folder.RaiseItemAdd(this);
        }
    }

    // Moves the item to Deleted Items; from Deleted Items it is removed for good.
    public void Delete()
    {
        StoreFolder deleted = Store.Default(OlDefaultFolders.olFolderDeletedItems);
        Store.MoveItem(this, Folder == deleted ? null : deleted);
    }

    // Moves the item to another folder and returns it (its EntryID stays).
    public object Move(MAPIFolder DestFldr)
    {
        if (DestFldr.Target != Folder)
        {
            Store.MoveItem(this, DestFldr.Target);
        }
        return this;
    }

    internal string S([CallerMemberName] string name = null)
    {
        return fields.TryGetValue(name, out string value) ? value : "";
    }

    internal void Set(object value, [CallerMemberName] string name = null)
    {
        fields[name] = Sink.Text(value is Enum ? value.ToString() : value);
    }

    internal bool Has(string name)
    {
        return S(name).Length > 0;
    }

    internal DateTime D(DateTime fallback, [CallerMemberName] string name = null)
    {
        bool ok = DateTime.TryParse(S(name), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime value);
        return ok ? DateTime.SpecifyKind(value, DateTimeKind.Local) : fallback;
    }

    internal int I(int fallback, [CallerMemberName] string name = null)
    {
        return int.TryParse(S(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : fallback;
    }

    internal bool B(bool fallback, [CallerMemberName] string name = null)
    {
        return bool.TryParse(S(name), out bool value) ? value : fallback;
    }

    internal T E<T>(T fallback, [CallerMemberName] string name = null) where T : struct
    {
        return Has(name) && Enum.TryParse(S(name), out T value) ? value : fallback;
    }

    internal XElement ToXml()
    {
        XElement x = new XElement("item", new XAttribute("class", GetType().Name), new XAttribute("id", EntryID));
        foreach (KeyValuePair<string, string> f in fields)
        {
            x.Add(new XAttribute(f.Key, f.Value));
        }
        foreach (UserProperty p in PropertyList)
        {
            x.Add(new XElement("UserProperty", new XAttribute("name", p.Name), new XAttribute("type", p.Type), Sink.Text(p.Value)));
        }
        foreach (Recipient r in RecipientList)
        {
            x.Add(new XElement("Recipient", new XAttribute("name", r.Name), new XAttribute("address", r.Address),
                new XAttribute("resolved", r.Resolved), new XAttribute("type", r.Type)));
        }
        foreach (Attachment a in AttachmentList)
        {
            x.Add(new XElement("Attachment", new XAttribute("file", a.FileName), Convert.ToBase64String(a.Data)));
        }
        return x;
    }

    // Reads the item; true when it had no id and was given one.
    internal bool FromXml(XElement x)
    {
        EntryID = (string)x.Attribute("id") ?? "";
        foreach (XAttribute a in x.Attributes().Where(a => a.Name != "id" && a.Name != "class"))
        {
            fields[a.Name.LocalName] = a.Value;
        }
        foreach (XElement e in x.Elements())
        {
            string name = e.Name.LocalName;
            if (name == "UserProperty")
            {
                var type = (OlUserPropertyType)Enum.Parse(typeof(OlUserPropertyType), (string)e.Attribute("type") ?? "olText");
                PropertyList.Add(new UserProperty((string)e.Attribute("name"), type, e.Value));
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
                AttachmentList.Add(new Attachment((string)e.Attribute("file") ?? "attachment", Convert.FromBase64String(e.Value.Trim())));
            }
        }
        if (EntryID.Length > 0)
        {
            return false;
        }
        EntryID = MailStore.NewId();
        return true;
    }
}
