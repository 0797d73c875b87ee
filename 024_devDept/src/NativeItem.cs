/*
 * Wraps a native object pointer as a ComObjectBase. The explicit conversion maps a zero pointer to
 * null, and GetOwner and SetOwner forward to lnp and lnq.
 */
using System;
using System.Runtime.InteropServices;

[global::System.Runtime.InteropServices.GuidAttribute("ea9dbf1a-c88e-4486-854a-98aa0138f30c")]
internal sealed partial class NativeItem : ComObjectBase {
    public NativeItem(nint a) : base(a)
    {
    }
    public static explicit operator NativeItem(nint a)
    {
        if (a != global::System.IntPtr.Zero) {
            return new NativeItem(a);
        }
        return null;
    }
    public NativeBool GetOwner()
    {
        return lnp();
    }
    public void SetOwner(NativeBool a)
    {
        lnq(a);
    }
}
