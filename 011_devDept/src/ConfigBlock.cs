/// <summary>
/// Groups a name, three ushort version parts, vector and frame values, flags and an anchor array.
/// It also holds a ChunkData handle that callers read and replace through ISurfaceKeyAccessor's
/// GetHandle and SetHandle.
/// </summary>
internal sealed class ConfigBlock : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public string Name;

    public ushort Major;

    public ushort Minor;

    public ushort Build;

    public Vector33 Span;

    public Vector2d StartColor;

    public Vector2d EndColor;

    public Vector33 Horizontal;

    public Vector33 Vertical;

    public Vector33 Depth;

    public double Threshold;

    public ushort Level;

    public Vector33 Tolerance;

    public Vector33 Limit;

    public Frame2 Pivot;

    public Frame2 Corner;

    public Frame2 Offset;

    public Frame2 Size;

    public uint Flags;

    public Frame2[] Anchors;

    /// <summary>
    /// Created with each object, so Extents is non-null until a caller replaces it, while Anchors
    /// starts out null.
    /// </summary>
    public SoundProfile Extents = new SoundProfile();

    [System.Runtime.CompilerServices.SpecialName]
    public ChunkData GetHandle()
    {
        return handle;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(ChunkData value)
    {
        handle = value;
    }
}
