/// <summary>
/// Table section 09 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class EmptyElement : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public EmptyElement()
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
