/*
 * Wraps a native COM interface pointer in a ComObjectBase subclass; the explicit conversion turns
 * a zero pointer into null, and Forward passes a SessionHandle on to ForwardCore.
 */
using System;
using System.Runtime.InteropServices;

[Guid("F92F19D2-3ADE-45A6-A20C-F6F1EA90554B")]
internal partial class NativeWrapper : ComObjectBase
{
    public NativeWrapper(IntPtr pUnk)
        : base(pUnk)
    {
    }

    public static explicit operator NativeWrapper(IntPtr a)
    {
        if (a == System.IntPtr.Zero)
        {
            return null;
        }
        return new NativeWrapper(a);
    }

    public void Forward(SessionHandle a)
    {
        ForwardCore(a);
    }
}
