/*
 * Wraps a native collection handle and offers a managed array query built on a two-pass native
 * call.
 */
using System;
using System.Runtime.InteropServices;

#nullable disable
[Guid("00cddea8-939b-4b83-a340-a685226666cc")]
internal partial class ComItemCollection : NativeHandleBase2
{
    public ComItemCollection(IntPtr handle)
      : base(handle)
    {
    }

    public SurfaceDescription[] GetItems2(ColorValue3 color, ItemKind kind)
    {
        int count = 0;
        // The first call passes a null array so the native side only reports the item count
        // through count; the second fills an array of that size, and a zero count skips it and
        // returns an empty array.
        this.GetItems2(color, (int) kind, ref count, (SurfaceDescription[]) null);
        SurfaceDescription[] items = new SurfaceDescription[count];
        if (count > 0)
            this.GetItems2(color, (int) kind, ref count, items);
        return items;
    }

    public static explicit operator ComItemCollection(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
            return new ComItemCollection(handle);
        return (ComItemCollection) null;
    }
}
