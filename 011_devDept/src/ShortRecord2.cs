/// <summary>
/// Wraps a single ushort Code and a ChunkData handle in a struct; calling SetHandle on a boxed
/// ISurfaceKeyAccessor changes only the boxed copy.
/// </summary>
internal struct ShortRecord2 : ISurfaceKeyAccessor
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ChunkData handle;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public ushort Code;

    [System.Runtime.CompilerServices.SpecialName]
    public readonly ChunkData GetHandle()
    {
        return handle;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(ChunkData value)
    {
        handle = value;
    }
}
