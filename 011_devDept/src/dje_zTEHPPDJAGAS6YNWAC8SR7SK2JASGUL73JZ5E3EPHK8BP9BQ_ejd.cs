/// <summary>
/// Table section 26 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class dje_zTEHPPDJAGAS6YNWAC8SR7SK2JASGUL73JZ5E3EPHK8BP9BQ_ejd : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public dje_zTEHPPDJAGAS6YNWAC8SR7SK2JASGUL73JZ5E3EPHK8BP9BQ_ejd()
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
