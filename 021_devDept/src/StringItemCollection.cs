using System;
using System.Collections;
using System.Diagnostics;
using System.Xml;

/// <summary>
/// Collection of strings.
/// </summary>
[Serializable]
internal class StringItemCollection : EntryListBase
{
    #region caseSensitive

    /// <summary>
    /// Despite the name, true here means comparisons ignore case, as the getter and setter show.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool caseSensitive;

    #endregion

    #region Constructors

    public StringItemCollection()
    {
    }

    #endregion

    #region Public

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string this[int index]
    {
        get
        {
            // Items that are not strings read back as null rather than throwing.
            return GetInnerList()[index] as string;
        }
        set
        {
            GetInnerList()[index] = value;
        }
    }

    public bool GetIgnoreCase()
    {
        return caseSensitive;
    }

    public void SetIgnoreCase(bool value)
    {
        caseSensitive = value;
    }

    /// <summary>
    /// Adds an element at the end of the collection.
    /// </summary>
    public int AddString(string value)
    {
        return GetInnerList().Add(value);
    }

    /// <summary>
    /// Adds the elements of the array collection to the end of the collection.
    /// </summary>
    public void AddStrings(string[] array)
    {
        if (array == null) return;
        for (int i = 0; i < array.Length; i++)
        {
            AddString(array[i]);
        }
    }

    /// <summary>
    /// Adds the given collection to the end of this collection.
    /// </summary>
    /// <param name="collection">The collection to concatenate at the end of this collection.</param>
    public void AddStrings(StringItemCollection collection)
    {
        if (collection == null) return;
        // Passing this same collection would add to it while it is enumerated.
        foreach (string str in (IEnumerable)collection)
            AddString(str);
    }

    /// <summary> 
    /// Inserts an element into the collection at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index at which value should be inserted.</param>
    /// <param name="value">The item to insert into the collection.</param>
    public void InsertString(int index, string value)
    {
        GetInnerList().Insert(index, value);
    }

    /// <summary> 
    /// Removes an item from the collection.
    /// </summary>
    /// <param name="item">The item to remove from the collection.</param>
    public void RemoveString(string item)
    {
        GetInnerList().Remove(item);
    }


    /// <summary>
    /// Copies the entire collection to a compatible one-dimensional
    /// System.Array, starting at the specified index of the target array.
    /// </summary>
    /// <param name="array">
    /// The one-dimensional Array that is the destination of the elements copied from the collection. The Array must
    /// have zero-based indexing.
    /// </param>
    /// <param name="index">The zero-based index in array at which copying begins.</param>
    public void CopyStrings(string[] array, int index)
    {
        GetInnerList().CopyTo(array, index);
    }

    /// <summary> 
    /// Searches for the specified string and returns the zero-based
    /// index of the first occurrence within the collection.
    /// </summary>
    /// <param name="value">The string to locate.</param>
    /// <returns>The zero-based index of the first occurrence of value within the list.</returns>
    public int IndexOfString(string value)
    {
        int ind = GetInnerList().IndexOf(value);
        // An exact match is tried first even when ignoring case, so an exact later item wins over
        // an earlier case-variant match.
        if (caseSensitive || ind >= 0)
            return ind; //if case sensitive use the faster builtin function or if the item was found
        for (int i = 0; i < Count; i++)
            if (string.Compare(GetInnerList()[i] as string, value, true) == 0)
                return i; //for case insensitive search do a case insensitive compare
        return -1;
    }

    /// <summary>
    /// Determines whether an element is in the collection.
    /// </summary>
    public bool ContainsString(string value)
    {
        // Follows the case setting through IndexOfString.
        return (IndexOfString(value) >= 0);
    }

    #endregion

    #region Serialization

    /// <summary>
    /// Serialization function.
    /// </summary>
    /// <param name="output">XmlWriter to write on.</param>
    /// <param name="parentName">Name of the parent element.</param>
    /// <param name="childName">Name of the elements in the collection.</param>
    /// <param name="attributeName">Name of the element's attribute corresponding to the element's value.</param>
    public void WriteItems(XmlWriter output, string parentName, string childName, string attributeName)
    {
        WriteItems(output, parentName, childName, attributeName, 0, Count);
    }

    /// <summary>
    /// Serialization function.
    /// </summary>
    /// <param name="output">XmlWriter to write on.</param>
    /// <param name="parentName">Name of the parent element.</param>
    /// <param name="childName">Name of the elements in the collection.</param>
    /// <param name="attributeName">Name of the element's attribute corresponding to the element value.</param>
    /// <param name="fromIndex">The first element to save.</param>
    /// <param name="toIndex">The index after the last element to save.</param>
    public virtual void WriteItems(XmlWriter output, string parentName, string childName, string attributeName, int fromIndex, int toIndex)
    {
        // toIndex is exclusive; an empty collection or toIndex of zero writes nothing, not even
        // the parent element.
        if (toIndex == 0 ||  Count == 0 ) 
            return;
        CallerGuard.ThrowIfNull(output, StringResolver.Lookup(966147586));
        // Null names fall back to default element and attribute names; ReadItems uses the same
        // defaults so output reads back.
        if (childName == null) childName = StringResolver.Lookup(966170054);
        if (attributeName == null) attributeName = StringResolver.Lookup(966153336);

        if (parentName != null) output.WriteStartElement(parentName);

        // Indexes are not checked against Count; an out-of-range toIndex throws from the indexer.
        for (int i = fromIndex; i < toIndex; i++)
        {
            output.WriteStartElement(childName);
            output.WriteAttributeString(attributeName, this[i]);
            output.WriteEndElement();
        }

        if (parentName != null) output.WriteEndElement();
    }

    /// <summary>
    /// Load function.
    /// </summary>
    public virtual bool ReadItems(XmlReader input, string parentName, string childName, string attributeName, bool clearCollection)
    {
        CallerGuard.ThrowIfNull(input, StringResolver.Lookup(966147886));
        if (childName == null) childName = StringResolver.Lookup(966170054);
        if (attributeName == null) attributeName = StringResolver.Lookup(966153336);

        if (parentName != null)
        {
            // A mismatched parent returns false without moving the reader or clearing the
            // collection.
            if (input.Name != parentName) return false;
            input.Read();
        }

        // Clearing happens only after the parent check passes.
        if (clearCollection)
            Clear();

        while (!input.EOF)
        {
            input.MoveToContent();
            if (input.IsStartElement())
            {
                if (input.Name == childName)
                {
                    string val = input.GetAttribute(attributeName);
                    // Child elements lacking the attribute are consumed without adding an item.
                    if (val != null)
                        AddString(val);
                    input.Read();
                }
                else
                {
                    // Reads one node of an unknown element, so its inner elements are examined in
                    // turn rather than skipped.
                    input.Read();
                    continue;
                }
            }
            else
            {
                // A non-start node such as the parent end tag stops the loop.
                input.Read(); break;
            }


            // Without a parent element, exactly one child is read per call.
            if (parentName == null) break;

        }

        // Consumes the parent's end tag if the reader still sits on it.
        if (parentName != null && input.Name == parentName)
            input.Read();

        return true;
    }

    #endregion
}
