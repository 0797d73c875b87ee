/// <summary>
/// Holds a code, Start and End values, a title and a TableEntry, with its private ChunkData handle
/// reached only through GetHandle and SetHandle.
/// </summary>
internal sealed class PresetRecord : ISurfaceKeyAccessor
{
    #region Fields
    private ChunkData handle;
    public ushort Code;
    public uint Start;
    public uint End;
    public string Title;
    public TableEntry Extra;
    #endregion

    #region Constructors
    #endregion

    #region Methods
    public ChunkData GetHandle()
    {
        return handle;
    }

    public void SetHandle(ChunkData value)
    {
        handle = value;
    }
    #endregion
}
