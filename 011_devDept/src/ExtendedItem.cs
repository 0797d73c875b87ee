/// <summary>
/// Plain data item of codes, a note, a shift, kind and flag characters and a Frame2 detail; its
/// ChunkData handle is reached only through GetHandle and SetHandle.
/// </summary>
internal sealed class ExtendedItem : ISurfaceKeyAccessor
{
    private ChunkData handle;
    public ushort Code16;
    public string Note = string.Empty;
    public short Shift;
    public char Kind;
    public ushort Code16b;
    public char Flag;
    public Frame2 Detail;
    public ExtendedItem()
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
