/*
 * Thin wrapper over a native pointer; the explicit cast yields null for a zero pointer rather than
 * a wrapper.
 */
using System;
internal sealed class NativeResourceHandle : SharpDX.CppObject
{
    public NativeResourceHandle(System.IntPtr pointer) : base(pointer)
    {
    }

    public static explicit operator NativeResourceHandle(System.IntPtr pointer)
    {
        return pointer == System.IntPtr.Zero ? null : new NativeResourceHandle(pointer);
    }
}
