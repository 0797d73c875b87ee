/*
 * Orders NodeState values by the Maximum of their Items in ascending order, breaks ties by
 * Minimum, and returns 0 when both are equal.
 */
using System.Collections.Generic;

internal sealed class PointOrderComparer2 : IComparer<NodeState>
{
	public PointOrderComparer2()
	{
	}

	public int Compare(NodeState x, NodeState y)
	{
		RangeBounds3 first = x.Items;
		RangeBounds3 second = y.Items;
		if (first.Maximum < second.Maximum)
		{
			return -1;
		}
		if (first.Maximum > second.Maximum)
		{
			return 1;
		}
		if (first.Minimum < second.Minimum)
		{
			return -1;
		}
		if (first.Minimum > second.Minimum)
		{
			return 1;
		}
		return 0;
	}
}
