/*
 * Declares small value types and a typed wrapper that holds IRenderingParallelism2Window items in
 * the list returned by GetList() from ItemListBase. Every member reads or changes that list, so
 * the wrapper keeps no state of its own. Lookup by name hashes the string once and scans the items
 * in list order.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal struct Margins
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Left;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Top;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Right;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Bottom;
} ;
internal struct IntSize { [DebuggerBrowsable(DebuggerBrowsableState.Never)] public int Width; [DebuggerBrowsable(DebuggerBrowsableState.Never)] public int Height; }
/// <summary>
/// Groups two surfaces, their mirrored copies, a tangent array, two merge parameters and a curve so
/// they travel together. Because it is a struct, assigning it copies the fields, but the Surface,
/// array and Curve references are still shared between the copies.
/// </summary>
internal struct SurfacePairBlendData
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Surface Surface0;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Surface Surface1;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public PointTangent[] Tangents; 
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double UMerge; 
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double VMerge; 
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Surface Surface0mirrored; 
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Surface Surface1mirrored;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public devDept.Eyeshot.Entities.Curve CirclePrfl3D;
}

[Serializable()]
internal sealed class ItemCollection2 : ItemListBase
{
    public ItemCollection2()
    {
    }
    #region Indexer
    [IndexerName("Item")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IRenderingParallelism2Window this[int index]
    {
        // The as cast yields null instead of throwing when the element stored at that index is not
        // an IRenderingParallelism2Window.
        get { return GetList()[index] as IRenderingParallelism2Window; }
        set { GetList()[index] = value; }
    }

    [IndexerName("Item")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IRenderingParallelism2Window this[String name]
    {
        get
        {
            // Matching compares the integer from StrTools.GetHashString with each item's
            // GetName(). The first item in list order with an equal value is returned, and null if
            // none matches.
            int toHash = StrTools.GetHashString(name);
            foreach (IRenderingParallelism2Window window in this)
            {
                if (window.GetName() == toHash)
                {
                    return window;
                }
            }
            return null;
        }
    }
    #endregion

    public int AddItem(IRenderingParallelism2Window value)
    {
        // Returns the position reported by the underlying list's Add.
        return GetList().Add(value);
    }

    public void AddItems(IRenderingParallelism2Window[] value)
    {
        // A null array is ignored rather than treated as an error. Items are appended one by one
        // through AddItem in array order.
        if (value == null)
        {
            return;
        }

        foreach (IRenderingParallelism2Window item in value)
        {
            AddItem(item);
        }
    }

    public void AddItems(ItemCollection2 value)
    {
        // A null collection is ignored; otherwise its items are appended in enumeration order
        // through AddItem.
        if (value == null)
        {
            return;
        }

        foreach (IRenderingParallelism2Window item in value)
        {
            AddItem(item);
        }
    }

    public void InsertItem(int index, IRenderingParallelism2Window window)
    {
        GetList().Insert(index, window);
    }

    public void RemoveItem(IRenderingParallelism2Window value)
    {
        GetList().Remove(value);
    }

    public void CopyItemsTo(IRenderingParallelism2Window[] array, int index)
    {
        GetList().CopyTo(array, index);
    }

    public int IndexOfItem(IRenderingParallelism2Window value)
    {
        return GetList().IndexOf(value);
    }

    public bool ContainsItem(IRenderingParallelism2Window value)
    {
        return GetList().Contains(value);
    }
}
