/*
 * Pairs a ProxyWrapper with a Guid. LoadFrom builds a fresh wrapper from a SnapshotData's data and
 * copies its id, while RestoreFrom leaves this struct untouched and only releases the data held by
 * the given SnapshotData.
 */
using System;
using System.Diagnostics;

internal struct SnapshotState
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ProxyWrapper handle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Guid id;

    internal void RestoreFrom(ref SnapshotState.SnapshotData a)
    {
        a.Restore();
    }

    internal void LoadFrom(ref SnapshotState.SnapshotData a)
    {
        this.handle = new ProxyWrapper();
        this.handle.Load(ref a.data);
        this.id = a.id;
    }

    internal struct SnapshotData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProxyWrapper.ProxyWrapperData data;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Guid id;

        internal void Restore()
        {
            this.data.Release();
        }
    }
}
