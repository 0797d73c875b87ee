/*
 * Wraps a native COM pointer in a SharpDX ComObject and exposes two getters that return the
 * out-parameter results of the class's query calls.
 */
using System;
using System.Runtime.InteropServices;

[Guid("cef08cfc-7b4f-4429-9624-2a690a933201")]
internal sealed partial class NativePointerWrapper : SharpDX.ComObject
{
    public NativePointerWrapper(IntPtr pointer) : base(pointer)
    {
    }

    public static explicit operator NativePointerWrapper(IntPtr pointer)
    {
        // A zero pointer casts to null rather than to a wrapper, so callers need a null check on
        // the cast result.
        if (pointer != IntPtr.Zero)
        {
            return new NativePointerWrapper(pointer);
        }
        return null;
    }

    public ResultHandle GetPrimaryResult()
    {
        ResultHandle result;
        QueryPrimaryResult(out result);
        return result;
    }

    public SharpDX.PointerSize GetSecondaryResult()
    {
        SharpDX.PointerSize result;
        QuerySecondaryResult(out result);
        return result;
    }
}
