/*
 * A typed list of ProfileEntry items built on the inner list that ItemListBase provides;
 * ActivationProfile uses it to hold the machine entries it reads from and writes to XML.
 */
using System;

[System.Serializable]
internal sealed class ActivationList2 : ItemListBase
{
    public ActivationList2() { }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public ProfileEntry this[int index]
    {
        // The `as` cast turns any stored item that is not a ProfileEntry into null instead of
        // throwing.
        get { return this.GetInnerList()[index] as ProfileEntry; }
        set { this.GetInnerList()[index] = value; }
    }

    public int AddItem(ProfileEntry value)
    {
        return this.GetInnerList().Add(value);
    }

    public void AddItems(ProfileEntry[] value)
    {
        // A null array adds nothing, but null elements inside a non-null array are still added one
        // by one.
        if (value == null)
        {
            return;
        }

        foreach (ProfileEntry item in value)
        {
            this.AddItem(item);
        }
    }

    public void AddItems(ActivationList2 value)
    {
        if (value == null)
        {
            return;
        }

        foreach (ProfileEntry item in value)
        {
            this.AddItem(item);
        }
    }

    public void InsertItem(int index, ProfileEntry value)
    {
        this.GetInnerList().Insert(index, value);
    }

    public void RemoveItem(ProfileEntry value)
    {
        this.GetInnerList().Remove(value);
    }

    public void CopyItemsTo(ProfileEntry[] array, int index)
    {
        this.GetInnerList().CopyTo(array, index);
    }

    public int IndexOfItem(ProfileEntry value)
    {
        return this.GetInnerList().IndexOf(value);
    }

    public bool ContainsItem(ProfileEntry value)
    {
        return this.GetInnerList().Contains(value);
    }

    protected override void Reset(bool deserialized)
    {
        base.Reset(deserialized);
    }
}
