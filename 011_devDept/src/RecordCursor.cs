/// <summary>
/// A struct like OptionalValue: SetHandle on a copy leaves the original unchanged, so Data,
/// Revision and the handle must be written where the value is stored.
/// </summary>
internal struct RecordCursor : ISurfaceKeyAccessor
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ChunkData handle;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Palette Data;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Revision;

    [System.Runtime.CompilerServices.SpecialName]
    public readonly ChunkData GetHandle()
    {
        return handle;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(ChunkData a)
    {
        handle = a;
    }
}
