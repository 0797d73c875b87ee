/// <summary>
/// Table section 55 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class dje_z4CDKC43C6SCEQM4QNRA9T2DUCUYWJDB9CV3RHAD378P4NU2_ejd : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public dje_z4CDKC43C6SCEQM4QNRA9T2DUCUYWJDB9CV3RHAD378P4NU2_ejd()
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
