/*
 * Wraps a native factory object. The parameterless constructor creates one through
 * DxgiNative.CreateFactory using the GUID attached to the runtime type. The acquire methods
 * request ItemHandle interfaces from it by GUID and wrap the returned pointers.
 */
using System;
using System.Runtime.InteropServices;

[Guid("1bc6ea02-ef36-464f-bf0c-21ca39e5168a")]
internal partial class NativeItemSource : ComBaseObject
{
    /// <summary>
    /// Chains to the pointer constructor with IntPtr.Zero, then stores the handle returned by
    /// CreateFactory through SetHandle.
    /// </summary>
    public NativeItemSource():
        this(IntPtr.Zero)
    {
        IntPtr handle;
        DxgiNative.CreateFactory(NativeMemory.GetGuid(GetType()), out handle);
        this.SetHandle(handle);
    }

    public NativeItemSource(IntPtr ptr): base(ptr)
    {
    }

    public ItemHandle AcquireItem()
    {
        IntPtr handle;
        this.put(NativeMemory.GetGuid(typeof(ItemHandle)), out handle);
        return new ItemHandle(handle);
    }

    /// <summary>
    /// Works like AcquireItem but also passes the index a to the native call.
    /// </summary>
    public ItemHandle AcquireItemAt(long a)
    {
        IntPtr handle;
        this.pus(a, NativeMemory.GetGuid(typeof(ItemHandle)), out handle);
        return new ItemHandle(handle);
    }

    public static explicit operator NativeItemSource(IntPtr ptr)
    {
        return ptr == IntPtr.Zero ? null : new NativeItemSource(ptr);
    }
}
