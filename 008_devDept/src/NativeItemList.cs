/*
 * Wraps a native list of items and copies one record between a managed struct and its native field
 * layout. NativeItemList either builds its native object through DxgiNative.CreateFactory or
 * adopts a given pointer, then reads items by index through GetItem. GetItems and CountItems never
 * ask for a size: they probe indices upward from zero until GetItem returns the Error12 code.
 * NativeRecord2 moves its fields into and out of NativeLayout.
 */
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

[Guid("770aae78-f26f-4dba-a829-253c83d1b387")]
#pragma warning disable 1591
internal partial class NativeItemList : ComItemList
{
    public NativeItemList() : base(IntPtr.Zero)
    {
        IntPtr pUnk;
        
        
        // The identifier comes from the runtime type via GetType(). Until SetNativePointer runs
        // below, the wrapper holds the IntPtr.Zero given to the base.
        DxgiNative.CreateFactory(StringMarshaller.GetTypeGuid(GetType()), out pUnk);
        
        
        SetNativePointer(pUnk);
    }

    public NativeItemList(IntPtr pNative) : base(pNative) {}

        public ItemHandle GetItem2(int index)
    {
        ItemHandle value;
        // ThrowIfFailed turns a failing result code into an exception, so the caller never
        // receives an item from a failed call.
        GetItem(index, out value).ThrowIfFailed();

        return value;
    }

    public ItemHandle[] GetItems()
    {
        var items = new List<ItemHandle>();

        while (true)
        {
            ItemHandle value;
            ResourceOwner hr = GetItem(items.Count, out value);

            // Error12 marks the first index past the end. With three items, indices 0, 1 and 2 are
            // added and index 3 ends the loop, giving an array of length 3.
            if (hr == (ResourceOwner)ErrorDescriptors.Error12)
                break;
  
            items.Add(value);
        }
  
        return items.ToArray();
    }
  
    public int CountItems()
    {
        int count = 0;

        while (true)
        {
            ItemHandle item;
            ResourceOwner hr = GetItem(count, out item);
        
            // Each probed item is disposed at once, because only the count is kept. This runs
            // before the end test, so an item handed back with Error12 is released too.
            if (item != null)
                item.Dispose();

            if (hr == (ResourceOwner)ErrorDescriptors.Error12)
                break;

            count++;
        }

        return count;
    }
 
    /// <summary>
    /// A zero pointer converts to null rather than to a wrapper with no native object.
    /// </summary>
    public static explicit operator NativeItemList(IntPtr pNative)
    {
        if (pNative != IntPtr.Zero)
            return new NativeItemList(pNative);
        
        return null;
    }

    public RawBool GetNativeTable()
    {
        return QueryTable();
    }
}
#pragma warning restore 1591




#pragma warning disable 1591
#pragma warning restore 1591

internal struct NativeRecord2
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Label;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Height;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public StyleFlags2 Style;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ColorValue4 Color;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Coordinate Origin;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Coordinate Extent;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Mode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeHandle10 Target;

    internal void FreeNative(ref NativeLayout native)
    {
        native.FreeLabel();
    }

    internal void ReadNative(ref NativeLayout native)
    {
        // A zero LabelPtr gives a null Label. Otherwise the ANSI text is copied into a managed
        // string.
        this.Label = native.LabelPtr == System.IntPtr.Zero ? null : System.Runtime.InteropServices.Marshal.PtrToStringAnsi(native.LabelPtr);
        this.Width = native.NativeWidth;
        this.Height = native.NativeHeight;
        this.Style = native.NativeStyle;
        this.Color = native.NativeColor;
        this.Origin = native.NativeOrigin;
        this.Extent = native.NativeExtent;
        this.Mode = native.NativeMode;
        this.Target = native.NativeTarget;
    }

    internal void WriteNative(ref NativeLayout native)
    {
        // Each call stores a fresh ANSI copy of Label, which FreeNative later releases with
        // FreeHGlobal. A null Label leaves LabelPtr zero, and FreeLabel skips a zero pointer.
        native.LabelPtr = this.Label == null ? System.IntPtr.Zero : StringMarshaller.StringToHGlobalAnsi(this.Label);
        native.NativeWidth = this.Width;
        native.NativeHeight = this.Height;
        native.NativeStyle = this.Style;
        native.NativeColor = this.Color;
        native.NativeOrigin = this.Origin;
        native.NativeExtent = this.Extent;
        native.NativeMode = this.Mode;
        native.NativeTarget = this.Target;
    }

    /// <summary>
    /// Mirrors NativeRecord2 field for field, except that the label is held as a raw pointer.
    /// </summary>
    internal struct NativeLayout
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public System.IntPtr LabelPtr;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int NativeWidth;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int NativeHeight;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public StyleFlags2 NativeStyle;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ColorValue4 NativeColor;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Coordinate NativeOrigin;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Coordinate NativeExtent;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int NativeMode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeHandle10 NativeTarget;

        internal void FreeLabel()
        {
            if (this.LabelPtr != System.IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.FreeHGlobal(this.LabelPtr);
        }
    }
}

