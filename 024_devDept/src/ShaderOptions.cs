/*
 * Native object wrapper. One constructor starts at a zero pointer and passes itself to the
 * session's mut call, the other adopts an existing pointer. The explicit conversion returns null
 * for a zero pointer.
 */
using System;
using System.Runtime.InteropServices;


[Guid("ddf57cba-9543-46e4-a12b-f207a0fe7fed")]
internal sealed class ShaderOptions : NativeObject2
{
    public ShaderOptions(NativeSession session)
        : base(IntPtr.Zero)
    {
        session.mut(this);
    }

    public ShaderOptions(IntPtr pointer)
        : base(pointer)
    {
    }

    public static explicit operator ShaderOptions(IntPtr pointer)
    {
        if (pointer == IntPtr.Zero)
        {
            return null;
        }
        return new ShaderOptions(pointer);
    }
}
