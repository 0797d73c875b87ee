/// <summary>
/// Table section 77 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class TableDirectory : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public TableDirectory()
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
