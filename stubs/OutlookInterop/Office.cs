// A plain stand-in for Outlook (not the real thing): Office command bars (menus and buttons).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Office.Core;

public enum MsoControlType
{
    msoControlButton = 1,
    msoControlPopup = 10
}

public enum MsoButtonStyle
{
    msoButtonCaption = 2
}

public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

public class CommandBars
{
    internal CommandBars()
    {
        ActiveMenuBar = new CommandBar(() => Changed?.Invoke(this, EventArgs.Empty));
    }

    // Stand-in only: raised whenever a control is added, deleted or changed.
    public event EventHandler Changed;

    public CommandBar ActiveMenuBar { get; }

    // Searches the menu bar and its popups by Tag (Type and Id are not used by the add-in).
    public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null)
    {
        return ActiveMenuBar.Controls.Find(Tag as string, Visible is bool && (bool)Visible);
    }
}

public class CommandBar
{
    // changed: called when a control is added, deleted or changed (a context menu passes nothing).
    internal CommandBar(Action changed = null)
    {
        Controls = new CommandBarControls(changed ?? (() => { }));
    }

    public CommandBarControls Controls { get; }
}

public class CommandBarControls : IEnumerable
{
    private readonly List<CommandBarControl> list = new List<CommandBarControl>();
    internal readonly Action Changed;

    internal CommandBarControls(Action changed)
    {
        Changed = changed;
    }

    // msoControlPopup makes a CommandBarPopup, anything else a CommandBarButton, added at the end.
    public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
    {
        bool popup = Type != null && !(Type is Missing) && Convert.ToInt32(Type) == (int)MsoControlType.msoControlPopup;
        CommandBarControl control = popup ? new CommandBarPopup(Changed) : (CommandBarControl)new CommandBarButton();
        control.Container = this;
        list.Add(control);
        Changed();
        return control;
    }

    public IEnumerator GetEnumerator() => list.ToArray().GetEnumerator();

    internal void Remove(CommandBarControl control)
    {
        list.Remove(control);
        Changed();
    }

    internal CommandBarControl Find(string tag, bool visibleOnly)
    {
        foreach (CommandBarControl c in list)
        {
            if ((tag == null || tag == c.Tag) && (!visibleOnly || c.Visible))
            {
                return c;
            }
            CommandBarControl inner = (c as CommandBarPopup)?.Controls.Find(tag, visibleOnly);
            if (inner != null)
            {
                return inner;
            }
        }
        return null;
    }
}

public class CommandBarControl
{
    private string caption = "";
    private bool enabled = true;
    private bool visible = true;
    internal CommandBarControls Container;

    public string Tag { get; set; } = "";
    public string Caption { get => caption; set => Change(ref caption, value ?? ""); }
    public bool Enabled { get => enabled; set => Change(ref enabled, value); }
    public bool Visible { get => visible; set => Change(ref visible, value); }

    public void Delete(object Temporary = null)
    {
        Container?.Remove(this);
        Container = null;
    }

    private void Change<T>(ref T field, T value)
    {
        field = value;
        Container?.Changed();
    }
}

public class CommandBarButton : CommandBarControl
{
    public event _CommandBarButtonEvents_ClickEventHandler Click;

    public MsoButtonStyle Style { get; set; }

    // Stand-in only: runs the button as a click does (raises Click; a handler's error is printed, not thrown).
    public void Execute()
    {
        bool cancel = false;
        Microsoft.Office.Interop.Outlook.Sink.Run(() => Click?.Invoke(this, ref cancel), "Click");
    }
}

public class CommandBarPopup : CommandBarControl
{
    internal CommandBarPopup(Action changed)
    {
        Controls = new CommandBarControls(changed);
    }

    public CommandBarControls Controls { get; }
}
