/*
 * Wraps a native pointer as a DocumentHandle2, converting IntPtr.Zero to null, and reads a cqk
 * value through kei.
 */
using System;
using System.Runtime.InteropServices;

[Guid("75b68faa-347d-4159-8f45-a0640f01cd9a")]
internal partial class NativeObject4 : DocumentHandle2
{
    /// <summary>
    /// Starts the base with IntPtr.Zero, then passes the region and this new object to the
    /// session's ajbx call.
    /// </summary>
    public NativeObject4(Session device, cqk region) : base(IntPtr.Zero) { device.ajbx(ref region, this); }

    public NativeObject4(IntPtr ptr) : base(ptr) { }

    public static explicit operator NativeObject4(IntPtr from)
    {
        return from == IntPtr.Zero ? null : new NativeObject4(from);
    }

    public cqk GetOutput()
    {
        cqk value;
        kei(out value);
        return value;
    }
}
