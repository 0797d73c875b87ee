/*
 * Wraps a nonzero native pointer in a NativeObject2-derived handle; the explicit cast from IntPtr
 * yields null for a zero pointer instead of a wrapper.
 */
using System;
using System.Runtime.InteropServices;


[Guid("ea82e40d-51dc-4f33-93d4-db7c9125ae8c")]
internal sealed class ComObjectHandle2 : NativeObject2
{
    public ComObjectHandle2(IntPtr handle)
        : base(handle)
    {
    }

    public static explicit operator ComObjectHandle2(IntPtr handle)
    {
        if (handle == IntPtr.Zero)
        {
            return default(ComObjectHandle2);
        }

        return new ComObjectHandle2(handle);
    }
}
