/// <summary>
/// Table section 48 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class dje_zYHG57V2Y4XUZS5S3Y9L6Q3U3MQSV5LUG832J699MMANGRZV7F5VH28QQ6MFZL8LM4W_ejd : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public dje_zYHG57V2Y4XUZS5S3Y9L6Q3U3MQSV5LUG832J699MMANGRZV7F5VH28QQ6MFZL8LM4W_ejd()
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
