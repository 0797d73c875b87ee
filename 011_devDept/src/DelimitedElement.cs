/// <summary>
/// Table section 19 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class DelimitedElement : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public DelimitedElement()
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
