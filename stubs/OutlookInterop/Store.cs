// A plain stand-in for Outlook (not the real thing): the mailbox store kept in one XML file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook;

// Stand-in only. The folders and items of one mailbox, read from an XML file and written back to
// it at every change (a null path keeps everything in memory).
public class MailStore
{
    private static readonly (OlDefaultFolders Role, string Name, OlItemType Type)[] defaults =
    {
        (OlDefaultFolders.olFolderInbox, "Inbox", OlItemType.olMailItem),
        (OlDefaultFolders.olFolderSentMail, "Sent Items", OlItemType.olMailItem),
        (OlDefaultFolders.olFolderDeletedItems, "Deleted Items", OlItemType.olMailItem),
        (OlDefaultFolders.olFolderContacts, "Contacts", OlItemType.olContactItem),
        (OlDefaultFolders.olFolderCalendar, "Calendar", OlItemType.olAppointmentItem),
        (OlDefaultFolders.olFolderTasks, "Tasks", OlItemType.olTaskItem)
    };

    internal readonly List<StoreFolder> Folders = new List<StoreFolder>();

    public MailStore(string path)
    {
        Path = path;
        bool fix = path != null && File.Exists(path) && Load(XDocument.Load(path).Root);
        foreach (var d in defaults.Where(d => Folders.All(f => f.Role != d.Role)))
        {
            Folders.Add(new StoreFolder(this, NewId(), d.Name, d.Type, d.Role));
            fix = true;
        }
        if (fix)
        {
            Write();
        }
    }

    public string Path { get; }

    // Raised after every write (a save, delete, move or new item).
    public event EventHandler Changed;

    // New wrappers over every folder, in store order.
    public List<MAPIFolder> GetFolders() => Folders.ConvertAll(f => f.Wrap());

    internal static string NewId() => Guid.NewGuid().ToString("N").ToUpperInvariant();

    internal static COMException NotFound(string what)
    {
        return new COMException("The operation failed. An object could not be found: " + what, unchecked((int)0x8004010F));
    }

    internal StoreFolder Default(OlDefaultFolders role) => Folders.Find(f => f.Role == role) ?? throw NotFound(role.ToString());

    internal StoreFolder FindFolder(string id) => Folders.Find(f => f.Id == id) ?? throw NotFound("folder " + id);

    internal OutlookItem FindItem(string id)
    {
        return Folders.SelectMany(f => f.List).FirstOrDefault(i => i.EntryID == id && id.Length > 0) ?? throw NotFound("item " + id);
    }

    // Moves a stored item (to == null deletes it for good); raises BeforeItemMove, then ItemAdd.
    internal void MoveItem(OutlookItem item, StoreFolder to)
    {
        StoreFolder from = item.Folder;
        if (!item.Stored)
        {
            item.Folder = to;
            item.Removed = to == null;
            return;
        }
        if (!from.RaiseBeforeItemMove(item, to?.Wrap()))
        {
            return;
        }
        from.List.Remove(item);
        item.Folder = to;
        item.Stored = to != null;
        item.Removed = to == null;
        to?.List.Add(item);
        Write();
        to?.RaiseItemAdd(item);
    }

    // Writes the whole store to its file.
    internal void Write()
    {
        if (Path != null)
        {
            XElement root = new XElement("mailstore");
            foreach (StoreFolder folder in Folders)
            {
                XElement f = new XElement("folder", new XAttribute("id", folder.Id), new XAttribute("name", folder.Name),
                    new XAttribute("type", folder.ItemType), folder.Role == 0 ? null : new XAttribute("default", folder.Role));
                f.Add(folder.List.Select(i => i.ToXml()));
                root.Add(f);
            }
            new XDocument(root).Save(Path + ".tmp");
            File.Delete(Path);
            File.Move(Path + ".tmp", Path);
        }
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private bool Load(XElement root)
    {
        bool fix = false;
        foreach (XElement f in root.Elements("folder"))
        {
            string id = (string)f.Attribute("id") ?? "";
            var type = (OlItemType)Enum.Parse(typeof(OlItemType), (string)f.Attribute("type") ?? "olMailItem");
            string role = (string)f.Attribute("default");
            var folder = new StoreFolder(this, id.Length > 0 ? id : NewId(), (string)f.Attribute("name") ?? "Folder", type,
                role == null ? 0 : (OlDefaultFolders)Enum.Parse(typeof(OlDefaultFolders), role));
            fix |= id.Length == 0;
            Folders.Add(folder);
            foreach (XElement x in f.Elements("item"))
            {
                OutlookItem item = OutlookItem.Create((string)x.Attribute("class") ?? StoreFolder.ClassOf(type), this, folder);
                fix |= item.FromXml(x);
                item.Stored = true;
                folder.List.Add(item);
            }
        }
        return fix;
    }
}

// Stand-in only: a stored folder. It hands out fresh wrappers and holds them weakly.
internal class StoreFolder
{
    internal readonly MailStore Store;
    internal readonly string Id;
    internal readonly string Name;
    internal readonly OlItemType ItemType;
    internal readonly OlDefaultFolders Role;
    internal readonly List<OutlookItem> List = new List<OutlookItem>();
    private readonly List<WeakReference> folderWrappers = new List<WeakReference>();
    private readonly List<WeakReference> itemsWrappers = new List<WeakReference>();

    internal StoreFolder(MailStore store, string id, string name, OlItemType type, OlDefaultFolders role)
    {
        Store = store;
        Id = id;
        Name = name;
        ItemType = type;
        Role = role;
    }

    internal static string ClassOf(OlItemType type)
    {
        return type == OlItemType.olContactItem ? "ContactItem" : type == OlItemType.olAppointmentItem ? "AppointmentItem"
            : type == OlItemType.olTaskItem ? "TaskItem" : "MailItem";
    }

    internal MAPIFolder Wrap() => Keep(folderWrappers, new MAPIFolder(this));

    internal Items WrapItems() => Keep(itemsWrappers, new Items(this, null));

    private static T Keep<T>(List<WeakReference> list, T wrapper)
    {
        list.RemoveAll(w => !w.IsAlive);
        list.Add(new WeakReference(wrapper));
        return wrapper;
    }

    private static List<T> Live<T>(List<WeakReference> list) where T : class
    {
        return list.ToArray().Select(w => w.Target as T).Where(t => t != null).ToList();
    }

    // False when a handler cancelled the move.
    internal bool RaiseBeforeItemMove(OutlookItem item, MAPIFolder to)
    {
        bool cancel = false;
        Live<MAPIFolder>(folderWrappers).ForEach(w => w.OnBeforeItemMove(item, to, ref cancel));
        return !cancel;
    }

    internal void RaiseItemAdd(OutlookItem item)
    {
        Live<Items>(itemsWrappers).ForEach(w => w.OnItemAdd(item));
    }
}

internal static class Sink
{
    // Outlook ignores errors thrown by an add-in's event handler; so does the stand-in (it prints them).
    internal static void Run(Action action, string what)
    {
        try
        {
            action();
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("[outlook stand-in] handler of " + what + " failed: " + ex);
        }
    }

    internal static string Text(object value)
    {
        return value is DateTime d ? d.ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture)
            : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
    }
}
