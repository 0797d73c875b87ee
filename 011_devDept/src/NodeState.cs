/// <summary>
/// Holds a RangeBounds3 created on construction and an integer count.
/// </summary>
internal sealed class NodeState
{
	public RangeBounds3 Items;
	public int Count;
	
	public NodeState() 
	{
		Items = new RangeBounds3();
	}
}
