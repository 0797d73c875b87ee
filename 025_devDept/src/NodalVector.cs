/*
 * A Bounds2 vector of per-vertex scalar values. It gathers vertex coordinates from a Context2 and
 * passes pairs or quads of values to Integrator and ScalarRef routines for distance, subdivision
 * and quad tests. Solver must be set before ApplyLink or TryApplyLink, since both call it.
 */
using System;

internal sealed class NodalVector : Bounds2
{
	public Integrator Solver;

	/// <summary>
	/// Third argument to BufferPool.Gather in TryApplyLink.
	/// </summary>
	public uint DefaultMode = Integrator.SharedOrder;

	public NodalVector()
	{
	}

	public NodalVector(uint count)
	{
		ClearEntry(count);
	}

	public NodalVector(Bounds2 source, Integrator solver)
	{
		CopyFrom(source);
		Solver = solver;
	}

	public NodalVector(Bounds2 source)
	{
		CopyFrom(source);
	}

	public NodalVector(Integrator solver)
	{
		Solver = solver;
	}

	public bool HasPendingUpdate()
	{
		return false;
	}

	/// <summary>
	/// Calls Resize with count and 0.0 and returns its result.
	/// </summary>
	public bool ClearEntry(uint count)
	{
		return Resize(count, 0.0);
	}

	public NodalVector Slice(uint start, uint end)
	{
		return new NodalVector(SubRange(start, end));
	}

	public void ReadEntry(uint index, ScalarRef target)
	{
		double value = this[index];
		target.SetValue(value);
	}

	public void SetEntry(uint index, double value)
	{
		double entry = value;
		SetAt(index, entry);
	}

	public void SetEntry(uint index, NodalVector other, uint otherIndex)
	{
		double entry = other[otherIndex];
		SetEntry(index, entry);
	}

	/// <summary>
	/// Writes value at each index that indices lists, from its start up to but not including its
	/// end.
	/// </summary>
	public void SetEntries(IndexedSequence indices, double value)
	{
		uint num = indices.GetStartIndex();
		while (num != indices.GetEndIndex())
		{
			uint index = indices.GetAt(num);
			SetEntry(index, value);
			num++;
		}
	}

	public override bool IsEqualTo(double value)
	{
		return base.IsEqualTo(value);
	}

	public bool IsEqualTo(NodalVector other)
	{
		return ContourOps.AreEqual(other, this);
	}

	public void Reset(double value)
	{
		Clear();
	}

	public bool IsPositive(uint index)
	{
		return this[index] > 0.0;
	}

	/// <summary>
	/// Copies only positive source entries into target, over the shorter of the two lengths, each
	/// from its own start. Other entries leave target as it is. For example, source [2, -1, 0] into
	/// [5, 5, 5] gives [2, 5, 5]. This instance is not used.
	/// </summary>
	public void AddInto(Bounds2 source, NodalVector target)
	{
		uint num = Math.Min(source.Length(), target.Length());
		uint num2 = target.GetStartIndex();
		uint num3 = source.GetStartIndex();
		for (uint num4 = 0u; num4 < num; num4++)
		{
			if (source.GetAt(num3) > 0.0)
			{
				target.SetAt(num2, source.GetAt(num3));
			}
			num2++;
			num3++;
		}
	}

	/// <summary>
	/// Gathers both vertices' coordinates and the values stored at first and second. Returns what
	/// IntegrateWithError computes from them.
	/// </summary>
	public double ComputeDistance(Context2 context, uint first, uint second, bool exact)
	{
		double[] array = BufferPool.Gather(context.GetVertex(first), context, Integrator.SharedOrder);
		double[] array2 = BufferPool.Gather(context.GetVertex(second), context, Integrator.SharedOrder);
		double num = this[first];
		double num2 = this[second];
		return Integrator.IntegrateWithError(array, array2, num, num2, exact);
	}

	public double ComputeDistance(double[] firstPoint, double[] secondPoint, double firstValue, double secondValue, bool exact)
	{
		return Integrator.IntegrateWithError(firstPoint, secondPoint, firstValue, secondValue, exact);
	}

	public void ApplyLink(Context2 context, uint first, uint second, double tolerance, bool exact, uint depth, uint maxDepth, Context2 targetContext, NodalVector targetValues)
	{
		double firstValue = this[first];
		double secondValue = this[second];
		// Gathers three coordinates per vertex. Results go into targetContext and targetValues.
		Solver.Subdivide(BufferPool.Gather(context.GetVertex(first), context, 3u), BufferPool.Gather(context.GetVertex(second), context, 3u), firstValue, secondValue, tolerance, exact, depth, maxDepth, targetContext, targetValues);
	}

	public bool TryApplyLink(Context2 context, uint first, uint second, double level, double[] point, ScalarRef result)
	{
		ScalarRef firstValue = new ScalarRef();
		ScalarRef secondValue = new ScalarRef();
		double num = 0.0;
		ReadEntry(first, firstValue);
		ReadEntry(second, secondValue);
		// num starts at 0.0 and is copied to result whether or not Subdivide reports success.
		bool found = Solver.Subdivide(BufferPool.Gather(context.GetVertex(first), context, DefaultMode), BufferPool.Gather(context.GetVertex(second), context, DefaultMode), (double)firstValue, (double)secondValue, level, point, ref num);
		result.SetValue(num);
		return found;
	}

	public bool IsInsideQuad(double[] point, uint first, uint second, uint third, uint fourth, ScalarRef result)
	{
		ScalarRef value1 = new ScalarRef();
		ScalarRef value2 = new ScalarRef();
		ScalarRef value3 = new ScalarRef();
		ScalarRef value4 = new ScalarRef();
		ReadEntry(first, value1);
		ReadEntry(second, value2);
		ReadEntry(third, value3);
		ReadEntry(fourth, value4);
		return ScalarRef.IsInsideQuad(point, value1, value2, value3, value4, result);
	}

	public bool IsOnQuadBoundary(double[] point, uint first, uint second, uint third, uint fourth, ScalarRef result)
	{
		ScalarRef value1 = new ScalarRef();
		ScalarRef value2 = new ScalarRef();
		ScalarRef value3 = new ScalarRef();
		ScalarRef value4 = new ScalarRef();
		ReadEntry(first, value1);
		ReadEntry(second, value2);
		ReadEntry(third, value3);
		ReadEntry(fourth, value4);
		return ScalarRef.IsOnQuadBoundary(point, value1, value2, value3, value4, result);
	}

	/// <summary>
	/// Moves each entry to the index the mask gives for its position. It skips uint.MaxValue and
	/// entries already in place, then resizes to count. For example, mask [0, Max, 1] on [a, b, c]
	/// writes c to index 1, and count 2 then leaves [a, c]. The work is in place from the front, so
	/// every entry is read before it is overwritten only when no target exceeds its own position.
	/// An empty vector returns before the resize.
	/// </summary>
	public void CopyMasked(IndexedSequence mask, uint count)
	{
		uint position = mask.GetStartIndex();
		uint source = GetStartIndex();
		uint index = 0u;
		if (IsEmpty())
		{
			return;
		}
		while (position < mask.GetEndIndex())
		{
			uint target = mask.GetAt(position);
			if (target != uint.MaxValue && target != index)
			{
				SetAt(target, GetAt(source));
			}
			position++;
			source++;
			index++;
		}
		ClearEntry(count);
	}

	/// <summary>
	/// Reads each column of edges as a vertex pair from rows 0 and 1, and returns the minimum,
	/// maximum and mean of ComputeDistance. With no columns, the minimum and maximum stay at
	/// ±double.MaxValue and the mean is 0/0, which is NaN.
	/// </summary>
	public void ComputeStatistics(Context2 context, DenseMatrix edges, ref double minimum, ref double average, ref double maximum, bool exact)
	{
		uint num = edges.GetColumnCount();
		minimum = 1.7976931348623157E+308;
		maximum = -1.7976931348623157E+308;
		average = 0.0;
		for (uint num2 = 0u; num2 < num; num2++)
		{
			uint idxVertex = edges.GetAt(0u, num2);
			uint idxVertex2 = edges.GetAt(1u, num2);
			double num3 = ComputeDistance(context, idxVertex, idxVertex2, exact);
			minimum = Math.Min(minimum, num3);
			maximum = Math.Max(maximum, num3);
			average += num3;
		}
		average /= (double)num;
	}
}
