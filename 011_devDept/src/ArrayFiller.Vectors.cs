using System;
using System.Collections.Generic;

/// <summary>
/// The range algorithms of ArrayFiller over the index and value vectors (UIntVector, IDoubleVector,
/// IIntVector).
/// </summary>
static partial class ArrayFiller
{
	public static void Swap(uint first, uint second, UIntVector values)
	{
		uint tmp = values[first];
		values[first] = values[second];
		values[second] = tmp;
	}

	public static void Sort(uint first, uint last, UIntVector values)
	{
		if (last <= first)
			return;
		uint[] tmp = Read(first, last, values);
		Array.Sort(tmp);
		Write(tmp, first, values);
	}

	public static void Sort(uint first, uint last, IDoubleVector values)
	{
		if (last <= first)
			return;
		double[] tmp = new double[last - first];
		for (uint i = first; i < last; i++)
			tmp[i - first] = values[i];
		Array.Sort(tmp);
		for (uint i = first; i < last; i++)
			values[i] = tmp[i - first];
	}

	/// <summary>
	/// Sorts the indices in [first, last) by their keys, equal keys by index (as IndexComparer).
	/// </summary>
	public static void Sort(uint first, uint last, UIntVector indices, IDoubleVector keys)
	{
		if (last <= first)
			return;
		IndexComparer comparer = new IndexComparer(keys);
		uint[] tmp = Read(first, last, indices);
		Array.Sort(tmp, (a, b) => comparer.IsLess(a, b) ? -1 : (comparer.IsLess(b, a) ? 1 : 0));
		Write(tmp, first, indices);
	}

	/// <summary>
	/// Moves each first one of a run of equal values to the front; returns the new end.
	/// </summary>
	public static uint Unique(uint first, uint last, UIntVector values)
	{
		if (first == last)
			return last;
		uint write = first;
		for (uint read = first + 1; read < last; read++)
		{
			if (values[read] != values[write])
			{
				write++;
				values[write] = values[read];
			}
		}
		return write + 1;
	}

	/// <summary>
	/// Gives each label the number of its first appearance: 0, 1, 2, ... in order.
	/// </summary>
	public static void Renumber(uint first, uint last, UIntVector labels)
	{
		Dictionary<uint, uint> numbers = new Dictionary<uint, uint>();
		for (uint i = first; i < last; i++)
		{
			uint number;
			if (!numbers.TryGetValue(labels[i], out number))
			{
				number = (uint)numbers.Count;
				numbers.Add(labels[i], number);
			}
			labels[i] = number;
		}
	}

	/// <summary>
	/// Writes each position of [first, last) its index from the vector's start: 0, 1, 2, ...
	/// </summary>
	public static void FillSequential(UIntVector values, uint first, uint last)
	{
		uint start = values.GetBaseOffset();
		for (uint i = first; i < last; i++)
			values[i] = i - start;
	}

	public static void Fill(uint first, uint last, UIntVector values, uint value)
	{
		for (uint i = first; i < last; i++)
			values[i] = value;
	}

	/// <summary>
	/// Gathers count values, one every stride from the source's start, to target from position.
	/// </summary>
	public static void Fill(uint count, uint stride, UIntVector source, uint position, UIntVector target)
	{
		uint read = source.GetBaseOffset();
		for (uint i = 0u; i < count; i++, read += stride)
			target[position + i] = source[read];
	}

	/// <summary>
	/// Copies [first, last) of source to target from position; returns the end of what was written.
	/// </summary>
	public static uint CopyRange(uint first, uint last, UIntVector source, uint position, UIntVector target)
	{
		for (uint i = first; i < last; i++)
			target[position++] = source[i];
		return position;
	}

	public static uint CopyRange(uint first, uint last, UIntVector source, uint position, uint[] target)
	{
		for (uint i = first; i < last; i++)
			target[position++] = source[i];
		return position;
	}

	public static uint CopyRange(uint first, uint last, IDoubleVector source, uint position, double[] target)
	{
		for (uint i = first; i < last; i++)
			target[position++] = source[i];
		return position;
	}

	public static uint CopyRange(uint first, uint last, double[] source, uint position, IDoubleVector target)
	{
		for (uint i = first; i < last; i++)
			target[position++] = source[i];
		return position;
	}

	public static uint CopyRange(uint first, uint last, IDoubleVector source, uint position, IDoubleVector target)
	{
		for (uint i = first; i < last; i++)
			target[position++] = source[i];
		return position;
	}

	/// <summary>
	/// Copies the elements first to last of the sequence (in its order) to target from position.
	/// </summary>
	public static uint CopyRange(uint first, uint last, IEnumerable<uint> source, uint position, UIntVector target)
	{
		uint i = 0u;
		foreach (uint value in source)
		{
			if (i >= last)
				break;
			if (i >= first)
				target[position++] = value;
			i++;
		}
		return position;
	}

	/// <summary>
	/// Copies [first, last) of source into [position, end) of target, stopping at whichever ends
	/// first; returns the end of what was written.
	/// </summary>
	public static uint CopyRange(uint first, uint last, UIntVector source, uint position, uint end, UIntVector target)
	{
		for (uint i = first; i < last && position < end; i++)
			target[position++] = source[i];
		return position;
	}

	/// <summary>
	/// Copies the element at from onto the element at to.
	/// </summary>
	public static void Copy(uint to, uint from, UIntVector values)
	{
		values[to] = values[from];
	}

	/// <summary>
	/// Writes the second item of each pair of [first, last) to target from position.
	/// </summary>
	public static uint CopySecondItems(uint first, uint last, List<Tuple<uint, uint>> source, uint position, UIntVector target)
	{
		for (uint i = first; i < last; i++)
			target[position++] = source[(int)i].Item2;
		return position;
	}

	/// <summary>
	/// Appends the values of [first, last) other than value to target.
	/// </summary>
	public static void CopyExcept(uint first, uint last, UIntVector source, UIntVector target, uint value)
	{
		for (uint i = first; i < last; i++)
		{
			if (source[i] != value)
				target.Append(source[i]);
		}
	}

	/// <summary>
	/// Writes the first value, then the difference of each value from the one before it.
	/// </summary>
	public static uint AdjacentDifference(uint first, uint last, UIntVector source, uint position, UIntVector target)
	{
		uint previous = 0u;
		for (uint i = first; i < last; i++)
		{
			uint value = source[i];
			target[position++] = i == first ? value : value - previous;
			previous = value;
		}
		return position;
	}

	/// <summary>
	/// Rotates [first, last) left so that the element at middle comes first.
	/// </summary>
	public static void Rotate(uint first, uint middle, uint last, UIntVector values)
	{
		if (first == middle || middle == last)
			return;
		uint[] tmp = Read(first, last, values);
		uint count = last - first;
		uint shift = middle - first;
		for (uint i = 0u; i < count; i++)
			values[first + i] = tmp[(i + shift) % count];
	}

	/// <summary>
	/// Reverses [first, last).
	/// </summary>
	public static void Reverse(uint first, uint last, UIntVector values)
	{
		while (first + 1 < last)
		{
			last--;
			Swap(first, last, values);
			first++;
		}
	}

	/// <summary>
	/// Position of the first value equal to value in [first, last), or last.
	/// </summary>
	public static int Find(UIntVector values, int first, int last, uint value)
	{
		for (int i = first; i < last; i++)
		{
			if (values[(uint)i] == value)
				return i;
		}
		return last;
	}

	/// <summary>
	/// Position of the first of two equal neighbours in [first, last), or last.
	/// </summary>
	public static uint FindAdjacent(uint first, uint last, UIntVector values)
	{
		for (uint i = first; i + 1 < last; i++)
		{
			if (values[i] == values[i + 1])
				return i;
		}
		return last;
	}

	/// <summary>
	/// Whether the sorted range [first, last) holds value.
	/// </summary>
	public static bool BinarySearch(uint first, uint last, UIntVector values, uint value)
	{
		uint position = LowerBound(first, last, values, value);
		return position != last && values[position] == value;
	}

	/// <summary>
	/// First position of the sorted range [first, last) whose value is not below value.
	/// </summary>
	public static uint Locate(uint first, uint last, IDoubleVector values, double value)
	{
		while (first < last)
		{
			uint middle = first + (last - first) / 2;
			if (values[middle] < value)
				first = middle + 1;
			else
				last = middle;
		}
		return first;
	}

	/// <summary>
	/// First position of the sorted range [first, last) whose value is above value.
	/// </summary>
	public static uint UpperBound(uint first, uint last, IDoubleVector values, double value)
	{
		while (first < last)
		{
			uint middle = first + (last - first) / 2;
			if (!(value < values[middle]))
				first = middle + 1;
			else
				last = middle;
		}
		return first;
	}

	/// <summary>
	/// Removes every value equal to value from [first, last), keeping the order of the rest;
	/// returns the new end.
	/// </summary>
	public static uint Remove(uint first, uint last, UIntVector values, uint value)
	{
		uint write = first;
		for (uint read = first; read < last; read++)
		{
			if (values[read] != value)
				values[write++] = values[read];
		}
		return write;
	}

	/// <summary>
	/// Keeps in [first, last) the sorted values that the sorted range [otherFirst, otherLast) of
	/// other lacks; returns the new end.
	/// </summary>
	public static uint SetDifference(uint first, uint last, UIntVector values, uint otherFirst, uint otherLast, UIntVector other)
	{
		uint write = first;
		uint read = first;
		while (read < last)
		{
			if (otherFirst == otherLast || values[read] < other[otherFirst])
			{
				values[write++] = values[read++];
			}
			else if (other[otherFirst] < values[read])
			{
				otherFirst++;
			}
			else
			{
				read++;
				otherFirst++;
			}
		}
		return write;
	}

	/// <summary>
	/// Appends to target the sorted union of the sorted ranges of a and b.
	/// </summary>
	public static void Union(uint firstA, uint lastA, UIntVector a, uint firstB, uint lastB, UIntVector b, UIntVector target)
	{
		while (firstA < lastA && firstB < lastB)
		{
			if (a[firstA] < b[firstB])
			{
				target.Append(a[firstA++]);
			}
			else if (b[firstB] < a[firstA])
			{
				target.Append(b[firstB++]);
			}
			else
			{
				target.Append(a[firstA++]);
				firstB++;
			}
		}
		while (firstA < lastA)
			target.Append(a[firstA++]);
		while (firstB < lastB)
			target.Append(b[firstB++]);
	}

	public static uint CountEqual(uint first, uint last, UIntVector values, double value)
	{
		uint count = 0u;
		for (uint i = first; i < last; i++)
		{
			if (values[i] == value)
				count++;
		}
		return count;
	}

	public static uint CountNotEqual(uint first, uint last, IIntVector values, int value)
	{
		uint count = 0u;
		for (uint i = first; i < last; i++)
		{
			if (values[i] != value)
				count++;
		}
		return count;
	}

	/// <summary>
	/// Counts the values of [first, last) below limit; message names the check for the caller.
	/// </summary>
	public static uint CountBelow(uint first, uint last, UIntVector values, string message, uint limit)
	{
		uint count = 0u;
		for (uint i = first; i < last; i++)
		{
			if (values[i] < limit)
				count++;
		}
		return count;
	}

	/// <summary>
	/// Position of the first smallest value of [first, last), or last when the range is empty.
	/// </summary>
	public static uint MinElement(uint first, uint last, UIntVector values)
	{
		uint best = first;
		for (uint i = first + 1; i < last; i++)
		{
			if (values[i] < values[best])
				best = i;
		}
		return best;
	}

	public static uint MinElement(uint first, uint last, IDoubleVector values)
	{
		uint best = first;
		for (uint i = first + 1; i < last; i++)
		{
			if (values[i] < values[best])
				best = i;
		}
		return best;
	}

	public static uint MinElement(uint first, uint last, IIntVector values)
	{
		uint best = first;
		for (uint i = first + 1; i < last; i++)
		{
			if (values[i] < values[best])
				best = i;
		}
		return best;
	}

	/// <summary>
	/// Position of the first largest value of [first, last), or last when the range is empty.
	/// </summary>
	public static uint MaxElement(uint first, uint last, UIntVector values)
	{
		uint best = first;
		for (uint i = first + 1; i < last; i++)
		{
			if (values[best] < values[i])
				best = i;
		}
		return best;
	}

	public static uint MaxElement(uint first, uint last, IDoubleVector values)
	{
		uint best = first;
		for (uint i = first + 1; i < last; i++)
		{
			if (values[best] < values[i])
				best = i;
		}
		return best;
	}

	private static uint[] Read(uint first, uint last, UIntVector values)
	{
		uint[] tmp = new uint[last - first];
		for (uint i = first; i < last; i++)
			tmp[i - first] = values[i];
		return tmp;
	}

	private static void Write(uint[] tmp, uint first, UIntVector values)
	{
		for (uint i = 0u; i < tmp.Length; i++)
			values[first + i] = tmp[i];
	}

	private static uint LowerBound(uint first, uint last, UIntVector values, uint value)
	{
		while (first < last)
		{
			uint middle = first + (last - first) / 2;
			if (values[middle] < value)
				first = middle + 1;
			else
				last = middle;
		}
		return first;
	}
}
