/// <summary>
/// Carries one uint Value plus a ChunkData handle that callers read and replace through the
/// ISurfaceKeyAccessor GetHandle and SetHandle pair.
/// </summary>
internal sealed class CounterNode : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public uint Value;

    [System.Runtime.CompilerServices.SpecialName]
    public ChunkData GetHandle()
    {
        return handle;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(ChunkData value)
    {
        handle = value;
    }
}
