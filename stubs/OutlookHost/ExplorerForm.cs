// A plain stand-in for Outlook (not the real thing): the explorer window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using OlApplication = Microsoft.Office.Interop.Outlook.Application;

namespace OutlookHost;

internal class ExplorerForm : Form
{
    private readonly OlApplication app;
    private readonly Explorer explorer;
    private readonly MenuStrip menu = new MenuStrip();
    private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
    private readonly ListView list = new ListView
    {
        Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = true, HideSelection = false
    };
    private readonly ToolStripStatusLabel status = new ToolStripStatusLabel();
    private bool menuPending;
    private bool listPending;

    public ExplorerForm(OlApplication app)
    {
        this.app = app;
        explorer = app.ActiveExplorer();
        Text = "Mailbox - " + app.Store.Path;
        Size = new Size(900, 560);
        list.Columns.Add("Subject / Name", 300);
        list.Columns.Add("From / E-mail / Detail", 260);
        list.Columns.Add("Modified", 150);
        SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
        Load += (s, e) => split.SplitterDistance = 200;
        split.Panel1.Controls.Add(tree);
        split.Panel2.Controls.Add(list);
        StatusStrip bar = new StatusStrip();
        bar.Items.Add(status);
        Controls.AddRange(new Control[] { split, bar, menu });
        MainMenuStrip = menu;

        string current = explorer.CurrentFolder.EntryID;
        foreach (MAPIFolder folder in app.Store.GetFolders())
        {
            TreeNode node = tree.Nodes.Add(folder.Name);
            node.Tag = folder;
            if (folder.EntryID == current)
            {
                tree.SelectedNode = node;
            }
        }
        FillList();
        RebuildMenu();

        tree.AfterSelect += (s, e) =>
        {
            explorer.CurrentFolder = (MAPIFolder)e.Node.Tag;
            FillList();
        };
        tree.NodeMouseClick += (s, e) =>
        {
            if (e.Button == MouseButtons.Right)
            {
                ShowFolderMenu((MAPIFolder)e.Node.Tag, e.Location);
            }
        };
        list.SelectedIndexChanged += (s, e) => explorer.SetSelection(Selected());
        list.MouseUp += (s, e) =>
        {
            if (e.Button == MouseButtons.Right)
            {
                ShowItemMenu(e.Location);
            }
        };
        list.DoubleClick += (s, e) => EditSelected();
        explorer.CommandBars.Changed += (s, e) => Later(ref menuPending, RebuildMenu);
        app.Store.Changed += (s, e) => Later(ref listPending, FillList);
    }

    // Shows File plus the active menu bar's controls as the window's menu.
    public void RebuildMenu()
    {
        menuPending = false;
        menu.Items.Clear();
        ToolStripMenuItem file = new ToolStripMenuItem("File");
        file.DropDownItems.Add("Exit", null, (s, e) => Close());
        menu.Items.Add(file);
        AddControls(menu.Items, explorer.CommandBars.ActiveMenuBar.Controls);
    }

    private void Later(ref bool pending, System.Action action)
    {
        if (!pending && IsHandleCreated)
        {
            pending = true;
            BeginInvoke(action);
        }
    }

    private void AddControls(ToolStripItemCollection target, CommandBarControls controls)
    {
        foreach (CommandBarControl control in controls)
        {
            if (!control.Visible)
            {
                continue;
            }
            var item = new ToolStripMenuItem(control.Caption) { Enabled = control.Enabled };
            if (control is CommandBarPopup popup)
            {
                AddControls(item.DropDownItems, popup.Controls);
            }
            else if (control is CommandBarButton button)
            {
                item.Click += (s, e) => Run(button.Caption, button.Execute);
            }
            target.Add(item);
        }
    }

    private void Run(string what, System.Action action)
    {
        status.Text = what;
        action();
        FillList();
    }

    private void FillList()
    {
        listPending = false;
        MAPIFolder folder = explorer.CurrentFolder;
        list.BeginUpdate();
        list.Items.Clear();
        foreach (OutlookItem o in folder.Items)
        {
            string title = o is ContactItem c ? c.FullName : o.Subject;
            list.Items.Add(new ListViewItem(new[] { title, Detail(o), o.LastModificationTime.ToString("yyyy-MM-dd HH:mm:ss") }) { Tag = o });
        }
        list.EndUpdate();
        status.Text = folder.Name + ": " + list.Items.Count + " item(s)";
        explorer.SetSelection(Selected());
    }

    private static string Detail(OutlookItem o)
    {
        switch (o)
        {
            case MailItem m:
                return m.SenderEmailAddress.Length > 0 ? m.SenderEmailAddress : "To: " + m.To;
            case ContactItem c:
                return c.Email1Address;
            case AppointmentItem a:
                return a.Start.ToString("yyyy-MM-dd HH:mm") + " " + a.Location;
            default:
                return ((TaskItem)o).Status.ToString().Replace("olTask", "");
        }
    }

    private List<OutlookItem> Selected() => list.SelectedItems.Cast<ListViewItem>().Select(r => (OutlookItem)r.Tag).ToList();

    private void ShowItemMenu(Point at)
    {
        ListViewItem hit = list.GetItemAt(at.X, at.Y);
        if (hit != null && !hit.Selected)
        {
            list.SelectedItems.Clear();
            hit.Selected = true;
        }
        explorer.SetSelection(Selected());
        if (list.SelectedItems.Count == 0)
        {
            return;
        }
        ContextMenuStrip strip = Strip(app.RaiseItemContextMenuDisplay());
        strip.Items.Add("Edit", null, (s, e) => EditSelected());
        strip.Items.Add("Delete", null, (s, e) => Run("Delete", () => Selected().ForEach(i => i.Delete())));
        ToolStripMenuItem move = new ToolStripMenuItem("Move to...");
        foreach (MAPIFolder to in app.Store.GetFolders().Where(f => f.EntryID != explorer.CurrentFolder.EntryID))
        {
            move.DropDownItems.Add(to.Name, null, (s, e) => Run("Move", () => Selected().ForEach(i => i.Move(to))));
        }
        strip.Items.Add(move);
        strip.Show(list, at);
    }

    private void ShowFolderMenu(MAPIFolder folder, Point at)
    {
        ContextMenuStrip strip = Strip(app.RaiseFolderContextMenuDisplay(folder));
        strip.Items.Add("New item", null, (s, e) =>
        {
            // Outlook opens a new item in its own inspector window, while this host shows the
            // modal dialog and saves only on OK.
            OutlookItem item = (OutlookItem)folder.Items.Add(folder.DefaultItemType);
            if (EditDialog.Edit(this, item))
            {
                Run("New item", item.Save);
            }
        });
        strip.Show(tree, at);
    }

    // A context menu with the controls the add-in put on the bar, then the host's own entries.
    private ContextMenuStrip Strip(CommandBar bar)
    {
        ContextMenuStrip strip = new ContextMenuStrip();
        AddControls(strip.Items, bar.Controls);
        if (strip.Items.Count > 0)
        {
            strip.Items.Add(new ToolStripSeparator());
        }
        return strip;
    }

    private void EditSelected()
    {
        List<OutlookItem> items = Selected();
        if (items.Count > 0 && EditDialog.Edit(this, items[0]))
        {
            Run("Save", items[0].Save);
        }
    }
}
