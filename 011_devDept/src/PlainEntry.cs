/// <summary>
/// Table section 70 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class PlainEntry : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public PlainEntry()
    {
    }

    public ChunkData GetHandle()
    {
        return handle;
    }

    public void SetHandle(ChunkData value)
    {
        handle = value;
    }
}
