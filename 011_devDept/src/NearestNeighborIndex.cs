/// <summary>
/// A k-d tree over the columns of a Geometry2, kept in a BitStore as three-uint records [point
/// index, lower child, upper child], with uint.MaxValue for a missing child and node 0 as the root.
/// InsertPoint descends from the root, cycling the split axis at each level, and links the new
/// record under the last node it visited. Reindex collects the points that lie inside a box.
/// </summary>
internal sealed class NearestNeighborIndex
{
	private Geometry2 space;
	private uint dimension;
	private BitStore tree = new BitStore(3u);

	public NearestNeighborIndex(Geometry2 space, uint dimension)
	{
		this.space = space;
		this.dimension = dimension;
	}

	public Geometry2 GetSpace()
	{
		return space;
	}

	public bool IsVisited(uint index)
	{
		return tree.Contains(3u, index);
	}

	public uint GetCount()
	{
		return tree.GetCount();
	}

	public bool IsEmpty()
	{
		return tree.GetCount() == 0u;
	}

	public void Clear()
	{
		tree.Clear();
	}

	public bool InsertPoint(uint index)
	{
		if (space == null || index >= space.GetColumns())
		{
			return false;
		}
		bool isNew;
		uint axis, node, side, count, parent;
		uint stride = space.GetStride();
		uint start = space.GetStart();
		uint record, existing;
		uint position = start + index * stride;
		// The record is allocated first. Count is its node number and also ends the walk, since a
		// uint.MaxValue child is never below it.
		count = tree.Allocate(new uint[] { index, uint.MaxValue, uint.MaxValue });
		uint offset = tree.GetOffset();
		axis = 0u;
		node = 0u;
		parent = uint.MaxValue;
		side = uint.MaxValue;
		isNew = true;
		while (isNew && node < count)
		{
			parent = node;
			record = offset + 3u * node;
			existing = tree.GetValueAt(record);
			// An index always has the same coordinates and so takes the same path, which means
			// meeting it on the path is enough to detect a duplicate.
			isNew = existing != index;
			uint other = start + existing * stride;
			// Smaller values on the current axis go to slot 1, and equal or larger values go to
			// slot 2.
			if (space[position + axis] < space[other + axis])
			{
				side = 1u;
			}
			else
			{
				side = 2u;
			}
			node = tree.GetValueAt(record + side);
			axis = (axis + 1u) % dimension;
		}
		if (isNew && parent != uint.MaxValue)
		{
			tree.SetElement(side, parent, count);
		}
		// On a duplicate, tree.Occupy is given the unused record and false is returned.
		if (!isNew)
		{
			tree.Occupy(count);
		}
		return isNew;
	}

	public uint InsertPoint(uint first, uint last, UIntVector indices)
	{
		uint inserted = 0u;
		for (; first != last; first++)
		{
			if (InsertPoint(indices.GetValueAt(first)))
			{
				inserted++;
			}
		}
		return inserted;
	}

	public uint CountNearest<TPredicate>(uint index, double radius, TPredicate predicate)
	{
		double[] coordinates = new double[dimension];
		int result = -1;
		if (space != null && index < space.GetColumns())
		{
			VectorKernels.CopyVectorAll(space.GetCursorAt(index), coordinates);
		}
		return (uint)result;
	}

	public uint CountWithin(uint index)
	{
		return CountNearest<ElementFilter>(index, double.MaxValue, new ElementFilter());
	}

	public void Reindex(double[] min, double[] max, uint exclude, UIntVector result)
	{
		if (!IsEmpty())
		{
			// box holds all the minima followed by all the maxima, so axis k spans box[k] to box[k
			// + dimension].
			double[] box = new double[2 * dimension];
			VectorKernels.CopyStrided(0u, min, 0u, box, dimension);
			VectorKernels.CopyStrided(0u, max, dimension, box, dimension);
			Search(box, 0u, 0u, 0u, exclude, result);
		}
	}

	private void Search(double[] box, uint boxOffset, uint node, uint axis, uint exclude, UIntVector result)
	{
		uint record = tree.RowOffset(node);
		uint rowOffset;
		uint pointIndex = tree.GetValueAt(record);
		rowOffset = space.ToOffset(pointIndex);
		bool aboveMin, inside;
		double low = box[boxOffset + axis];
		double high = box[boxOffset + axis + dimension];
		aboveMin = space[rowOffset + axis] >= low;
		bool belowMax = space[rowOffset + axis] <= high;
		if (dimension == 2u)
		{
			inside = RangeChecker2.IsInRange(rowOffset, space, box);
		}
		else
		{
			inside = BoundsTest.IsWithinBounds(rowOffset, space, box);
		}
		if (belowMax & aboveMin & inside && exclude != pointIndex)
		{
			result.Append(pointIndex);
		}
		// The lower subtree holds only values below this point on the axis, so it is searched only
		// when this point is not under the minimum. The upper subtree is searched only when the
		// point is not above the maximum. Example: a value of 5 with range [7, 9] skips the lower
		// subtree.
		if (aboveMin && tree.GetValueAt(record + 1u) != uint.MaxValue)
		{
			Search(box, boxOffset, tree.GetValueAt(record + 1u), (axis + 1u) % dimension, exclude, result);
		}
		if (belowMax && tree.GetValueAt(record + 2u) != uint.MaxValue)
		{
			Search(box, boxOffset, tree.GetValueAt(record + 2u), (axis + 1u) % dimension, exclude, result);
		}
	}
}
