/// <summary>
/// Table section 74 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class dje_z66YTHRBNR6YDNQCLR5M3X7SM6HW9AFTXKT4TCLEWAYT2W2R86R2R2_ejd : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public dje_z66YTHRBNR6YDNQCLR5M3X7SM6HW9AFTXKT4TCLEWAYT2W2R86R2R2_ejd()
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
