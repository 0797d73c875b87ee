/*
 * Keeps an ordered list of ActivationLicense items in the base container's list and lets callers
 * reach them by position or by instance id. String lookups scan the list from the start through
 * IndexOfItem(string), so the string indexer and RemoveItem(string) each cost a full pass in the
 * worst case. When the base reports an added element, OnAdded points that license's document at
 * Owner, which only the internal constructor sets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

[Serializable()]
internal sealed class ActivationLicenseCollection : ContainerBase {

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal LicenseDocument Owner;
    public ActivationLicenseCollection() {
    }
    internal ActivationLicenseCollection(LicenseDocument a)
    {
        Owner = a;
    }
    public LicenseDocument GetOwner()
    {
        return Owner;
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ActivationLicense this[int a] {
        get {
            return AsList()[a] as ActivationLicense;
        }
        set {
            AsList()[a] = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ActivationLicense this[string a] {
        get {
            int b = IndexOfItem(a);

            if (b == -1)
                return null;

            return this[b];
        }
        set {
            // The key must equal the license's own instance id; if an entry with that id exists it
            // is replaced in place, otherwise the license is appended.
            if (value.GetInstanceId() != a)
                throw new LicensingException(StringLookup.GetString(1159780320));

            int b = IndexOfItem(a);

            if (b == -1)
                AddItem(value);
            else
                this[b] = value;
        }
    }
    /// <summary>
    /// Elements that are not ActivationLicense are skipped; with the parameterless constructor
    /// Owner is null, so the added license's document becomes null.
    /// </summary>
    protected override void OnAdded(CollectionChangeArgs a) {
        base.OnAdded(a);

        ActivationLicense d = a.GetElement() as ActivationLicense;

        if (d != null)
            d.document = Owner;
    }
    public int AddItem (ActivationLicense value)
    {
        return AsList().Add(value);
    }
    public void AddRange (ActivationLicense[] valueArray)
    {
        // A null array is treated as nothing to add rather than an error.
        if (valueArray == null)
            return;

        foreach(ActivationLicense value in valueArray)
            AddItem(value);
    }

    public void AddRange (ActivationLicenseCollection value)
    {
        if (value == null)
            return;

        foreach(ActivationLicense c in (System.Collections.IEnumerable)value)
            AddItem(c);
    }

    public void InsertItem (int index, ActivationLicense value)
    {
        AsList().Insert(index, value);
    }

    public void RemoveItem (ActivationLicense value)
    {
        AsList().Remove(value);
    }

    public void RemoveItem (string key)
    {
        int index = IndexOfItem(key);
        if (index != -1)
            RemoveAt(index);
    }

    public void CopyItemsTo (ActivationLicense[] array, int index)
    {
        AsList().CopyTo(array, index);
    }

    public int IndexOfItem(ActivationLicense value)
    {
        return AsList().IndexOf(value);
    }

    public int IndexOfItem (string key)
    {
        // Returns the first match, so when two entries share an id, only the earlier one can be
        // found, replaced or removed by key.
        for (int i=0; i<(this.Count); i++)
            if (this[i].GetInstanceId() == key)
                return i;

        return -1;
    }

    public bool ContainsItem (ActivationLicense value)
    {
        return AsList().Contains(value);
    }

    public ActivationLicense[] ToArray()
    {
        // An empty collection returns null rather than an empty array, so callers must check for
        // null.
        if (Count == 0)
            return null;

        ActivationLicense[] array = new ActivationLicense[Count];

        CopyItemsTo(array, 0);
        return array;
    }
}
