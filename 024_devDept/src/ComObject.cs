/*
 * Wraps a native pointer in a class derived from aic. The explicit conversion returns null for a
 * zero pointer instead of a wrapper, and the two methods forward to the inherited members lvb and
 * lvd.
 */
using System;
using System.Runtime.InteropServices;

[Guid("94D99BDB-F1F8-4ab0-B236-7DA0170EDAB1")]
internal partial class ComObject : aic
{
    public ComObject(IntPtr pointer)
        : base(pointer)
    {
    }

    public static explicit operator ComObject(IntPtr pointer)
    {
        if (!(pointer == IntPtr.Zero))
        {
            return new ComObject(pointer);
        }
        return null;
    }

    public int ReadValue()
    {
        return lvb();
    }

    public void SetTarget(bda target)
    {
        lvd(target);
    }
}
