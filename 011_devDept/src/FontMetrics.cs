/// <summary>
/// Table section 79 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class FontMetrics : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public FontMetrics()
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
