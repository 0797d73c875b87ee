/// <summary>
/// Holds an index, a code, a flag, name and coordinate arrays, and a private ChunkData handle that
/// ISurfaceKeyAccessor callers read and replace through GetHandle and SetHandle.
/// </summary>
internal sealed class ArrayContainer : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public uint Index;

    public ushort Code;

    public char Flag;

    public string[] Names;

    public Frame2[] Coordinates;

    public uint Sequence;

    public Frame2 Origin;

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
