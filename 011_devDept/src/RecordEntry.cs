/// <summary>
/// Holds a link to its owning chunk. The handle starts as null and is only set through SetHandle.
/// The array fields also start as null until they are assigned, so check them before use.
/// </summary>
internal sealed class RecordEntry : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public string Title;

    public string Path;

    public uint Width;

    public Frame2[] Tiles;

    public uint Height;

    public Frame2[] Slots;

    public string Label;

    public uint Left;

    public uint Top;

    public uint Right;

    public uint Bottom;

    public uint Depth;

    public string Tag;

    public DataHeader Anchor;

    public string Caption;

    public uint Flags;

    public uint Version;

    public CategoryEntry[] Extras;

    public RecordEntry()
    {
    }

    /// <summary>
    /// SpecialName flags these accessors as special-named members for tools and compilers. Keep the
    /// attribute on both methods so the pair stays consistent.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public ChunkData GetHandle()
    {
        return handle;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(ChunkData a)
    {
        handle = a;
    }
}
