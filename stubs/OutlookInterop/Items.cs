// A plain stand-in for Outlook (not the real thing): item collections with Restrict and Sort.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook;

public class Items : ItemsEvents_Event, IEnumerable
{
    private static readonly Regex clause = new Regex(
        @"\G\s*\[(?<p>[^\]]+)\]\s*(?<op><>|>=|<=|=|>|<)\s*(?:'(?<v>[^']*)'|""(?<v>[^""]*)""|(?<v>[^\s'""]+))\s*(?:(?<and>AND)\s+|$)",
        RegexOptions.IgnoreCase);
    private readonly StoreFolder folder;
    private List<OutlookItem> snapshot;

    // snapshot == null: live over the folder's items.
    internal Items(StoreFolder folder, List<OutlookItem> snapshot)
    {
        this.folder = folder;
        this.snapshot = snapshot;
    }

    public event ItemsEvents_ItemAddEventHandler ItemAdd;

    private List<OutlookItem> List => snapshot ?? folder.List;

    public int Count => List.Count;

    // 1-based index.
    public object this[object index]
    {
        get
        {
            // Outlook also accepts a string index that it matches against the default property,
            // while this stub passes every index through Convert.ToInt32.
            int at = Convert.ToInt32(index);
            if (at < 1 || at > List.Count)
            {
                throw new COMException("Array index out of bounds.", unchecked((int)0x8002000B));
            }
            return List[at - 1];
        }
    }

    // A new unsaved item for this folder; Save stores it.
    public object Add(object Type = null)
    {
        // Outlook also accepts a message class string as Type, while this stub only converts Type
        // to an OlItemType number.
        OlItemType type = Type == null || Type is Missing ? folder.ItemType : (OlItemType)Convert.ToInt32(Type);
        return OutlookItem.Create(StoreFolder.ClassOf(type), folder.Store, folder);
    }

    // A snapshot of the items matching "[Prop] op 'value'" clauses joined by AND.
    public Items Restrict(string Filter)
    {
        // Outlook filters also allow OR, NOT, parentheses and "@SQL=" DASL queries, while this
        // stub accepts only AND-joined clauses and throws COMException on anything else.
        var tests = new List<Func<OutlookItem, bool>>();
        int pos = 0;
        while (true)
        {
            Match m = clause.Match(Filter, pos);
            if (!m.Success)
            {
                throw new COMException("Cannot parse condition: " + Filter.Substring(pos), unchecked((int)0x80020009));
            }
            string name = m.Groups["p"].Value;
            string op = m.Groups["op"].Value;
            string value = m.Groups["v"].Value;
            tests.Add(i => Holds(Compare(Value(i, name), value), op));
            pos = m.Index + m.Length;
            if (!m.Groups["and"].Success)
            {
                break;
            }
        }
        return new Items(folder, List.Where(i => tests.All(t => t(i))).ToList());
    }

    // Orders this collection by "[Prop]"; it becomes a snapshot.
    public void Sort(string Property, object Descending = null)
    {
        string name = Property.Trim().Trim('[', ']');
        bool descending = Descending is bool && (bool)Descending;
        Func<OutlookItem, object> key = i => Value(i, name);
        List<OutlookItem> list = List.ToList();
        snapshot = (descending ? list.OrderByDescending(key, Comparer<object>.Default) : list.OrderBy(key, Comparer<object>.Default)).ToList();
    }

    public IEnumerator GetEnumerator() => List.ToArray().GetEnumerator();

    internal void OnItemAdd(object item)
    {
        Sink.Run(() => ItemAdd?.Invoke(item), "ItemAdd");
    }

    private static object Value(OutlookItem item, string name)
    {
        PropertyInfo p = item.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        if (p == null)
        {
            throw new COMException("The property \"" + name + "\" is unknown.", unchecked((int)0x80020009));
        }
        object v = p.GetValue(item, null);
        return v is Enum ? Convert.ToInt32(v) : v ?? "";
    }

    // Dates compare as dates, numbers as numbers, the rest as strings (case-insensitive).
    private static int Compare(object itemValue, string value)
    {
        CultureInfo c = CultureInfo.InvariantCulture;
        if (itemValue is DateTime)
        {
            if (!DateTime.TryParse(value, c, DateTimeStyles.None, out DateTime when))
            {
                when = DateTime.Parse(value, CultureInfo.CurrentCulture);
            }
            return ((DateTime)itemValue).CompareTo(when);
        }
        if (itemValue is int && double.TryParse(value, NumberStyles.Any, c, out double number))
        {
            return ((double)(int)itemValue).CompareTo(number);
        }
        return string.Compare(Sink.Text(itemValue), value, StringComparison.OrdinalIgnoreCase);
    }

    private static bool Holds(int c, string op)
    {
        switch (op)
        {
            case "=":
                return c == 0;
            case "<>":
                return c != 0;
            case ">":
                return c > 0;
            case ">=":
                return c >= 0;
            case "<":
                return c < 0;
            default:
                return c <= 0;
        }
    }
}
