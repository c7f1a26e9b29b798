// A plain stand-in for Outlook (not the real thing): the explorer window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using OlApplication = Microsoft.Office.Interop.Outlook.Application;

namespace OutlookHost
{
    internal class ExplorerForm : Form
    {
        private readonly OlApplication app;
        private readonly Explorer explorer;
        private readonly MenuStrip menu = new MenuStrip();
        private readonly TreeView tree = new TreeView();
        private readonly ListView list = new ListView();
        private readonly ToolStripStatusLabel status = new ToolStripStatusLabel();
        private bool menuPending;
        private bool listPending;

        public ExplorerForm(OlApplication app)
        {
            this.app = app;
            explorer = app.ActiveExplorer();
            Text = "Mailbox - " + app.Store.Path;
            Size = new Size(900, 560);

            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
            Load += (s, e) => split.SplitterDistance = 200;
            tree.Dock = DockStyle.Fill;
            tree.HideSelection = false;
            list.Dock = DockStyle.Fill;
            list.View = View.Details;
            list.FullRowSelect = true;
            list.MultiSelect = true;
            list.HideSelection = false;
            list.Columns.Add("Subject / Name", 300);
            list.Columns.Add("From / E-mail / Detail", 260);
            list.Columns.Add("Modified", 150);
            split.Panel1.Controls.Add(tree);
            split.Panel2.Controls.Add(list);
            StatusStrip bar = new StatusStrip();
            bar.Items.Add(status);
            Controls.Add(split);
            Controls.Add(bar);
            Controls.Add(menu);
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
            list.SelectedIndexChanged += (s, e) => PushSelection();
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

        /// <summary>Shows the active menu bar's controls as the window's menu.</summary>
        public void RebuildMenu()
        {
            menuPending = false;
            menu.Items.Clear();
            AddControls(menu.Items, explorer.CommandBars.ActiveMenuBar.Controls);
        }

        private void Later(ref bool pending, System.Action action)
        {
            if (pending || !IsHandleCreated)
            {
                return;
            }
            pending = true;
            BeginInvoke(action);
        }

        private void AddControls(ToolStripItemCollection target, CommandBarControls controls)
        {
            foreach (CommandBarControl control in controls)
            {
                if (!control.Visible)
                {
                    continue;
                }
                if (control.BeginGroup && target.Count > 0)
                {
                    target.Add(new ToolStripSeparator());
                }
                ToolStripMenuItem item = new ToolStripMenuItem(control.Caption) { Enabled = control.Enabled, ToolTipText = control.TooltipText };
                CommandBarPopup popup = control as CommandBarPopup;
                CommandBarButton button = control as CommandBarButton;
                if (popup != null)
                {
                    AddControls(item.DropDownItems, popup.Controls);
                }
                else if (button != null)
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
            foreach (object o in folder.Items)
            {
                ListViewItem row = new ListViewItem(new[] { Title(o), Detail(o), ((OutlookItem)o).LastModificationTime.ToString("yyyy-MM-dd HH:mm:ss") });
                row.Tag = o;
                list.Items.Add(row);
            }
            list.EndUpdate();
            status.Text = folder.Name + ": " + list.Items.Count + " item(s)";
            PushSelection();
        }

        private static string Title(object o)
        {
            ContactItem contact = o as ContactItem;
            return contact != null ? contact.FullName : ((OutlookItem)o).Subject;
        }

        private static string Detail(object o)
        {
            if (o is MailItem)
            {
                MailItem mail = (MailItem)o;
                return mail.SenderEmailAddress.Length > 0 ? mail.SenderEmailAddress : "To: " + mail.To;
            }
            if (o is ContactItem)
            {
                return ((ContactItem)o).Email1Address;
            }
            if (o is AppointmentItem)
            {
                AppointmentItem a = (AppointmentItem)o;
                return a.Start.ToString("yyyy-MM-dd HH:mm") + " " + a.Location;
            }
            TaskItem t = (TaskItem)o;
            return t.Status.ToString().Replace("olTask", "");
        }

        private List<OutlookItem> Selected()
        {
            return list.SelectedItems.Cast<ListViewItem>().Select(r => (OutlookItem)r.Tag).ToList();
        }

        private void PushSelection()
        {
            explorer.SetSelection(Selected().Cast<object>());
        }

        private void ShowItemMenu(Point at)
        {
            ListViewItem hit = list.GetItemAt(at.X, at.Y);
            if (hit != null && !hit.Selected)
            {
                list.SelectedItems.Clear();
                hit.Selected = true;
            }
            PushSelection();
            if (list.SelectedItems.Count == 0)
            {
                return;
            }
            CommandBar bar = app.RaiseItemContextMenuDisplay();
            ContextMenuStrip strip = new ContextMenuStrip();
            AddControls(strip.Items, bar.Controls);
            if (strip.Items.Count > 0)
            {
                strip.Items.Add(new ToolStripSeparator());
            }
            strip.Items.Add("Edit", null, (s, e) => EditSelected());
            strip.Items.Add("Delete", null, (s, e) => Run("Delete", () => Selected().ForEach(i => i.Delete())));
            ToolStripMenuItem move = new ToolStripMenuItem("Move to...");
            foreach (MAPIFolder folder in app.Store.GetFolders())
            {
                if (folder.EntryID != explorer.CurrentFolder.EntryID)
                {
                    MAPIFolder to = folder;
                    move.DropDownItems.Add(folder.Name, null, (s, e) => Run("Move", () => Selected().ForEach(i => i.Move(to))));
                }
            }
            strip.Items.Add(move);
            strip.Show(list, at);
        }

        private void ShowFolderMenu(MAPIFolder folder, Point at)
        {
            CommandBar bar = app.RaiseFolderContextMenuDisplay(folder);
            ContextMenuStrip strip = new ContextMenuStrip();
            AddControls(strip.Items, bar.Controls);
            if (strip.Items.Count > 0)
            {
                strip.Items.Add(new ToolStripSeparator());
            }
            strip.Items.Add("New item", null, (s, e) =>
            {
                OutlookItem item = (OutlookItem)folder.Items.Add(folder.DefaultItemType);
                if (EditDialog.Edit(this, item))
                {
                    Run("New item", item.Save);
                }
            });
            strip.Show(tree, at);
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
}
