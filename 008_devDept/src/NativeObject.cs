/*
 * Wraps a native COM pointer as a SharpDX ComObject; the explicit cast maps a zero pointer to null
 * instead of wrapping it.
 */
using System;
using System.Runtime.InteropServices;

[Guid("aec22fb8-76f3-4639-9be0-28eb43a67a2e")]
internal class NativeObject : SharpDX.ComObject
{

    public NativeObject(IntPtr pointer)
        : base(pointer) { }

    public static explicit operator NativeObject(IntPtr pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            return new NativeObject(pointer);
        }
        else
        {
            return null;
        }
    }
}
