/// <summary>
/// Table section 63 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class dje_zHCU5H9EQ5CXRGH4DLYE8VZT8F5E6YRRBHCJJSTV6U898J9A_ejd : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public dje_zHCU5H9EQ5CXRGH4DLYE8VZT8F5E6YRRBHCJJSTV6U898J9A_ejd()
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
