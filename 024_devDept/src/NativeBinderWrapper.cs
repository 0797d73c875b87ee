/*
 * Managed wrapper around a native pointer. The explicit conversion turns a zero pointer into null
 * instead of a wrapper, and Bind passes the handle provider straight to BindCore.
 */
using System;
using System.Runtime.InteropServices;

[Guid("54298223-41e1-4a41-9c08-02e8256864a1")]
internal sealed partial class NativeBinderWrapper : ComObjectBase
{
    public NativeBinderWrapper(nint nativePointer) : base(nativePointer)
    {
    }

    public static explicit operator NativeBinderWrapper(nint pointer)
    {
        if (!(pointer == nint.Zero))
        {
            return new NativeBinderWrapper(pointer);
        }

        return null;
    }

    public void Bind(IHandleProvider provider)
    {
        BindCore(provider);
    }
}
