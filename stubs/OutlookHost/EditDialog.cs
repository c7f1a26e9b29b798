// A plain stand-in for Outlook (not the real thing): a plain dialog that edits an item's fields.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace OutlookHost;

internal static class EditDialog
{
    private const string DateFormat = "yyyy-MM-dd HH:mm";

    // A label and an editor per writable simple field; on OK writes them to the item (the caller saves).
    public static bool Edit(IWin32Window owner, OutlookItem item)
    {
        // Unlike an Outlook inspector, which opens modeless with the item's full form, this is a
        // modal dialog that lists only string, DateTime, int, bool and enum properties.
        Form form = new Form { Text = "Edit " + item.GetType().Name, Size = new Size(520, 600), StartPosition = FormStartPosition.CenterParent };
        TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
        table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 190));
        table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        var editors = new Dictionary<PropertyInfo, Control>();
        foreach (PropertyInfo p in item.GetType().GetProperties().OrderBy(p => p.DeclaringType == typeof(OutlookItem) ? 0 : 1).Where(Editable))
        {
            table.Controls.Add(new Label { Text = p.Name, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(editors[p] = Editor(p, p.GetValue(item, null)));
        }
        table.Controls.Add(new Label());
        Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
        Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
        buttons.Controls.AddRange(new Control[] { cancel, ok });
        form.Controls.AddRange(new Control[] { table, buttons });
        form.AcceptButton = ok;
        form.CancelButton = cancel;
        while (form.ShowDialog(owner) == DialogResult.OK)
        {
            try
            {
                var values = editors.ToDictionary(e => e.Key, e => Read(e.Key, e.Value));
                foreach (var v in values)
                {
                    v.Key.SetValue(item, v.Value, null);
                }
                return true;
            }
            catch (System.Exception ex)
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
        return simple && p.GetSetMethod() != null && p.GetGetMethod() != null;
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
        string text = value is DateTime d ? d.ToString(DateFormat, CultureInfo.InvariantCulture) : Convert.ToString(value);
        bool body = p.Name == "Body";
        return new TextBox { Text = text, Width = 280, Multiline = body, Height = body ? 80 : 20, ScrollBars = ScrollBars.Vertical };
    }

    private static object Read(PropertyInfo p, Control editor)
    {
        Type t = p.PropertyType;
        if (t == typeof(bool))
        {
            return ((CheckBox)editor).Checked;
        }
        if (t == typeof(DateTime))
        {
            if (!DateTime.TryParseExact(editor.Text.Trim(), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime when))
            {
                throw new FormatException(p.Name + ": expected a date as " + DateFormat);
            }
            return DateTime.SpecifyKind(when, DateTimeKind.Local);
        }
        return TypeDescriptor.GetConverter(t).ConvertFromInvariantString(editor.Text.Trim() == "" && t == typeof(int) ? "0" : editor.Text);
    }
}
