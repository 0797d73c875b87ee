/// <summary>
/// Linked node with a long offset and unsigned lower and upper values.
/// </summary>
internal sealed class ChunkNode
{
	public long Offset;
	public ulong Lower;
	public ulong Upper;
	public ChunkNode Next;

	public ChunkNode()
	{
	}
}
