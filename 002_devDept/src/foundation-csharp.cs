/*
 * Two typed list wrappers keep their items in the inner list that ItemListBase exposes through
 * GetInnerList: one holds strings, the other OperatingSystemInfo objects. Their typed indexers and
 * their add, insert, remove, copy and search members forward to that inner list, so storage and
 * Count stay with the base class. The string list can also write itself as XML, one element per
 * string with the value in an attribute, and read that shape back. Null element or attribute names
 * fall back to StringTable entries.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Xml;

[Serializable]
internal class StringList : ItemListBase
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _IgnoreCase;

    public StringList()
    {
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public string this[int i]
    {
        // The as cast gives null instead of throwing if something other than a string sits at that
        // position.
        get { return GetInnerList()[i] as string; }
        set { GetInnerList()[i] = value; }
    }

    public bool GetIgnoreCase()
    {
        return _IgnoreCase;
    }

    public void SetIgnoreCase(bool b)
    {
        _IgnoreCase = b;
    }

    public int AddString(string o)
    {
        return GetInnerList().Add(o);
    }

    public void AddRange(string[] array)
    {
        if (array == null) return;
        // Each element goes through AddString, so the strings are appended in array order.
        foreach (var s in array) AddString(s);
    }

    public void AddRange(StringList sc)
    {
        if (sc == null) return;
        // Enumerates sc through the base class's non-generic IEnumerable, casting each element to
        // string.
        foreach (string s in (IEnumerable) sc) AddString(s);
    }

    public void InsertAt(int index, string value)
    {
        GetInnerList().Insert(index, value);
    }

    public void RemoveString(string value)
    {
        GetInnerList().Remove(value);
    }

    public void CopyStringsTo(string[] array, int index)
    {
        GetInnerList().CopyTo(array, index);
    }

    public int IndexOfString(string value)
    {
        int i = GetInnerList().IndexOf(value);
        if (_IgnoreCase || i >= 0) return i;
        for (i = 0; i < Count; i++)
            if (string.Compare(GetInnerList()[i] as string, value, true) == 0)
                return i;
        return -1;
    }

    public bool ContainsString(string value)
    {
        return IndexOfString(value) >= 0;
    }

    public void WriteXml(XmlWriter writer, string collectionElement, string itemElement, string itemAttribute)
    {
        WriteXml(writer, collectionElement, itemElement, itemAttribute, 0, Count);
    }


    public virtual void WriteXml(XmlWriter writer, string collectionElement, string itemElement, string itemAttribute,
        int index, int count)
    {
        // This returns before the writer is checked, so a zero count writes nothing, not even the
        // collection element.
        if (count == 0) return;

        ArgumentGuard.NotNull(writer, StringTable.GetString(-908945194));
        if (itemElement == null) itemElement = StringTable.GetString(-908968734);
        if (itemAttribute == null) itemAttribute = StringTable.GetString(-908922196);
        // With a null collectionElement the items are written as siblings at the writer's current
        // position, with no wrapper.
        if (collectionElement != null) writer.WriteStartElement(collectionElement);
        for (int i = index; i < count; i++)
        {
            writer.WriteStartElement(itemElement);
            // Each string becomes an empty element with one attribute; for itemElement x and
            // itemAttribute v, the string a is written as <x v="a"/>.
            writer.WriteAttributeString(itemAttribute, this[i]);
            writer.WriteEndElement();
        }

        if (collectionElement != null) writer.WriteEndElement();
    }

    public virtual bool ReadXml(XmlReader reader, string collectionElement, string itemElement,
        string itemAttribute, bool clearFirst)
    {
        ArgumentGuard.NotNull(reader, StringTable.GetString(-908944902));
        if (itemElement == null) itemElement = StringTable.GetString(-908968734);
        if (itemAttribute == null) itemAttribute = StringTable.GetString(-908922196);
        if (collectionElement != null)
        {
            // Returns false before clearing or reading when the reader is not on the named
            // collection element, so the list is left unchanged.
            if (reader.Name != collectionElement) return false;
            reader.Read();
        }

        if (clearFirst) Clear();

        while (!reader.EOF)
        {
            reader.MoveToContent();
            if (reader.IsStartElement())
            {
                if (reader.Name == itemElement)
                {
                    // An item element without the attribute is consumed but adds nothing.
                    string v = reader.GetAttribute(itemAttribute);
                    if (v != null) AddString(v);
                    reader.Read();
                    // Without a collection element, each call reads at most one item element.
                    if (collectionElement == null) break;
                }
                else
                {
                    // Any other start element is stepped into rather than skipped, so the loop
                    // still visits its child nodes.
                    reader.Read();
                }
            }
            else
            {
                // The first non-start node after MoveToContent, such as the collection's end tag,
                // is consumed and ends the loop.
                reader.Read();
                break;
            }
        }

        // If the node reached next carries the collection name, it is consumed as well.
        if (collectionElement != null && reader.Name == collectionElement) reader.Read();

        return true;
    }
}

/// <summary>
/// Follows the same forwarding pattern for OperatingSystemInfo values, without XML support or a
/// case option.
/// </summary>
[Serializable]
internal sealed class ItemList : ItemListBase
{
    public ItemList()
    {
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public OperatingSystemInfo this[int i]
    {
        get { return GetInnerList()[i] as OperatingSystemInfo; }
        set { GetInnerList()[i] = value; }
    }

    public int AddItem(OperatingSystemInfo o)
    {
        return GetInnerList().Add(o);
    }

    public void AddRange(OperatingSystemInfo[] array)
    {
        if (array == null) return;
        foreach (OperatingSystemInfo o in array) AddItem(o);
    }

    public void AddRange(ItemList sc)
    {
        if (sc == null) return;
        foreach (OperatingSystemInfo o in (IEnumerable) sc) AddItem(o);
    }

    public void InsertItem(int index, OperatingSystemInfo value)
    {
        GetInnerList().Insert(index, value);
    }

    public void RemoveItem(OperatingSystemInfo value)
    {
        GetInnerList().Remove(value);
    }

    public void CopyItemsTo(OperatingSystemInfo[] array, int index)
    {
        GetInnerList().CopyTo(array, index);
    }

    public int IndexOfItem(OperatingSystemInfo value)
    {
        return GetInnerList().IndexOf(value);
    }

    public bool ContainsItem(OperatingSystemInfo value)
    {
        // Matching is left to the inner list's Contains, just as IndexOfItem relies on its
        // IndexOf.
        return GetInnerList().Contains(value);
    }
}
