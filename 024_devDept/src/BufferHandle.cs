/*
 * Wraps a native pointer as a BufferHandle. One constructor starts from a zero pointer and passes
 * the defaults and itself to the session's mux call; the other adopts an existing pointer. The
 * explicit conversion maps a zero pointer to null, and GetResource reads AxisStyleDefaults back
 * through isx.
 */
using System;
using System.Runtime.InteropServices;


[Guid("da6fea51-564c-4487-9810-f0d0f9b4e3a5")]
internal sealed partial class BufferHandle : NativeObject2
{
    public BufferHandle(NativeSession session, AxisStyleDefaults defaults)
        : base(IntPtr.Zero)
    {
        session.mux(ref defaults, this);
    }

    public BufferHandle(IntPtr pointer)
        : base(pointer)
    {
    }

    public static explicit operator BufferHandle(IntPtr pointer)
    {
        if (pointer == IntPtr.Zero)
        {
            return null;
        }
        return new BufferHandle(pointer);
    }

    public AxisStyleDefaults GetResource()
    {
        isx(out AxisStyleDefaults resource);
        return resource;
    }
}
