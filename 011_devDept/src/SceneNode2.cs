using System;

/// <summary>
/// Class form of a handle holder, so every reference shares the one handle set by SetHandle.
/// </summary>
internal sealed class SceneNode2 : ISurfaceKeyAccessor
{
    private ChunkData handle;
    public uint ChildCount;
    public TextNode[] Children;

    public ChunkData GetHandle()
    {
        return handle;
    }

    public void SetHandle(ChunkData value)
    {
        handle = value;
    }
}
