/*
 * Wraps a native pointer on top of Key2. The Session-based constructors start from a zero pointer
 * and pass this instance, the settings b and the optional ajq array to Session.ajbj.
 * __ne8116ad663cc3de3deac0df7 reads the settings, sets c from Key2.nym with their xbm field, and
 * returns Key2.nyl of a, b and xbn.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[global::System.Runtime.InteropServices.GuidAttribute("037e866e-f56d-4357-a8af-9dabbe6e250e")]
internal partial class TransformHandle : Key2
{
    public TransformHandle(System.IntPtr a) : base(a)
    {
    }

    public TransformHandle(Session a, bdt b) : base(System.IntPtr.Zero)
    {
        a.ajbj(ref b, null, this);
    }

    public TransformHandle(Session a, bdt b, ajq[] c) : base(System.IntPtr.Zero)
    {
        a.ajbj(ref b, c, this);
    }

    public static explicit operator TransformHandle(System.IntPtr a)
    {
        if (!(a == System.IntPtr.Zero))
        {
            return new TransformHandle(a);
        }
        return null;
    }

    public bdt GetSettings()
    {
        ajae(out var result);
        return result;
    }

    public override System.Int32 __ne8116ad663cc3de3deac0df7(System.Int32 a, System.Int32 b, out System.Int32 c)
    {
        var settings = GetSettings();
        c = Key2.nym(a, settings.xbm);
        return Key2.nyl(a, b, settings.xbn);
    }
}
