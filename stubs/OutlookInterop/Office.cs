// A plain stand-in for Outlook (not the real thing): Office command bars (menus and buttons).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoControlType
    {
        msoControlCustom = 0,
        msoControlButton = 1,
        msoControlEdit = 2,
        msoControlDropdown = 3,
        msoControlComboBox = 4,
        msoControlPopup = 10
    }

    public enum MsoButtonStyle
    {
        msoButtonAutomatic = 0,
        msoButtonIcon = 1,
        msoButtonCaption = 2,
        msoButtonIconAndCaption = 3,
        msoButtonIconAndWrapCaption = 7,
        msoButtonIconAndCaptionBelow = 11,
        msoButtonWrapCaption = 14,
        msoButtonIconAndWrapCaptionBelow = 15
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    /// <summary>Stand-in only: tells a host that a bar or a control changed.</summary>
    internal class ChangeSink
    {
        public event EventHandler Changed;

        public void Raise()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    internal static class Arg
    {
        public static bool Given(object value)
        {
            return value != null && !(value is System.Reflection.Missing);
        }
    }

    public class CommandBars : IEnumerable
    {
        private readonly ChangeSink sink = new ChangeSink();
        private readonly CommandBar menuBar;

        public CommandBars()
        {
            menuBar = new CommandBar("Menu Bar", sink);
        }

        /// <summary>Stand-in only: raised whenever a control is added, deleted or changed.</summary>
        public event EventHandler Changed
        {
            add { sink.Changed += value; }
            remove { sink.Changed -= value; }
        }

        public CommandBar ActiveMenuBar
        {
            get { return menuBar; }
        }

        public int Count
        {
            get { return 1; }
        }

        public CommandBar this[object Index]
        {
            get
            {
                if (Index is int && (int)Index == 1 || menuBar.Name.Equals(Index))
                {
                    return menuBar;
                }
                throw new ArgumentException("No command bar " + Index);
            }
        }

        public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null)
        {
            return menuBar.FindControl(Type, Id, Tag, Visible, true);
        }

        public IEnumerator GetEnumerator()
        {
            return new[] { menuBar }.GetEnumerator();
        }
    }

    public class CommandBar
    {
        private readonly CommandBarControls controls;

        /// <summary>Stand-in only: a detached bar, e.g. a context menu.</summary>
        public CommandBar(string name) : this(name, new ChangeSink())
        {
        }

        internal CommandBar(string name, ChangeSink sink)
        {
            Name = name;
            Visible = true;
            Enabled = true;
            controls = new CommandBarControls(sink, this);
        }

        public string Name { get; set; }

        public bool Visible { get; set; }

        public bool Enabled { get; set; }

        public CommandBarControls Controls
        {
            get { return controls; }
        }

        public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null, object Recursive = null)
        {
            return controls.Find(Type, Id, Tag, Visible);
        }
    }

    public class CommandBarControls : IEnumerable
    {
        private readonly List<CommandBarControl> list = new List<CommandBarControl>();
        internal readonly ChangeSink Sink;
        internal readonly object Owner;

        internal CommandBarControls(ChangeSink sink, object owner)
        {
            Sink = sink;
            Owner = owner;
        }

        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>1-based index, or a control's caption.</summary>
        public CommandBarControl this[object Index]
        {
            get
            {
                if (Index is string)
                {
                    CommandBarControl found = list.Find(c => c.Caption == (string)Index);
                    if (found == null)
                    {
                        throw new ArgumentException("No control " + Index);
                    }
                    return found;
                }
                return list[Convert.ToInt32(Index) - 1];
            }
        }

        public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            MsoControlType type = Arg.Given(Type) ? (MsoControlType)Convert.ToInt32(Type) : MsoControlType.msoControlButton;
            CommandBarControl control;
            if (type == MsoControlType.msoControlPopup)
            {
                control = new CommandBarPopup(Sink);
            }
            else
            {
                control = new CommandBarButton();
            }
            control.Type = type;
            control.Id = Arg.Given(Id) ? Convert.ToInt32(Id) : 1;
            control.Parameter = Arg.Given(Parameter) ? Parameter.ToString() : "";
            control.Parent = Owner;
            control.Container = this;
            int at = Arg.Given(Before) ? Convert.ToInt32(Before) - 1 : list.Count;
            list.Insert(Math.Max(0, Math.Min(at, list.Count)), control);
            Sink.Raise();
            return control;
        }

        internal void Remove(CommandBarControl control)
        {
            if (list.Remove(control))
            {
                Sink.Raise();
            }
        }

        internal CommandBarControl Find(object type, object id, object tag, object visible)
        {
            foreach (CommandBarControl control in list)
            {
                bool match = (!Arg.Given(type) || Convert.ToInt32(type) == (int)control.Type)
                    && (!Arg.Given(id) || Convert.ToInt32(id) == control.Id)
                    && (!Arg.Given(tag) || tag.ToString() == control.Tag)
                    && (!Arg.Given(visible) || !Convert.ToBoolean(visible) || control.Visible);
                if (match)
                {
                    return control;
                }
                CommandBarPopup popup = control as CommandBarPopup;
                if (popup != null)
                {
                    CommandBarControl inner = popup.Controls.Find(type, id, tag, visible);
                    if (inner != null)
                    {
                        return inner;
                    }
                }
            }
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToArray().GetEnumerator();
        }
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

        public string Caption
        {
            get { return caption; }
            set { caption = value ?? ""; Changed(); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; Changed(); }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; Changed(); }
        }

        public bool BeginGroup
        {
            get { return beginGroup; }
            set { beginGroup = value; Changed(); }
        }

        public int Index
        {
            get
            {
                int i = 1;
                foreach (object c in Container)
                {
                    if (c == this)
                    {
                        return i;
                    }
                    i++;
                }
                return 0;
            }
        }

        public void Delete(object Temporary = null)
        {
            if (Container != null)
            {
                Container.Remove(this);
                Container = null;
            }
        }

        protected void Changed()
        {
            if (Container != null)
            {
                Container.Sink.Raise();
            }
        }
    }

    public class CommandBarButton : CommandBarControl
    {
        private MsoButtonStyle style = MsoButtonStyle.msoButtonAutomatic;

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public MsoButtonStyle Style
        {
            get { return style; }
            set { style = value; Changed(); }
        }

        public int FaceId { get; set; }

        /// <summary>A picture (IPictureDisp in Office); the stand-in only keeps it.</summary>
        public object Picture { get; set; }

        public object Mask { get; set; }

        /// <summary>Runs the button as a click would: raises Click.</summary>
        public void Execute()
        {
            bool cancel = false;
            Click?.Invoke(this, ref cancel);
        }
    }

    public class CommandBarPopup : CommandBarControl
    {
        private readonly CommandBarControls controls;

        internal CommandBarPopup(ChangeSink sink)
        {
            controls = new CommandBarControls(sink, this);
        }

        public CommandBarControls Controls
        {
            get { return controls; }
        }
    }
}
