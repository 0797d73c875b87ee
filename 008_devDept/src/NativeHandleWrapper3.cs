/*
 * Wraps a native pointer as a DocumentHandle2 and converts IntPtr.Zero to null. GetNativeHandle
 * returns the IntPtr that kjv writes to its out parameter.
 */
using System;
using System.Runtime.InteropServices;

[Guid("3C9C5B51-995D-48d1-9B8D-FA5CAEDED65C")]
internal sealed unsafe partial class NativeHandleWrapper3 : DocumentHandle2
{
    public NativeHandleWrapper3(IntPtr ptr) : base(ptr) { }

    public static explicit operator NativeHandleWrapper3(IntPtr from)
    {
        return from == IntPtr.Zero ? null : new NativeHandleWrapper3(from);
    }

    public IntPtr GetNativeHandle()
    {
        IntPtr value;
        this.kjv(out value);
        return value;
    }
}
