// A plain stand-in for Outlook (not the real thing): application, namespace, explorer, folders.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ApplicationEvents_10_QuitEventHandler();
    public delegate void ApplicationEvents_11_ItemContextMenuDisplayEventHandler(CommandBar CommandBar, Selection Selection);
    public delegate void ApplicationEvents_11_FolderContextMenuDisplayEventHandler(CommandBar CommandBar, MAPIFolder Folder);
    public delegate void ExplorerEvents_10_FolderSwitchEventHandler();
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
    public delegate void MAPIFolderEvents_12_BeforeItemMoveEventHandler(object Item, MAPIFolder MoveTo, ref bool Cancel);
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);
    public delegate void ItemsEvents_ItemChangeEventHandler(object Item);
    public delegate void ItemsEvents_ItemRemoveEventHandler();

    public interface ApplicationEvents_10_Event
    {
        event ApplicationEvents_10_QuitEventHandler Quit;
    }

    public interface ApplicationEvents_11_Event
    {
        event ApplicationEvents_11_ItemContextMenuDisplayEventHandler ItemContextMenuDisplay;
        event ApplicationEvents_11_FolderContextMenuDisplayEventHandler FolderContextMenuDisplay;
    }

    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
    }

    public interface MAPIFolderEvents_12_Event
    {
        event MAPIFolderEvents_12_BeforeItemMoveEventHandler BeforeItemMove;
    }

    public interface ItemsEvents_Event
    {
        event ItemsEvents_ItemAddEventHandler ItemAdd;
        event ItemsEvents_ItemChangeEventHandler ItemChange;
        event ItemsEvents_ItemRemoveEventHandler ItemRemove;
    }

    public class Application : ApplicationEvents_10_Event, ApplicationEvents_11_Event
    {
        private readonly Explorer explorer;
        private readonly NameSpace session;

        /// <summary>Stand-in only: opens (or creates) the mailbox store file; null keeps it in memory.</summary>
        public Application(string storeFilePath)
        {
            Store = new MailStore(storeFilePath);
            session = new NameSpace(Store);
            explorer = new Explorer(Store.Default(OlDefaultFolders.olFolderInbox));
        }

        public event ApplicationEvents_10_QuitEventHandler Quit;
        public event ApplicationEvents_11_ItemContextMenuDisplayEventHandler ItemContextMenuDisplay;
        public event ApplicationEvents_11_FolderContextMenuDisplayEventHandler FolderContextMenuDisplay;

        /// <summary>Stand-in only: the store behind this application.</summary>
        public MailStore Store { get; private set; }

        public string Version
        {
            get { return "16.0.0.0"; }
        }

        public NameSpace Session
        {
            get { return session; }
        }

        public Explorer ActiveExplorer()
        {
            return explorer;
        }

        public NameSpace GetNamespace(string Type)
        {
            return session;
        }

        /// <summary>A new unsaved item for the default folder of its type.</summary>
        public object CreateItem(OlItemType ItemType)
        {
            OlDefaultFolders role = ItemType == OlItemType.olContactItem ? OlDefaultFolders.olFolderContacts
                : ItemType == OlItemType.olAppointmentItem ? OlDefaultFolders.olFolderCalendar
                : ItemType == OlItemType.olTaskItem ? OlDefaultFolders.olFolderTasks : OlDefaultFolders.olFolderInbox;
            return Store.Default(role).WrapItems().Add(ItemType);
        }

        /// <summary>Stand-in only: raises Quit, as Outlook does when it closes.</summary>
        public void RaiseQuit()
        {
            ApplicationEvents_10_QuitEventHandler handler = Quit;
            if (handler != null)
            {
                Sink.Run(() => handler(), "Quit");
            }
        }

        /// <summary>Stand-in only: raises ItemContextMenuDisplay for the explorer's selection and returns the filled bar.</summary>
        public CommandBar RaiseItemContextMenuDisplay()
        {
            CommandBar bar = new CommandBar("Context Menu");
            Selection selection = explorer.Selection;
            ApplicationEvents_11_ItemContextMenuDisplayEventHandler handler = ItemContextMenuDisplay;
            if (handler != null)
            {
                Sink.Run(() => handler(bar, selection), "ItemContextMenuDisplay");
            }
            return bar;
        }

        /// <summary>Stand-in only: raises FolderContextMenuDisplay for a folder and returns the filled bar.</summary>
        public CommandBar RaiseFolderContextMenuDisplay(MAPIFolder folder)
        {
            CommandBar bar = new CommandBar("Folder Context Menu");
            MAPIFolder wrapper = folder.Target.Wrap();
            ApplicationEvents_11_FolderContextMenuDisplayEventHandler handler = FolderContextMenuDisplay;
            if (handler != null)
            {
                Sink.Run(() => handler(bar, wrapper), "FolderContextMenuDisplay");
            }
            return bar;
        }
    }

    public class NameSpace
    {
        private readonly MailStore store;

        internal NameSpace(MailStore store)
        {
            this.store = store;
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return store.Default(FolderType).Wrap();
        }

        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            return store.FindItem(EntryIDItem);
        }

        public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null)
        {
            return store.FindFolder(EntryIDFolder).Wrap();
        }
    }

    public class Explorer : ExplorerEvents_10_Event
    {
        private StoreFolder current;
        private List<object> selected = new List<object>();
        private readonly CommandBars commandBars = new CommandBars();

        internal Explorer(StoreFolder folder)
        {
            current = folder;
        }

        public event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;

        public CommandBars CommandBars
        {
            get { return commandBars; }
        }

        /// <summary>A snapshot of the selected items.</summary>
        public Selection Selection
        {
            get { return new Selection(selected); }
        }

        /// <summary>Setting it (stand-in: Outlook's own setter) switches folder and raises FolderSwitch.</summary>
        public MAPIFolder CurrentFolder
        {
            get
            {
                return current.Wrap();
            }
            set
            {
                current = value.Target;
                selected = new List<object>();
                ExplorerEvents_10_FolderSwitchEventHandler handler = FolderSwitch;
                if (handler != null)
                {
                    Sink.Run(() => handler(), "FolderSwitch");
                }
            }
        }

        /// <summary>Stand-in only: sets the selected items and raises SelectionChange.</summary>
        public void SetSelection(IEnumerable<object> items)
        {
            selected = new List<object>(items);
            ExplorerEvents_10_SelectionChangeEventHandler handler = SelectionChange;
            if (handler != null)
            {
                Sink.Run(() => handler(), "SelectionChange");
            }
        }
    }

    public class Selection : IEnumerable
    {
        private readonly List<object> items;

        internal Selection(List<object> items)
        {
            this.items = new List<object>(items);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public object this[object Index]
        {
            get { return items[Convert.ToInt32(Index) - 1]; }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>A fresh wrapper over a stored folder, as Outlook hands out.</summary>
    public class MAPIFolder : MAPIFolderEvents_12_Event
    {
        internal readonly StoreFolder Target;

        internal MAPIFolder(StoreFolder target)
        {
            Target = target;
        }

        public event MAPIFolderEvents_12_BeforeItemMoveEventHandler BeforeItemMove;

        public string EntryID
        {
            get { return Target.Id; }
        }

        public string Name
        {
            get { return Target.Name; }
        }

        public OlItemType DefaultItemType
        {
            get { return Target.ItemType; }
        }

        /// <summary>A new live collection over the folder's items each time.</summary>
        public Items Items
        {
            get { return Target.WrapItems(); }
        }

        internal void OnBeforeItemMove(object item, MAPIFolder to, ref bool cancel)
        {
            MAPIFolderEvents_12_BeforeItemMoveEventHandler handler = BeforeItemMove;
            if (handler != null)
            {
                bool c = cancel;
                Sink.Run(() => handler(item, to, ref c), "BeforeItemMove");
                cancel = c;
            }
        }
    }
}
