/*
 * Acts as a leaf node of a bounds tree that holds data items directly. The constructor sets the
 * node's bounds from the extremes of the items' axis-aligned rectangles and then stores the items
 * as an array. CountNodes reports the item count, and GroupByKey splits the items by the MaxY of
 * their bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;







internal sealed class BoundedSeries : BoundsTreeNode
{

	public IReadOnlyList<DataItem> GetItems()
	{
		return this.items;
	}


	public override int CountNodes()
	{
		IReadOnlyList<DataItem> list = this.GetItems();
		if (list == null)
		{
			return 0;
		}
		return list.Count;
	}


	/// <summary>
	/// A null array is passed on as null, so the main constructor rejects it.
	/// </summary>
	public BoundedSeries(params DataItem[] items) : this((items != null) ? items.ToList<DataItem>() : null)
	{
	}


	public BoundedSeries(IEnumerable<DataItem> items) : base((BoundsTreeNode[])null)
	{
		if (items == null)
		{
			throw new ArgumentException(StringTable.lha(873915370), StringTable.lha(873914410));
		}
		// Items are enumerated twice, once here for the bounds and once for the stored array, so a
		// lazy sequence must yield the same items both times.
		List<RotatedRectangle> rectangles = items.Select(item => GeometryHelpers.ToAxisAligned(item.GetBounds())).ToList<RotatedRectangle>();
		// The arguments are the smallest MinX, smallest MaxY, largest MaxX and largest MinY, in
		// that order.
		this.SetBounds(new RotatedRectangle(rectangles.Min(rect => rect.MinX()), rectangles.Min(rect => rect.MaxY()), rectangles.Max(rect => rect.MaxX()), rectangles.Max(rect => rect.MinY())));
		this.items = items.ToArray<DataItem>();
	}


	[SpecialName]
	public override bool IsLeaf()
	{
		return true;
	}


	public override List<BoundedSeries> CollectItems()
	{
		return null;
	}


	/// <summary>
	/// Items whose bounds share a MaxY form one group, and each group is named by key; for example,
	/// MaxY values 5, 5 and 7 give two groups, holding two items and one item.
	/// </summary>
	public IReadOnlyList<DataGroup> GroupByKey(string key)
	{
		string name = key;
		return GroupFactory.uyx(from item in this.GetItems()
		group item by item.GetBounds().MaxY() into grouping
		select new DataGroup(GroupFactory.uyx(grouping), name));
	}


	private readonly IReadOnlyList<DataItem> items;
}






