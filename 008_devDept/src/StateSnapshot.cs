/*
 * Pairs a handle wrapper with a native status in sequential layout. The nested SnapshotRecord
 * carries the raw handle data and status. Restore copies a record into this snapshot, and Release
 * frees the record's handle data without touching this snapshot's fields.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct StateSnapshot
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ProxyWrapper Handle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeStatus Status;

    internal void Release(ref SnapshotRecord record)
    {
        record.ReleaseHandle();
    }

    internal void Restore(ref SnapshotRecord record)
    {
        // Handle is reset to its default before Load fills it from the record's handle data, which
        // is passed by reference.
        Handle = default(ProxyWrapper);
        Handle.Load(ref record.Handle);
        Status = record.Status;
    }

    internal struct SnapshotRecord
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProxyWrapper.ProxyWrapperData Handle;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeStatus Status;

        internal void ReleaseHandle()
        {
            Handle.Release();
        }
    }
}
