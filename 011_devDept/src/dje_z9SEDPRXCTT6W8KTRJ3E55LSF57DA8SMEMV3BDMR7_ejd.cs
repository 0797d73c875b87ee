/// <summary>
/// Table section 64 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class dje_z9SEDPRXCTT6W8KTRJ3E55LSF57DA8SMEMV3BDMR7_ejd : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public dje_z9SEDPRXCTT6W8KTRJ3E55LSF57DA8SMEMV3BDMR7_ejd()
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
