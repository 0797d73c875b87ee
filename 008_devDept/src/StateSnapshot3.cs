/*
 * Value-type snapshot that pairs a ProxyWrapper state with a version number, filled from a
 * StateSnapshotEntry by Capture. Apply only releases the entry's state and leaves the snapshot's
 * own fields unchanged.
 */
using System.Diagnostics;

internal struct StateSnapshot3
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ProxyWrapper state;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int version;
    internal void Apply(ref StateSnapshot3.StateSnapshotEntry entry)
    {
        entry.Release();
    }
    internal void Capture(ref StateSnapshot3.StateSnapshotEntry entry)
    {
        // The state starts from default before the entry's state is copied in, and the version is
        // copied as it stands.
        state = default(ProxyWrapper);
        state.CopyFrom(ref entry.entryState);
        version = entry.entryVersion;
    }
    internal struct StateSnapshotEntry
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProxyWrapperData entryState;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int entryVersion;
        internal void Release()
        {
            entryState.Release();
        }
    }
}
