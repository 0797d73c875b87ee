using System.Collections.Generic;
using System.Linq;
/// <summary>
/// Tree node whose bounds enclose all of its children.
/// </summary>
internal class BoundsTreeNode
{
	private RotatedRectangle bounds;
	private BoundsTreeNode[] children;
	public BoundsTreeNode(params BoundsTreeNode[] nodes)
		: this(nodes != null ? ((IEnumerable<BoundsTreeNode>)nodes).ToList<BoundsTreeNode>() : null)
	{
	}
	public BoundsTreeNode(IEnumerable<BoundsTreeNode> nodes)
	{
		if (nodes != null && nodes.Any())
		{
			SetChildren(nodes.ToArray());
			// The rectangle takes the top edge from the smallest MaxY and the bottom from the
			// largest MinY, so it assumes Y grows downward in this rectangle type.
			SetBounds(new RotatedRectangle(nodes.Min((BoundsTreeNode a) => a.GetBounds().MinX()), nodes.Min((BoundsTreeNode b) => b.GetBounds().MaxY()), nodes.Max((BoundsTreeNode a) => a.GetBounds().MaxX()), nodes.Max((BoundsTreeNode b) => b.GetBounds().MinY())));
		}
		else
		{
			// A node with no children gets an empty array and keeps default bounds.
			SetChildren(EmptyArray<BoundsTreeNode>.Get());
		}
	}
	public virtual bool IsLeaf()
	{
		return false;
	}
	public RotatedRectangle GetBounds()
	{
		return bounds;
	}
	public void SetBounds(RotatedRectangle value)
	{
		bounds = value;
	}
	public BoundsTreeNode[] GetChildren()
	{
		return children;
	}
	public void SetChildren(BoundsTreeNode[] value)
	{
		children = value;
	}
	public virtual int CountNodes()
	{
		if (GetChildren() == null)
		{
			return 0;
		}
		int count = 0;
		CountInto(GetChildren(), ref count);
		return count;
	}
	public virtual List<BoundedSeries> CollectItems()
	{
		List<BoundedSeries> list = new();
		if (GetChildren() == null || GetChildren().Length == 0)
		{
			return list;
		}
		CollectInto(GetChildren(), ref list, 0);
		return list;
	}
	/// <summary>
	/// Leaves contribute their own CountNodes result; inner nodes are walked recursively instead of
	/// counted.
	/// </summary>
	private void CountInto(IEnumerable<BoundsTreeNode> nodes, ref int count)
	{
		if (!nodes.Any())
		{
			return;
		}
		foreach (BoundsTreeNode item in from o in nodes
			where o.IsLeaf()
			select o)
		{
			count = count + item.CountNodes();
		}
		foreach (BoundsTreeNode item2 in from o in nodes
			where !o.IsLeaf()
			select o)
		{
			CountInto(item2.GetChildren(), ref count);
		}
	}
	private void CollectInto(IEnumerable<BoundsTreeNode> nodes, ref List<BoundedSeries> items, int depth)
	{
		if (!nodes.Any())
		{
			return;
		}
		// Even depths order inner nodes by left edge and odd depths by MinY descending,
		// alternating the axis per level.
		bool flag = (depth & 1) == 0;
		foreach (BoundedSeries item in from o in nodes
			where o.IsLeaf()
			select o)
		{
			// Leaves at a level are added before any deeper items, in their original order.
			items.Add(item);
		}
		depth++;
		foreach (BoundsTreeNode item2 in flag ? (from o in nodes
			where !o.IsLeaf()
			orderby o.GetBounds().MinX()
			select o).ToList() : (from o in nodes
			where !o.IsLeaf()
			orderby o.GetBounds().MinY() descending
			select o).ToList())
		{
			CollectInto(item2.GetChildren(), ref items, depth);
		}
	}
	public override string ToString()
	{
		if (!IsLeaf())
		{
			return StringTable.lha(873914385);
		}
		return StringTable.lha(873914396);
	}
}
