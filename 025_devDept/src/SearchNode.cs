/// <summary>
/// A plain node record. Parent and Mark start at -1, which means not set, while every counter
/// starts at zero.
/// </summary>
internal sealed class SearchNode
{
	public int Depth;

	public int Index;

	public int Parent;

	public int Mark;

	public int Count;

	public int Level;

	public long Cost;

	public BitVector Tag;

	public SearchNode()
	{
		Depth = 0;
		Level = 0;
		Index = 0;
		Count = 0;
		Parent = -1;
		Mark = -1;
		Cost = 0L;
	}
}
