// A plain stand-in for Outlook (not the real thing): the mailbox store kept in one XML file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Stand-in only. The folders and items of one mailbox, read from and written back to an XML
    /// file at every change (a null path keeps everything in memory).
    /// </summary>
    public class MailStore
    {
        private static readonly OlDefaultFolders[] defaults =
        {
            OlDefaultFolders.olFolderInbox, OlDefaultFolders.olFolderSentMail, OlDefaultFolders.olFolderDeletedItems,
            OlDefaultFolders.olFolderContacts, OlDefaultFolders.olFolderCalendar, OlDefaultFolders.olFolderTasks
        };
        private static readonly string[] defaultNames = { "Inbox", "Sent Items", "Deleted Items", "Contacts", "Calendar", "Tasks" };
        private static readonly OlItemType[] defaultTypes =
        {
            OlItemType.olMailItem, OlItemType.olMailItem, OlItemType.olMailItem,
            OlItemType.olContactItem, OlItemType.olAppointmentItem, OlItemType.olTaskItem
        };

        internal readonly List<StoreFolder> Folders = new List<StoreFolder>();

        public MailStore(string path)
        {
            Path = path;
            bool fix = false;
            if (path != null && File.Exists(path))
            {
                fix = Load(XDocument.Load(path).Root);
            }
            for (int i = 0; i < defaults.Length; i++)
            {
                if (Folders.Find(f => f.Role == defaults[i]) == null)
                {
                    Folders.Add(new StoreFolder(this, NewId(), defaultNames[i], defaultTypes[i], defaults[i]));
                    fix = true;
                }
            }
            if (fix)
            {
                Write();
            }
        }

        public string Path { get; private set; }

        /// <summary>Raised after every write (a save, delete, move or new item).</summary>
        public event EventHandler Changed;

        /// <summary>New wrappers over every folder, in store order.</summary>
        public List<MAPIFolder> GetFolders()
        {
            return Folders.ConvertAll(f => f.Wrap());
        }

        internal static string NewId()
        {
            return Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        internal static COMException NotFound(string what)
        {
            return new COMException("The operation failed. An object could not be found: " + what, unchecked((int)0x8004010F));
        }

        internal StoreFolder Default(OlDefaultFolders role)
        {
            StoreFolder folder = Folders.Find(f => f.Role == role);
            if (folder == null)
            {
                throw NotFound(role.ToString());
            }
            return folder;
        }

        internal StoreFolder FindFolder(string id)
        {
            StoreFolder folder = id == null ? null : Folders.Find(f => f.Id == id);
            if (folder == null)
            {
                throw NotFound("folder " + id);
            }
            return folder;
        }

        internal OutlookItem FindItem(string id)
        {
            foreach (StoreFolder folder in Folders)
            {
                OutlookItem item = folder.List.Find(i => i.EntryID == id);
                if (item != null)
                {
                    return item;
                }
            }
            throw NotFound("item " + id);
        }

        /// <summary>Moves a stored item; to == null deletes it for good. False when cancelled.</summary>
        internal bool MoveItem(OutlookItem item, StoreFolder to)
        {
            StoreFolder from = item.Folder;
            if (!item.Stored)
            {
                item.Folder = to;
                item.Removed = to == null;
                return true;
            }
            if (!from.RaiseBeforeItemMove(item, to == null ? null : to.Wrap()))
            {
                return false;
            }
            from.List.Remove(item);
            if (to == null)
            {
                item.Stored = false;
                item.Removed = true;
            }
            else
            {
                to.List.Add(item);
                item.Folder = to;
            }
            Write();
            from.RaiseItemRemove();
            if (to != null)
            {
                to.RaiseItemAdd(item);
            }
            return true;
        }

        /// <summary>Writes the whole store to its file at once.</summary>
        public void Write()
        {
            if (Path != null)
            {
                XElement root = new XElement("mailstore");
                foreach (StoreFolder folder in Folders)
                {
                    XElement f = new XElement("folder", new XAttribute("id", folder.Id), new XAttribute("name", folder.Name),
                        new XAttribute("type", folder.ItemType.ToString()));
                    if (folder.Role != 0)
                    {
                        f.Add(new XAttribute("default", folder.Role.ToString()));
                    }
                    foreach (OutlookItem item in folder.List)
                    {
                        f.Add(item.ToXml());
                    }
                    root.Add(f);
                }
                string temp = Path + ".tmp";
                new XDocument(root).Save(temp);
                if (File.Exists(Path))
                {
                    File.Delete(Path);
                }
                File.Move(temp, Path);
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private bool Load(XElement root)
        {
            bool fix = false;
            foreach (XElement f in root.Elements("folder"))
            {
                string id = (string)f.Attribute("id");
                if (string.IsNullOrEmpty(id))
                {
                    id = NewId();
                    fix = true;
                }
                OlItemType type = (OlItemType)Enum.Parse(typeof(OlItemType), (string)f.Attribute("type") ?? "olMailItem");
                OlDefaultFolders role = 0;
                if (f.Attribute("default") != null)
                {
                    role = (OlDefaultFolders)Enum.Parse(typeof(OlDefaultFolders), (string)f.Attribute("default"));
                }
                StoreFolder folder = new StoreFolder(this, id, (string)f.Attribute("name") ?? "Folder", type, role);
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

    /// <summary>Stand-in only: a stored folder; hands out fresh wrappers and holds them weakly.</summary>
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
            switch (type)
            {
                case OlItemType.olContactItem:
                    return "ContactItem";
                case OlItemType.olAppointmentItem:
                    return "AppointmentItem";
                case OlItemType.olTaskItem:
                    return "TaskItem";
                default:
                    return "MailItem";
            }
        }

        internal MAPIFolder Wrap()
        {
            MAPIFolder wrapper = new MAPIFolder(this);
            Keep(folderWrappers, wrapper);
            return wrapper;
        }

        internal Items WrapItems()
        {
            Items wrapper = new Items(this, null);
            Keep(itemsWrappers, wrapper);
            return wrapper;
        }

        private static void Keep(List<WeakReference> list, object wrapper)
        {
            list.RemoveAll(w => !w.IsAlive);
            list.Add(new WeakReference(wrapper));
        }

        private static List<T> Live<T>(List<WeakReference> list) where T : class
        {
            List<T> live = new List<T>();
            foreach (WeakReference w in list.ToArray())
            {
                T target = w.Target as T;
                if (target != null)
                {
                    live.Add(target);
                }
            }
            return live;
        }

        internal bool RaiseBeforeItemMove(OutlookItem item, MAPIFolder to)
        {
            bool cancel = false;
            foreach (MAPIFolder wrapper in Live<MAPIFolder>(folderWrappers))
            {
                wrapper.OnBeforeItemMove(item, to, ref cancel);
            }
            return !cancel;
        }

        internal void RaiseItemAdd(OutlookItem item)
        {
            foreach (Items wrapper in Live<Items>(itemsWrappers))
            {
                wrapper.OnItemAdd(item);
            }
        }

        internal void RaiseItemChange(OutlookItem item)
        {
            foreach (Items wrapper in Live<Items>(itemsWrappers))
            {
                wrapper.OnItemChange(item);
            }
        }

        internal void RaiseItemRemove()
        {
            foreach (Items wrapper in Live<Items>(itemsWrappers))
            {
                wrapper.OnItemRemove();
            }
        }
    }

    internal static class Sink
    {
        /// <summary>Outlook ignores errors thrown by an add-in's event handler; so does the stand-in.</summary>
        internal static void Run(System.Action action, string what)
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
            if (value == null)
            {
                return "";
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
