/// <summary>
/// Holds one ChunkData value that GetHandle reads and SetHandle replaces.
/// </summary>
internal sealed class PayloadHolder : ISurfaceKeyAccessor
{
    private ChunkData payload;

    public PayloadHolder()
    {
    }

    public ChunkData GetHandle()
    {
        return payload;
    }

    public void SetHandle(ChunkData value)
    {
        payload = value;
    }
}
