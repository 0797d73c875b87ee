/// <summary>
/// Table section 78 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class SymbolEntry : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public SymbolEntry()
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
