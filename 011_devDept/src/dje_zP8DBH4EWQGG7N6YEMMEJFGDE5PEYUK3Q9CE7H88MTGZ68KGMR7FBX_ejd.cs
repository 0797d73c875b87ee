/// <summary>
/// Table section 28 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class dje_zP8DBH4EWQGG7N6YEMMEJFGDE5PEYUK3Q9CE7H88MTGZ68KGMR7FBX_ejd : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public dje_zP8DBH4EWQGG7N6YEMMEJFGDE5PEYUK3Q9CE7H88MTGZ68KGMR7FBX_ejd()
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
