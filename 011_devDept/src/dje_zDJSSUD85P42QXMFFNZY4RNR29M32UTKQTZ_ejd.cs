/// <summary>
/// Table section 11 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class dje_zDJSSUD85P42QXMFFNZY4RNR29M32UTKQTZ_ejd : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public dje_zDJSSUD85P42QXMFFNZY4RNR29M32UTKQTZ_ejd()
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
