// A plain stand-in for Outlook (not the real thing): user properties, recipients, attachments.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook;

public class UserProperties : IEnumerable
{
    private readonly OutlookItem item;

    internal UserProperties(OutlookItem item)
    {
        this.item = item;
    }

    public int Count => item.PropertyList.Count;

    // By name (null when missing, as Outlook does) or 1-based index.
    public UserProperty this[object Index] => Index is string name ? Find(name) : item.PropertyList[Convert.ToInt32(Index) - 1];

    public UserProperty Find(string Name, object Custom = null)
    {
        return item.PropertyList.Find(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
    }

    // Adds the property to the item (stored by Save); an existing one is returned.
    public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
    {
        UserProperty property = Find(Name);
        if (property == null)
        {
            property = new UserProperty(Name, Type, null);
            item.PropertyList.Add(property);
        }
        return property;
    }

    public IEnumerator GetEnumerator() => item.PropertyList.ToArray().GetEnumerator();
}

public class UserProperty
{
    internal UserProperty(string name, OlUserPropertyType type, object value)
    {
        Name = name;
        Type = type;
        Value = value ?? "";
    }

    public string Name { get; }
    public OlUserPropertyType Type { get; }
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

    public string Name { get; set; }

    // Empty until resolved.
    public string Address { get; internal set; }

    public bool Resolved { get; internal set; }
    public bool Sendable { get => Resolved; set { } }

    // OlMailRecipientType: 1 = To, 2 = CC, 3 = BCC.
    public int Type { get; set; }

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
    public Attachment this[object Index] => item.AttachmentList[Convert.ToInt32(Index) - 1];


    public IEnumerator GetEnumerator() => item.AttachmentList.ToArray().GetEnumerator();
}

public class Attachment
{
    private readonly OutlookItem item;
    internal readonly byte[] Data;

    internal Attachment(OutlookItem item, string fileName, string displayName, byte[] data)
    {
        this.item = item;
        FileName = fileName;
        DisplayName = displayName;
        Data = data;
    }

    public string FileName { get; }
    public string DisplayName { get; set; }
    public int Size => Data.Length;

    // Writes the attachment's bytes to a file.
    public void SaveAsFile(string Path)
    {
        File.WriteAllBytes(Path, Data);
    }
}
