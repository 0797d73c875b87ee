/*
 * Wraps a native pointer and exposes a count, a boundary and bulk conversion through the base
 * class's read and write calls; the explicit cast turns a zero pointer into null instead of a
 * wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("54ec77fa-1377-44e6-8c32-88fd5f44c84c")]
internal partial class NativeEntityHandle : NativeModuleHandle
{
    public NativeEntityHandle(IntPtr handle) : base(handle)
    {
    }

    public NativeItem[] ConvertAll(ComObjectBase[] items)
    {
        int count = items.Length;
        NativeItem[] converted = new NativeItem[count];
        // Array covariance views the same array as providers without copying it; a null items
        // array has already thrown at items.Length.
        IHandleProvider[] providers = items;
        ConvertAll(providers, converted, count);
        return converted;
    }

    public static explicit operator NativeEntityHandle(IntPtr handle)
    {
        if (handle == IntPtr.Zero)
            return null;

        return new NativeEntityHandle(handle);
    }

    public ItemHandle GetBoundary()
    {
        ReadBoundary(out ItemHandle boundary);
        return boundary;
    }

    public int GetCount()
    {
        ReadCount(out int count);
        return count;
    }

    public void SetCount(int count)
    {
        WriteCount(count);
    }
}
