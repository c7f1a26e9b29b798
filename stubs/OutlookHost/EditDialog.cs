// A plain stand-in for Outlook (not the real thing): a plain dialog that edits an item's fields.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    internal static class EditDialog
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm";

        /// <summary>Shows the item's editable fields; on OK writes them to the item (the caller saves).</summary>
        public static bool Edit(IWin32Window owner, OutlookItem item)
        {
            Form form = new Form
            {
                Text = "Edit " + item.GetType().Name,
                Size = new Size(520, 600),
                StartPosition = FormStartPosition.CenterParent,
                MinimizeBox = false,
                MaximizeBox = false
            };
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 190));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            Dictionary<PropertyInfo, Control> editors = new Dictionary<PropertyInfo, Control>();
            foreach (PropertyInfo p in item.GetType().GetProperties())
            {
                if (!Editable(p))
                {
                    continue;
                }
                Control editor = Editor(p, p.GetValue(item, null));
                table.Controls.Add(new Label { Text = p.Name, AutoSize = true, Anchor = AnchorStyles.Left });
                table.Controls.Add(editor);
                editors[p] = editor;
            }
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            form.Controls.Add(table);
            form.Controls.Add(buttons);
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            while (form.ShowDialog(owner) == DialogResult.OK)
            {
                try
                {
                    Dictionary<PropertyInfo, object> values = new Dictionary<PropertyInfo, object>();
                    foreach (KeyValuePair<PropertyInfo, Control> e in editors)
                    {
                        values[e.Key] = Read(e.Key, e.Value);
                    }
                    foreach (KeyValuePair<PropertyInfo, object> v in values)
                    {
                        v.Key.SetValue(item, v.Value, null);
                    }
                    return true;
                }
                catch (FormatException ex)
                {
                    MessageBox.Show(form, ex.Message, "Edit", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            return false;
        }

        private static bool Editable(PropertyInfo p)
        {
            Type t = p.PropertyType;
            bool simple = t == typeof(string) || t == typeof(DateTime) || t == typeof(int) || t == typeof(bool) || t.IsEnum;
            return simple && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0
                && !p.Name.EndsWith("UTC") && p.Name != "Complete" && p.Name != "FullName";
        }

        private static Control Editor(PropertyInfo p, object value)
        {
            Type t = p.PropertyType;
            if (t == typeof(bool))
            {
                return new CheckBox { Checked = (bool)value };
            }
            if (t.IsEnum)
            {
                ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260 };
                box.Items.AddRange(Enum.GetNames(t));
                box.SelectedItem = value.ToString();
                return box;
            }
            string text = t == typeof(DateTime) ? ((DateTime)value).ToString(DateFormat, CultureInfo.InvariantCulture) : Convert.ToString(value);
            TextBox textBox = new TextBox { Text = text, Width = 280 };
            if (p.Name == "Body")
            {
                textBox.Multiline = true;
                textBox.Height = 80;
                textBox.ScrollBars = ScrollBars.Vertical;
            }
            return textBox;
        }

        private static object Read(PropertyInfo p, Control editor)
        {
            Type t = p.PropertyType;
            if (t == typeof(bool))
            {
                return ((CheckBox)editor).Checked;
            }
            if (t.IsEnum)
            {
                return Enum.Parse(t, (string)((ComboBox)editor).SelectedItem);
            }
            string text = editor.Text;
            if (t == typeof(DateTime))
            {
                DateTime when;
                if (!DateTime.TryParseExact(text.Trim(), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out when))
                {
                    throw new FormatException(p.Name + ": expected a date as " + DateFormat);
                }
                return DateTime.SpecifyKind(when, DateTimeKind.Local);
            }
            if (t == typeof(int))
            {
                int number;
                if (!int.TryParse(text.Trim(), out number))
                {
                    throw new FormatException(p.Name + ": expected a whole number");
                }
                return number;
            }
            return text;
        }
    }
}
