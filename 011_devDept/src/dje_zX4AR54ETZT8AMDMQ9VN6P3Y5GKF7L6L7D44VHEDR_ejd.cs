/// <summary>
/// Table section 07 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class dje_zX4AR54ETZT8AMDMQ9VN6P3Y5GKF7L6L7D44VHEDR_ejd : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public dje_zX4AR54ETZT8AMDMQ9VN6P3Y5GKF7L6L7D44VHEDR_ejd()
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
