/// <summary>
/// Holds a HeaderCodec handle and two ints, and moves them to and from a RegionSnapshot. Capture
/// writes the handle into the snapshot's Data and copies both ints, and Attach reads all three
/// back. Detach only loads the handle from the snapshot data and leaves StateIndex and StateCount
/// unchanged. The nested snapshot struct uses sequential layout with a Unicode character set, which
/// fixes its field order and how its text is marshalled.
/// </summary>
internal struct NativeRegion
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public HeaderCodec Handle;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int StateIndex;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int StateCount;
    internal void Detach(ref NativeRegion.RegionSnapshot a)
    {
        Handle.LoadHandle(ref a.Data);
    }

    internal void Attach(ref NativeRegion.RegionSnapshot a)
    {
        Handle.ReadFrom(ref a.Data);
        StateIndex = a.SavedIndex;
        StateCount = a.SavedCount;
    }

    internal void Capture(ref NativeRegion.RegionSnapshot a)
    {
        Handle.WriteTo(ref a.Data);
        a.SavedIndex = StateIndex;
        a.SavedCount = StateCount;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    internal struct RegionSnapshot
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public HeaderCodec.HeaderData Data;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int SavedIndex;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int SavedCount;
    }
}
