/*
 * Gives NamedItem-typed indexing, adding, inserting, removing, copying and searching over the
 * store from the base's bxsl(), forwarding each call to it.
 */
using System;

[Serializable]
internal sealed class ItemCollection2: ItemCollectionBase
{
public ItemCollection2()
{
}

[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
public NamedItem this[int index] { get { return base.bxsl()[index] as NamedItem; } set { base.bxsl()[index] = value; } }
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
public NamedItem this[string name] { get { foreach(NamedItem item in this) if(string.Compare(item.bxsr(),name,true) == 0) return item; return null; } }
public void Add3(NamedItem item) { base.bxsl().Add(item); }
public void Insert3(int index, NamedItem item) { base.bxsl().Insert(index, item); }
public void Remove3(NamedItem item) { base.bxsl().Remove(item); }
public void CopyTo3(NamedItem[] array, int arrayIndex) { base.bxsl().CopyTo(array, arrayIndex); }
public int IndexOf3(NamedItem item) { return base.bxsl().IndexOf(item); }
public bool Contains3(NamedItem item) { return base.bxsl().Contains(item); }
}
