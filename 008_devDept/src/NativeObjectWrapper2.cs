/*
 * Typed wrapper over a native pointer that yields null, instead of wrapping a zero pointer, when
 * converted from IntPtr.Zero.
 */
using System;
using System.Runtime.InteropServices;

#nullable enable

[Guid("A7F026DA-A5F8-4487-A564-15E34357651E")]
internal sealed class NativeObjectWrapper2 : ComHandleBase2
{
    public NativeObjectWrapper2(IntPtr native)
        : base(native)
    {
    }

    public static explicit operator NativeObjectWrapper2?(IntPtr native)
    {
        return native == IntPtr.Zero ? null : new NativeObjectWrapper2(native);
    }
}
