/// <summary>
/// Table section 29 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class dje_zG482AWJ8CLEC9923RAKNH7JZ23C7ZHKTKSGXTY2BTVR54GQ_ejd : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public dje_zG482AWJ8CLEC9923RAKNH7JZ23C7ZHKTKSGXTY2BTVR54GQ_ejd()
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
