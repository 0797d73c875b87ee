/*
 * Native context wrapper that creates its ResourceBundle on first request and caches it for later
 * calls.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

[Guid("9d06dffa-d1e5-4d07-83a8-1bb123f2f841")]
internal partial class NativeResource : NativeContext
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected internal ResourceBundle Resources;

    public NativeResource(IntPtr pointer)
        : base(pointer) { }

    /// <summary>
    /// The bundle is released only on an explicit dispose, and the field is reset so a later
    /// GetResources call would create a new one.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && Resources != null)
        {
            Resources.Dispose();
            Resources = null;
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// A zero pointer yields null rather than a wrapper.
    /// </summary>
    public static explicit operator NativeResource(IntPtr pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            return new NativeResource(pointer);
        }
        else
        {
            return null;
        }
    }

    public ResourceBundle GetResources()
    {
        if (Resources == null)
        {
            CreateResources(out Resources);
        }
        return Resources;
    }
}
