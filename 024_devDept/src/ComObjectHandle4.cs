/*
 * Wraps a native handle. The session constructor starts from a zero handle and passes value and
 * the new object to session.muv. The explicit conversion turns a zero handle into null instead of
 * a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("03823efb-8d8f-4e1c-9aa2-f64bb2cbfdf1")]
internal sealed partial class ComObjectHandle4 : NativeObject2
{
    public ComObjectHandle4(NativeSession session, bxh value) : base(new IntPtr(0))
    {
        session.muv(ref value, this);
    }

    public ComObjectHandle4(nint handle) : base(handle)
    {
    }

    public static explicit operator ComObjectHandle4(nint handle)
    {
        if (!(handle == new IntPtr(0)))
        {
            return new ComObjectHandle4(handle);
        }
        return null;
    }

    public bxh GetResult()
    {
        bxh result;
        this.keu(out result);
        return result;
    }
}
