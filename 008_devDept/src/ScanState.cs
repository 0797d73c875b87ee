/*
 * Holds scan header, origin and start/end flags, and can restore them from a Snapshot. Finish
 * releases the snapshot's header data through Complete.
 */
using SharpDX.Mathematics.Interop;
using System.Runtime.CompilerServices;

internal struct ScanState
{
    public ProxyWrapper Header;

    public ScanOrigin Origin;

    public RawBool Start;

    public RawBool End;

    internal void Finish(ref Snapshot snapshot)
    {
        snapshot.Complete();
    }

    internal void Restore(ref Snapshot snapshot)
    {
        // Header is reset to default before loading so the restored wrapper starts empty.
        Header = default(ProxyWrapper);
        Header.Load(ref snapshot.HeaderData);
        Origin = snapshot.Origin;
        Start = snapshot.Start;
        End = snapshot.End;
    }

    internal struct Snapshot
    {
        public ProxyWrapper.ProxyWrapperData HeaderData;

        public ScanOrigin Origin;

        public RawBool Start;

        public RawBool End;

        internal void Complete()
        {
            HeaderData.Release();
        }
    }
}
