using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
internal sealed class TriangleTree : LevelTriangle
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected uint LeafCapacity;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected TreeNodeBox<LevelTriangle> Root;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected List<int> Dimensions = new List<int>();

	public void Initialize()
	{
	}

	public void SetLeafCapacity(int capacity)
	{
		LeafCapacity = (uint)capacity;
	}

	public void SelectDimensionsA()
	{
		Dimensions.Clear();
		Dimensions.Add(0);
		Dimensions.Add(1);
		Dimensions.Add(2);
		Dimensions.Add(3);
	}

	public void SelectDimensionsB()
	{
		Dimensions.Clear();
		Dimensions.Add(2);
		Dimensions.Add(3);
		Dimensions.Add(4);
		Dimensions.Add(5);
	}

	public void SelectDimensionsC()
	{
		Dimensions.Clear();
		Dimensions.Add(0);
		Dimensions.Add(1);
		Dimensions.Add(4);
		Dimensions.Add(5);
	}

	public void Build(LinkedList<LevelTriangle> items)
	{
		Root = BuildNode(items, 0, null);
	}

	public LinkedList<LevelTriangle> Query(BoundingBox box)
	{
		LinkedList<LevelTriangle> linkedList = new LinkedList<LevelTriangle>();
		Collect(linkedList, box, Root);
		return linkedList;
	}

	public LinkedList<LevelTriangle> QueryCircle(Cutter cutter, IncumbentPoint point)
	{
		double num = cutter.hlc();
		BoundingBox box = new BoundingBox(point.X - num, point.X + num, point.Y - num, point.Y + num, point.Z, point.Z + cutter.hld());
		return Query(box);
	}

	/// <summary>
	/// Splits at the midpoint of the widest selected bound dimension. Items whose bound exceeds the
	/// midpoint go to zue, and the others to zuf.
	/// </summary>
	protected TreeNodeBox<LevelTriangle> BuildNode(LinkedList<LevelTriangle> items, int depth, TreeNodeBox<LevelTriangle> parent)
	{
		if (items.Count == 0)
		{
			return null;
		}
		NodeBounds bounds = ComputeBounds(items);
		// For example a lower edge of 2 with extent 6 gives a split value of 5.
		double num = bounds.Y + bounds.X / 2.0;
		// A near-zero extent makes a leaf whatever its size. Without this, identical bounds would
		// recurse forever, because every item lands on one side.
		if ((long)items.Count <= (long)LeafCapacity || NumericHelpers.IsNearZero(bounds.X))
		{
			return new TreeNodeBox<LevelTriangle>(bounds.Index, num, parent, null, null, items, depth);
		}
		LinkedList<LevelTriangle> linkedList = new LinkedList<LevelTriangle>();
		LinkedList<LevelTriangle> linkedList2 = new LinkedList<LevelTriangle>();
		foreach (LevelTriangle item in items)
		{
			if (item.Bounds[(uint)bounds.Index] > num)
			{
				linkedList2.AddLast(item);
			}
			else
			{
				linkedList.AddLast(item);
			}
		}
		TreeNodeBox<LevelTriangle> node = new TreeNodeBox<LevelTriangle>(bounds.Index, num, parent, null, null, null, depth);
		if (linkedList2.Count > 0)
		{
			node.zue = BuildNode(linkedList2, depth + 1, node);
		}
		if (linkedList.Count > 0)
		{
			node.zuf = BuildNode(linkedList, depth + 1, node);
		}
		linkedList.Clear();
		linkedList2.Clear();
		return node;
	}

	/// <summary>
	/// Only the selected dimensions are scanned. list holds the maxima, list2 the minima, and the
	/// dimension with the largest extent is returned.
	/// </summary>
	protected NodeBounds ComputeBounds(LinkedList<LevelTriangle> items)
	{
		List<double> list = new List<double>();
		// The six slots are bound indices. Each Select method picks four of them.
		for (int i = 0; i < 6; i++)
		{
			list.Add(0.0);
		}
		List<double> list2 = new List<double>();
		for (int j = 0; j < 6; j++)
		{
			list2.Add(0.0);
		}
		if (items.Count == 0)
		{
			return null;
		}
		bool first = true;
		foreach (LevelTriangle item in items)
		{
			for (int k = 0; k < Dimensions.Count; k++)
			{
				if (first)
				{
					list[Dimensions[k]] = item.Bounds[(uint)Dimensions[k]];
					list2[Dimensions[k]] = item.Bounds[(uint)Dimensions[k]];
					if (k == Dimensions.Count - 1)
					{
						first = false;
					}
					continue;
				}
				if (list[Dimensions[k]] < item.Bounds[(uint)Dimensions[k]])
				{
					list[Dimensions[k]] = item.Bounds[(uint)Dimensions[k]];
				}
				if (list2[Dimensions[k]] > item.Bounds[(uint)Dimensions[k]])
				{
					list2[Dimensions[k]] = item.Bounds[(uint)Dimensions[k]];
				}
			}
		}
		NodeBounds bounds = new NodeBounds(Dimensions[0], list[Dimensions[0]] - list2[Dimensions[0]], list2[Dimensions[0]]);
		for (int l = 1; l < Dimensions.Count; l++)
		{
			if (list[Dimensions[l]] - list2[Dimensions[l]] > bounds.X)
			{
				bounds = new NodeBounds(Dimensions[l], list[Dimensions[l]] - list2[Dimensions[l]], list2[Dimensions[l]]);
			}
		}
		return bounds;
	}

	protected void Collect(LinkedList<LevelTriangle> result, BoundingBox box, TreeNodeBox<LevelTriangle> node)
	{
		if (node.zuh)
		{
			foreach (LevelTriangle item in node.zug)
			{
				result.AddLast(item);
			}
			return;
		}
		// An even dimension is a lower bound and is compared with the box's upper value in the
		// next slot. An odd dimension is an upper bound and is compared with the box's lower value
		// in the previous slot.
		if (node.zub % 2 == 0)
		{
			uint num = (uint)(node.zub + 1);
			// If the split is above the box's upper limit, only the lower side can intersect it,
			// so only zuf is visited.
			if (node.zuc > box[num])
			{
				Collect(result, box, node.zuf);
				return;
			}
			if (node.zue != null)
			{
				Collect(result, box, node.zue);
			}
			if (node.zuf != null)
			{
				Collect(result, box, node.zuf);
			}
		}
		else
		{
			uint num2 = (uint)(node.zub - 1);
			if (node.zuc < box[num2])
			{
				Collect(result, box, node.zue);
				return;
			}
			if (node.zue != null)
			{
				Collect(result, box, node.zue);
			}
			if (node.zuf != null)
			{
				Collect(result, box, node.zuf);
			}
		}
	}
}
