/// <summary>
/// Table section 21 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class dje_zW7WM6VY79ZAZADA55KBGQZ49RUKR48N6L9RRV8GEMX37A5Z_ejd : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public dje_zW7WM6VY79ZAZADA55KBGQZ49RUKR48N6L9RRV8GEMX37A5Z_ejd()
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
