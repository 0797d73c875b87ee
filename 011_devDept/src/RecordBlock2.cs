/// <summary>
/// Table section 45 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class RecordBlock2 : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public RecordBlock2()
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
