/// <summary>
/// Table section 14 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class dje_zHJUBU9APM223VJATY97MC67GA9JASCP2DS_ejd : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public dje_zHJUBU9APM223VJATY97MC67GA9JASCP2DS_ejd()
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
