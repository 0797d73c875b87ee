/*
 * Turns a native pointer into a ComWrapper through an explicit cast, and a zero pointer into null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("9D8E1289-D7B3-465F-8126-250E349AF85D")]
internal sealed class ComWrapper : NativeText
{
    public ComWrapper(IntPtr p) : base(p) { }

    public static explicit operator ComWrapper(IntPtr p)
    {
        if (p == IntPtr.Zero)
            return null;
        else
            return new ComWrapper(p);
    }
}
