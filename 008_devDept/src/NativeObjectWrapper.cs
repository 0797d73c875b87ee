/*
 * Wraps a native object pointer and reads a ViewUnion result through xqd; a zero pointer converts
 * to null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("91308b87-9040-411d-8c67-c39253ce3802")]
internal sealed partial class NativeObjectWrapper : ComObjectBase2
{
    public NativeObjectWrapper(IntPtr pointer) : base(pointer)
    {
    }

    public static explicit operator NativeObjectWrapper(IntPtr pointer)
    {
        return pointer == IntPtr.Zero ? null : new NativeObjectWrapper(pointer);
    }

    public ViewUnion ReadOutput()
    {
        this.xqd(out var rectangle);
        return rectangle;
    }
}
