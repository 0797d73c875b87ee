/// <summary>
/// Tree node record: Left and Right start at -1, other integers and Cost at zero, Payload null.
/// </summary>
internal sealed class NodeRecord
{
	public int Index;
	public int Parent;
	public int Left;
	public int Right;
	public int Count;
	public int Level;
	public long Cost;
	public BitSet Payload;

	public NodeRecord()
	{
		Index = 0;
		Level = 0;
		Parent = 0;
		Count = 0;
		Left = -1;
		Right = -1;
		Cost = 0;
	}
} // NodeRecord
