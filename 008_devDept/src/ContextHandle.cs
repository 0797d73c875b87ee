/*
 * Native handle wrapper that fetches a DisposableResource on first request, caches it, and
 * disposes it together with itself.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

[Guid("A05C8C37-D2C6-4732-B3A0-9CE0B0DC9AE6")]
internal sealed partial class ContextHandle : NativeResource
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected internal DisposableResource Resource;

    public ContextHandle(IntPtr pointer) : base(pointer)
    {
    }

    protected override void Dispose(bool disposing)
    {
        // The resource is released only on explicit disposal, not from a finalizer, and before the
        // base class releases the native handle.
        if (disposing && (this.Resource != null))
        {
            this.Resource.Dispose();
            this.Resource = null;
        }

        base.Dispose(disposing);
    }

    public static explicit operator ContextHandle(IntPtr pointer)
    {
        return pointer == IntPtr.Zero ? null : new ContextHandle(pointer);
    }

    public DisposableResource GetResource()
    {
        // The first call fills the field through xua; later calls return the cached instance.
        if (this.Resource == null)
        {
            this.xua(out this.Resource);
        }

        return this.Resource;
    }
}
