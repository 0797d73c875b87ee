/// <summary>
/// Table section 25 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class dje_z35TBBJE7YFSG4L597C5KSRUQFBNZCFFLJAS8NL4G_ejd : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public dje_z35TBBJE7YFSG4L597C5KSRUQFBNZCFFLJAS8NL4G_ejd()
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
