using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

[Guid("54384F1B-5B3E-4BB7-AE01-60BA3097CBB6")]
internal sealed partial class NativeCollection3 : SharpDX.ComObject
{
    public NativeCollection3(IntPtr pointer)
        : base(pointer)
    {
    }

    public static explicit operator NativeCollection3(IntPtr pointer)
    {
        // A null native pointer maps to a null wrapper instead of an object around IntPtr.Zero.
        if (pointer != IntPtr.Zero)
        {
            return new NativeCollection3(pointer);
        }

        return null;
    }

    public CollectionDescriptor GetDescriptor()
    {
        CollectionDescriptor descriptor;
        ReadDescriptor(out descriptor);
        return descriptor;
    }

    public NativeItem[] GetItems()
    {
        // The descriptor's count is read once, so the array size is fixed before any item is
        // fetched.
        NativeItem[] items = new NativeItem[GetDescriptor().Count];

        for (int i = 0; i < items.Length; i++)
        {
            items[i] = GetItemAt(i);
        }

        return items;
    }
}
