// A plain stand-in for Outlook (not the real thing): user properties, recipients, attachments.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook;

public class UserProperties
{
    private readonly OutlookItem item;

    internal UserProperties(OutlookItem item)
    {
        this.item = item;
    }

    // By name; null when missing, as Outlook does.
    public UserProperty this[object Index] => item.PropertyList.Find(p => string.Equals(p.Name, (string)Index, StringComparison.OrdinalIgnoreCase));

    // Adds the property to the item (stored by Save); an existing one is returned.
    public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
    {
        UserProperty property = this[Name];
        if (property == null)
        {
            property = new UserProperty(Name, Type, null);
            item.PropertyList.Add(property);
        }
        return property;
    }
}

public class UserProperty
{
    internal UserProperty(string name, OlUserPropertyType type, object value)
    {
        Name = name;
        Type = type;
        Value = value ?? "";
    }

    internal string Name { get; }
    internal OlUserPropertyType Type { get; }
    public object Value { get; set; }
}

public class Recipients : IEnumerable
{
    private readonly OutlookItem item;

    internal Recipients(OutlookItem item)
    {
        this.item = item;
    }

    public int Count => item.RecipientList.Count;
    public Recipient this[object Index] => item.RecipientList[Convert.ToInt32(Index) - 1];

    // Adds an unresolved recipient (a name or an e-mail address).
    public Recipient Add(string Name)
    {
        Recipient recipient = new Recipient(item, Name ?? "");
        item.RecipientList.Add(recipient);
        return recipient;
    }

    public void Remove(int Index)
    {
        item.RecipientList.RemoveAt(Index - 1);
    }

    // Resolves every recipient; true when all resolved.
    public bool ResolveAll()
    {
        bool all = true;
        foreach (Recipient recipient in item.RecipientList.ToArray())
        {
            all &= recipient.Resolve();
        }
        return all;
    }

    public IEnumerator GetEnumerator() => item.RecipientList.ToArray().GetEnumerator();
}

public class Recipient
{
    private static readonly Regex mail = new Regex(@"^\s*(?:(?<name>[^<]*)<)?(?<addr>[^<>\s@]+@[^<>\s@]+\.[^<>\s@]+)>?\s*$");
    private readonly OutlookItem item;

    internal Recipient(OutlookItem item, string name)
    {
        this.item = item;
        Name = name;
        Address = "";
        Type = (int)OlMailRecipientType.olTo;
    }

    public string Name { get; private set; }

    // Empty until resolved.
    public string Address { get; internal set; }

    public bool Resolved { get; internal set; }
    /// <summary>
    /// Sendable is read-only here and only mirrors Resolved, whereas Outlook's Recipient.Sendable
    /// is a read/write property.
    /// </summary>
    public bool Sendable => Resolved;

    // OlMailRecipientType: 1 = To, 2 = CC.
    public int Type { get; internal set; }

    // An e-mail address resolves to itself, else a contact's full name or e-mail address.
    public bool Resolve()
    {
        Match m = mail.Match(Name);
        if (m.Success)
        {
            Address = m.Groups["addr"].Value;
            string display = m.Groups["name"].Value.Trim().Trim('"');
            Name = display.Length > 0 ? display : Address;
            return Resolved = true;
        }
        // Apart from address-shaped names, only the default Contacts folder is searched here,
        // matching FullName or Email2Address case-insensitively but never Email1Address. Outlook
        // instead searches the address lists in its resolve order. A contact found by full name
        // gives Email1Address when that is set, otherwise Email2Address. With no match, Address
        // keeps its earlier value, and Resolved follows from that value.
        string key = Name.Trim();
        Func<string, bool> same = s => s.Length > 0 && string.Equals(s, key, StringComparison.OrdinalIgnoreCase);
        ContactItem contact = item.Store.Default(OlDefaultFolders.olFolderContacts).List.OfType<ContactItem>()
            .FirstOrDefault(c => same(c.FullName) || same(c.Email2Address));
        if (contact != null)
        {
            Address = same(contact.Email2Address) || contact.Email1Address.Length == 0 ? contact.Email2Address : contact.Email1Address;
            Name = contact.FullName;
        }
        return Resolved = Address.Length > 0;
    }

    public void Delete()
    {
        item.RecipientList.Remove(this);
    }
}

public class Attachments : IEnumerable
{
    private readonly OutlookItem item;

    internal Attachments(OutlookItem item)
    {
        this.item = item;
    }

    public int Count => item.AttachmentList.Count;

    public IEnumerator GetEnumerator() => item.AttachmentList.ToArray().GetEnumerator();
}

public class Attachment
{
    internal readonly byte[] Data;

    internal Attachment(string fileName, byte[] data)
    {
        FileName = fileName;
        Data = data;
    }

    public string FileName { get; }

    // Writes the attachment's bytes to a file.
    public void SaveAsFile(string Path)
    {
        File.WriteAllBytes(Path, Data);
    }
}
