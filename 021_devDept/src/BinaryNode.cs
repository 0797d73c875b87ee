/// <summary>
/// One node of a binary tree: an integer weight, optional left and right children, a depth, and a
/// TimedCounter that is created along with the node. A node is a leaf only when both children are
/// null. IsLighterThan compares weights strictly, so a node with an equal weight is not lighter.
/// </summary>
internal sealed class BinaryNode
{
	private int weight;
	private BinaryNode left;
	private BinaryNode right;
	private TimedCounter counter;
	private int depth;

	public BinaryNode()
	{
		counter = new TimedCounter();
		weight = 0;
		depth = 0;
	}

	public bool IsLighterThan(BinaryNode other)
	{
		return weight < other.GetWeight();
	}

	public int GetWeight()
	{
		return weight;
	}

	public void SetWeight(int value)
	{
		weight = value;
	}

	public void SetLeft(BinaryNode node)
	{
		left = node;
	}

	public BinaryNode GetLeft()
	{
		return left;
	}

	public void SetRight(BinaryNode node)
	{
		right = node;
	}

	public BinaryNode GetRight()
	{
		return right;
	}

	public bool IsLeaf()
	{
		return left == null && right == null;
	}

	public TimedCounter GetCounter()
	{
		return counter;
	}

	public void SetDepth(int value)
	{
		depth = value;
	}

	public int GetDepth()
	{
		return depth;
	}
}
