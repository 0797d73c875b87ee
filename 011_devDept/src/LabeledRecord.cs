/// <summary>
/// Holds an id, name, two Point2D3 values and two char markers, exposing its private ChunkData
/// handle only through GetHandle and SetHandle for ISurfaceKeyAccessor.
/// </summary>
internal sealed class LabeledRecord : ISurfaceKeyAccessor
{
    #region Fields
    private ChunkData handle;
    public uint Id;
    public Point2D3 Label;
    public string Name;
    public char Flag;
    public char Tag;
    public Point2D3 Anchor;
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
