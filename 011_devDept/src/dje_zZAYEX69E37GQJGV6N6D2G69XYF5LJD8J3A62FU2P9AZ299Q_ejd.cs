/// <summary>
/// Table section 36 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class dje_zZAYEX69E37GQJGV6N6D2G69XYF5LJD8J3A62FU2P9AZ299Q_ejd : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public dje_zZAYEX69E37GQJGV6N6D2G69XYF5LJD8J3A62FU2P9AZ299Q_ejd()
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
