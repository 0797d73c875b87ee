/// <summary>
/// Wraps a ChunkData reference behind accessor methods, plus a code and two characters.
/// </summary>
sealed class ChunkEntry2 : ISurfaceKeyAccessor
{
public ChunkData GetHandle() { return handle; }
public void SetHandle(ChunkData value) { handle = value; }
private ChunkData handle;
public ushort Code;
public char Tag;
public char Mark;
}
