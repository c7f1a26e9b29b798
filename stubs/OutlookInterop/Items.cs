// A plain stand-in for Outlook (not the real thing): item collections with Restrict and Sort.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    public class Items : ItemsEvents_Event, IEnumerable
    {
        private readonly StoreFolder folder;
        private List<OutlookItem> snapshot;
        private int cursor;

        internal Items(StoreFolder folder, List<OutlookItem> snapshot)
        {
            this.folder = folder;
            this.snapshot = snapshot;
        }

        public event ItemsEvents_ItemAddEventHandler ItemAdd;
        public event ItemsEvents_ItemChangeEventHandler ItemChange;
        public event ItemsEvents_ItemRemoveEventHandler ItemRemove;

        private List<OutlookItem> List
        {
            get { return snapshot ?? folder.List; }
        }

        public int Count
        {
            get { return List.Count; }
        }

        /// <summary>1-based index (or a subject).</summary>
        public object this[object index]
        {
            get
            {
                if (index is string)
                {
                    OutlookItem found = List.Find(i => i.Subject == (string)index);
                    if (found == null)
                    {
                        throw MailStore.NotFound((string)index);
                    }
                    return found;
                }
                int at = Convert.ToInt32(index);
                if (at < 1 || at > List.Count)
                {
                    throw new COMException("Array index out of bounds.", unchecked((int)0x8002000B));
                }
                return List[at - 1];
            }
        }

        /// <summary>A new unsaved item in this folder; Save stores it.</summary>
        public object Add(object Type = null)
        {
            OlItemType type = Type == null || Type is Missing ? folder.ItemType : (OlItemType)Convert.ToInt32(Type);
            return OutlookItem.Create(StoreFolder.ClassOf(type), folder.Store, folder);
        }

        public object GetFirst()
        {
            cursor = 0;
            return GetNext();
        }

        public object GetNext()
        {
            return cursor < List.Count ? List[cursor++] : null;
        }

        /// <summary>A snapshot of the items matching "[Prop] op 'value'" clauses joined by AND.</summary>
        public Items Restrict(string Filter)
        {
            List<Func<OutlookItem, bool>> tests = Parse(Filter);
            return new Items(folder, List.Where(i => tests.All(t => t(i))).ToList());
        }

        /// <summary>Orders this collection by "[Prop]"; it becomes a snapshot.</summary>
        public void Sort(string Property, object Descending = null)
        {
            string name = Property.Trim().Trim('[', ']');
            bool descending = Descending != null && !(Descending is Missing) && Convert.ToBoolean(Descending);
            Func<OutlookItem, object> key = i => Value(i, name);
            List<OutlookItem> list = List.ToList();
            snapshot = (descending ? list.OrderByDescending(key, Comparer<object>.Default)
                : list.OrderBy(key, Comparer<object>.Default)).ToList();
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToArray().GetEnumerator();
        }

        internal void OnItemAdd(object item)
        {
            ItemsEvents_ItemAddEventHandler handler = ItemAdd;
            if (handler != null)
            {
                Sink.Run(() => handler(item), "ItemAdd");
            }
        }

        internal void OnItemChange(object item)
        {
            ItemsEvents_ItemChangeEventHandler handler = ItemChange;
            if (handler != null)
            {
                Sink.Run(() => handler(item), "ItemChange");
            }
        }

        internal void OnItemRemove()
        {
            ItemsEvents_ItemRemoveEventHandler handler = ItemRemove;
            if (handler != null)
            {
                Sink.Run(() => handler(), "ItemRemove");
            }
        }

        private static readonly Regex clause = new Regex(
            @"\G\s*\[(?<p>[^\]]+)\]\s*(?<op><>|>=|<=|=|>|<)\s*(?:'(?<v>[^']*)'|""(?<v>[^""]*)""|(?<v>[^\s'""]+))\s*(?:(?<and>AND)\s+|$)",
            RegexOptions.IgnoreCase);

        private static List<Func<OutlookItem, bool>> Parse(string filter)
        {
            List<Func<OutlookItem, bool>> tests = new List<Func<OutlookItem, bool>>();
            int pos = 0;
            while (true)
            {
                Match m = clause.Match(filter, pos);
                if (!m.Success)
                {
                    throw new COMException("Cannot parse condition: " + filter.Substring(pos), unchecked((int)0x80020009));
                }
                string name = m.Groups["p"].Value;
                string op = m.Groups["op"].Value;
                string value = m.Groups["v"].Value;
                tests.Add(i => Holds(Compare(Value(i, name), value), op));
                pos = m.Index + m.Length;
                if (!m.Groups["and"].Success)
                {
                    return tests;
                }
            }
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

        private static int Compare(object itemValue, string value)
        {
            if (itemValue is DateTime)
            {
                DateTime when;
                if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out when))
                {
                    when = DateTime.Parse(value, CultureInfo.CurrentCulture);
                }
                return ((DateTime)itemValue).CompareTo(when);
            }
            double number;
            if ((itemValue is int || itemValue is double) && double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
            {
                return Convert.ToDouble(itemValue).CompareTo(number);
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
}
