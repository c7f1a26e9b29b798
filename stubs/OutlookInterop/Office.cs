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
    msoButtonAutomatic = 0,
    msoButtonIcon = 1,
    msoButtonCaption = 2,
    msoButtonIconAndCaption = 3,
    msoButtonWrapCaption = 14
}

public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

public class CommandBars
{
    public CommandBars()
    {
        ActiveMenuBar = new CommandBar("Menu Bar", () => Changed?.Invoke(this, EventArgs.Empty));
    }

    // Stand-in only: raised whenever a control is added, deleted or changed.
    public event EventHandler Changed;

    public CommandBar ActiveMenuBar { get; }

    public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null)
    {
        return ActiveMenuBar.Controls.Find(Type, Id, Tag, Visible);
    }
}

public class CommandBar
{
    // Stand-in only: a detached bar, e.g. a context menu.
    public CommandBar(string name) : this(name, () => { })
    {
    }

    internal CommandBar(string name, Action changed)
    {
        Name = name;
        Controls = new CommandBarControls(changed, this);
    }

    public string Name { get; set; }
    public bool Visible { get; set; } = true;
    public CommandBarControls Controls { get; }

    // Searches this bar and its popups.
    public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null, object Recursive = null)
    {
        return Controls.Find(Type, Id, Tag, Visible);
    }
}

public class CommandBarControls : IEnumerable
{
    private readonly List<CommandBarControl> list = new List<CommandBarControl>();
    internal readonly Action Changed;
    private readonly object owner;

    internal CommandBarControls(Action changed, object owner)
    {
        Changed = changed;
        this.owner = owner;
    }

    public int Count => list.Count;

    // 1-based index.
    public CommandBarControl this[object Index] => list[Convert.ToInt32(Index) - 1];

    // msoControlPopup makes a CommandBarPopup, anything else a CommandBarButton; Before is a 1-based position.
    public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
    {
        var type = Given(Type) ? (MsoControlType)Convert.ToInt32(Type) : MsoControlType.msoControlButton;
        CommandBarControl control = type == MsoControlType.msoControlPopup ? new CommandBarPopup(Changed) : (CommandBarControl)new CommandBarButton();
        control.Type = type;
        control.Id = Given(Id) ? Convert.ToInt32(Id) : 1;
        control.Parameter = Given(Parameter) ? Parameter.ToString() : "";
        control.Parent = owner;
        control.Container = this;
        int at = Given(Before) ? Convert.ToInt32(Before) - 1 : list.Count;
        list.Insert(Math.Max(0, Math.Min(at, list.Count)), control);
        Changed();
        return control;
    }

    public IEnumerator GetEnumerator() => list.ToArray().GetEnumerator();

    internal void Remove(CommandBarControl control)
    {
        list.Remove(control);
        Changed();
    }

    internal CommandBarControl Find(object type, object id, object tag, object visible)
    {
        foreach (CommandBarControl c in list)
        {
            if ((!Given(type) || Convert.ToInt32(type) == (int)c.Type) && (!Given(id) || Convert.ToInt32(id) == c.Id)
                && (!Given(tag) || tag.ToString() == c.Tag) && (!Given(visible) || !Convert.ToBoolean(visible) || c.Visible))
            {
                return c;
            }
            CommandBarControl inner = (c as CommandBarPopup)?.Controls.Find(type, id, tag, visible);
            if (inner != null)
            {
                return inner;
            }
        }
        return null;
    }

    private static bool Given(object value) => value != null && !(value is Missing);
}

public class CommandBarControl
{
    private string caption = "";
    private bool enabled = true;
    private bool visible = true;
    private bool beginGroup;
    internal CommandBarControls Container;

    public MsoControlType Type { get; internal set; }
    public int Id { get; internal set; }
    public object Parent { get; internal set; }
    public string Parameter { get; set; }
    public string Tag { get; set; } = "";
    public string TooltipText { get; set; } = "";
    public string Caption { get => caption; set => Change(ref caption, value ?? ""); }
    public bool Enabled { get => enabled; set => Change(ref enabled, value); }
    public bool Visible { get => visible; set => Change(ref visible, value); }
    public bool BeginGroup { get => beginGroup; set => Change(ref beginGroup, value); }

    public void Delete(object Temporary = null)
    {
        Container?.Remove(this);
        Container = null;
    }

    protected void Change<T>(ref T field, T value)
    {
        field = value;
        Container?.Changed();
    }
}

public class CommandBarButton : CommandBarControl
{
    private MsoButtonStyle style;

    public event _CommandBarButtonEvents_ClickEventHandler Click;

    public MsoButtonStyle Style { get => style; set => Change(ref style, value); }
    public int FaceId { get; set; }

    // A picture (IPictureDisp in Office); the stand-in only keeps it.
    public object Picture { get; set; }

    public object Mask { get; set; }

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
        Controls = new CommandBarControls(changed, this);
    }

    public CommandBarControls Controls { get; }
}
