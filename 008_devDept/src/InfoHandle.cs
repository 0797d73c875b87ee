/*
 * Thin wrapper over a native COM pointer; its two getters return values obtained through the out
 * parameters of aizt and aizu.
 */
using System;
using System.Runtime.InteropServices;

[global::System.Runtime.InteropServices.GuidAttribute("313f1b4b-c7b0-4fa2-9d9d-8d380b64385e")]
internal sealed partial class InfoHandle : SharpDX.ComObject
{
    public InfoHandle(System.IntPtr a) : base(a)
    {
    }

    public static explicit operator InfoHandle(System.IntPtr a)
    {
        // A zero pointer converts to null rather than to a wrapper object.
        if (!(a == System.IntPtr.Zero))
        {
            return new InfoHandle(a);
        }
        return null;
    }

    public DocumentHandle3 GetPrimaryInfo()
    {
        aizt(out var result);
        return result;
    }

    public FrameState GetSecondaryInfo()
    {
        aizu(out var result);
        return result;
    }
}
