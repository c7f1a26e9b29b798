// A plain stand-in for Outlook (not the real thing): application, namespace, explorer, folders.
using System;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook;

public delegate void ApplicationEvents_10_QuitEventHandler();
public delegate void ApplicationEvents_11_ItemContextMenuDisplayEventHandler(CommandBar CommandBar, Selection Selection);
public delegate void ApplicationEvents_11_FolderContextMenuDisplayEventHandler(CommandBar CommandBar, MAPIFolder Folder);
public delegate void ExplorerEvents_10_FolderSwitchEventHandler();
public delegate void MAPIFolderEvents_12_BeforeItemMoveEventHandler(object Item, MAPIFolder MoveTo, ref bool Cancel);
public delegate void ItemsEvents_ItemAddEventHandler(object Item);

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
}

public interface MAPIFolderEvents_12_Event
{
    event MAPIFolderEvents_12_BeforeItemMoveEventHandler BeforeItemMove;
}

public interface ItemsEvents_Event
{
    event ItemsEvents_ItemAddEventHandler ItemAdd;
}

public class Application : ApplicationEvents_10_Event, ApplicationEvents_11_Event
{
    private readonly Explorer explorer;
    private readonly NameSpace session;

    // Stand-in only: opens (or creates) the mailbox store file; null keeps it in memory.
    public Application(string storeFilePath)
    {
        Store = new MailStore(storeFilePath);
        session = new NameSpace(Store);
        explorer = new Explorer(Store.Default(OlDefaultFolders.olFolderInbox));
    }

    public event ApplicationEvents_10_QuitEventHandler Quit;
    public event ApplicationEvents_11_ItemContextMenuDisplayEventHandler ItemContextMenuDisplay;
    public event ApplicationEvents_11_FolderContextMenuDisplayEventHandler FolderContextMenuDisplay;

    // Stand-in only: the store behind this application.
    public MailStore Store { get; }

    public string Version => "16.0.0.0";

    public Explorer ActiveExplorer() => explorer;

    public NameSpace GetNamespace(string Type) => session;

    // Stand-in only: raises Quit, as Outlook does when it closes.
    public void RaiseQuit()
    {
        Sink.Run(() => Quit?.Invoke(), "Quit");
    }

    // Stand-in only: raises ItemContextMenuDisplay for the explorer's selection; returns the bar the add-in filled.
    public CommandBar RaiseItemContextMenuDisplay()
    {
        CommandBar bar = new CommandBar();
        Selection selection = explorer.Selection;
        Sink.Run(() => ItemContextMenuDisplay?.Invoke(bar, selection), "ItemContextMenuDisplay");
        return bar;
    }

    // Stand-in only: raises FolderContextMenuDisplay for a folder; returns the bar the add-in filled.
    public CommandBar RaiseFolderContextMenuDisplay(MAPIFolder folder)
    {
        CommandBar bar = new CommandBar();
        MAPIFolder wrapper = folder.Target.Wrap();
        Sink.Run(() => FolderContextMenuDisplay?.Invoke(bar, wrapper), "FolderContextMenuDisplay");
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

    public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) => store.Default(FolderType).Wrap();

    public object GetItemFromID(string EntryIDItem, object EntryIDStore = null) => store.FindItem(EntryIDItem);

    public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null) => store.FindFolder(EntryIDFolder).Wrap();
}

public class Explorer : ExplorerEvents_10_Event
{
    private StoreFolder current;
    private List<object> selected = new List<object>();

    internal Explorer(StoreFolder folder)
    {
        current = folder;
    }

    public event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;

    public CommandBars CommandBars { get; } = new CommandBars();

    // A snapshot of the selected items.
    public Selection Selection => new Selection(selected);

    // Setting it switches folder, clears the selection and raises FolderSwitch.
    public MAPIFolder CurrentFolder
    {
        get => current.Wrap();
        set
        {
            current = value.Target;
            selected = new List<object>();
            Sink.Run(() => FolderSwitch?.Invoke(), "FolderSwitch");
        }
    }

    // Stand-in only: sets the selected items.
    public void SetSelection(IEnumerable<object> items)
    {
        selected = new List<object>(items);
    }
}

public class Selection
{
    private readonly List<object> items;

    internal Selection(List<object> items)
    {
        this.items = new List<object>(items);
    }

    public int Count => items.Count;
    public object this[object Index] => items[Convert.ToInt32(Index) - 1];
}

// A fresh wrapper over a stored folder, as Outlook hands out.
public class MAPIFolder : MAPIFolderEvents_12_Event
{
    internal readonly StoreFolder Target;

    internal MAPIFolder(StoreFolder target)
    {
        Target = target;
    }

    public event MAPIFolderEvents_12_BeforeItemMoveEventHandler BeforeItemMove;

    public string EntryID => Target.Id;
    public string Name => Target.Name;
    public OlItemType DefaultItemType => Target.ItemType;

    // A new live collection over the folder's items each time.
    public Items Items => Target.WrapItems();

    internal void OnBeforeItemMove(object item, MAPIFolder to, ref bool cancel)
    {
        bool c = cancel;
        Sink.Run(() => BeforeItemMove?.Invoke(item, to, ref c), "BeforeItemMove");
        cancel = c;
    }
}
