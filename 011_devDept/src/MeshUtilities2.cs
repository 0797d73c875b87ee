using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using devDept.Graphics;

internal static class MeshUtilities2
{
	public static bool IsOdd(uint value)
	{
		return Convert.ToBoolean(value & 1u);
	}
	public static double Max3(double first, double second, double third)
	{
		double result = first;
		if (second > result)
		{
			result = second;
		}
		if (third > result)
		{
			result = third;
		}
		return result;
	}
	public static double Min3(double first, double second, double third)
	{
		double result = first;
		if (second < result)
		{
			result = second;
		}
		if (third < result)
		{
			result = third;
		}
		return result;
	}
	/// <summary>
	/// Values equal to uint.MaxValue are not used to raise the upper bound but can still lower the
	/// lower bound.
	/// </summary>
	public static void ExpandBounds(UIntVector values, ref Tuple<uint, uint> bounds)
	{
		uint end = values.GetEndOffset();
		for (uint i = values.GetBaseOffset(); i != end; i++)
		{
			uint value = values.GetValueAt(i);
			if (value < bounds.Item1)
			{
				bounds = new Tuple<uint, uint>(value, bounds.Item2);
			}
			if (value > bounds.Item2 && value != uint.MaxValue)
			{
				bounds = new Tuple<uint, uint>(bounds.Item1, value);
			}
		}
	}
	/// <summary>
	/// uint.MaxValue entries are skipped; an empty vector returns uint.MaxValue, while one holding
	/// only skipped values returns 0.
	/// </summary>
	public static uint GetMaxIndex(UIntVector values)
	{
		if (values.IsEmpty())
		{
			return uint.MaxValue;
		}
		uint end = values.GetEndOffset();
		uint max = 0u;
		for (uint i = values.GetBaseOffset(); i != end; i++)
		{
			uint value = values.GetValueAt(i);
			if (value > max && value != uint.MaxValue)
			{
				max = value;
			}
		}
		return max;
	}
	/// <summary>
	/// A grid with row gaps is read row by row through the cursor so values in the gaps are not
	/// counted.
	/// </summary>
	public static uint GetMaxIndex(PixelGrid grid)
	{
		if (grid.HasContiguousRows())
		{
			return GetMaxIndex(grid.ToBase());
		}
		uint rows = grid.GetHeight();
		PixelGrid.PixelCursor cursor = grid.CreateCursor();
		uint max = 0u;
		uint invalid = uint.MaxValue;
		uint position;
		for (uint row = 0u; row < rows; row++)
		{
			uint end = cursor.GetEndOffset();
			position = cursor.GetOffset();
			while (position != end)
			{
				uint value = cursor.ReadAbsolute(position);
				if (value > max && value != invalid)
				{
					max = value;
				}
				position++;
			}
			cursor.MoveNext();
		}
		return max;
	}
	public static void ClampRange(ref double value, double min, double max)
	{
		if (value < min)
		{
			value = min;
		}
		else if (value > max)
		{
			value = max;
		}
	}
	/// <summary>
	/// Input 5 smears to 7 and gives 8, but an exact power such as 8 gives 16, 0 gives 1, and
	/// values above 2^31 wrap to 0.
	/// </summary>
	public static uint NextPowerOfTwo(uint value)
	{
		return SmearBitsDown(value) + 1u;
	}
	public static uint SmearBitsDown(uint value)
	{
		value |= value >> 1;
		value |= value >> 2;
		value |= value >> 4;
		value |= value >> 8;
		return value | (value >> 16);
	}
	/// <summary>
	/// Values 0 and 1 both give 0; 9 gives 3.
	/// </summary>
	public static uint Log2Floor(uint value)
	{
		uint result = 0u;
		value >>= 1;
		while (value > 0)
		{
			value >>= 1;
			result++;
		}
		return result;
	}
	/// <summary>
	/// This is a single FNV-1a step; the product is computed in uint and wraps before being widened
	/// to ulong.
	/// </summary>
	public static ulong FnvHash(uint value)
	{
		return (Convert.ToUInt32(2166136261u) ^ Convert.ToUInt32(value)) * Convert.ToUInt32(16777619u);
	}
	private static void RemapVector(UIntVector values, UIntVector map)
	{
		uint count = values.GetLength();
		uint mapLength = map.GetLength();
		uint mapBase = map.GetBaseOffset();
		uint index = values.GetBaseOffset();
		for (uint i = 0u; i < count; i++)
		{
			// Entries at or beyond the map length, including uint.MaxValue, are left unchanged.
			if (values.GetValueAt(index) < mapLength)
			{
				values.SetAt(index, map.GetValueAt(mapBase + values.GetValueAt(index)));
			}
			index++;
		}
	}
	public static void ApplyRemapGrid(PixelGrid grid, UIntVector map)
	{
		uint rows = grid.GetHeight();
		uint width = grid.GetWidth();
		uint pitch = grid.GetPitch();
		uint mapLength = map.GetLength();
		uint mapBase = map.GetBaseOffset();
		uint index = grid.GetBaseOffset();
		for (uint row = 0u; row < rows; row++)
		{
			for (uint column = 0u; column < width; column++)
			{
				uint value = grid.GetValueAt(index);
				if (value < mapLength)
				{
					uint mapped = map.GetValueAt(mapBase + value);
					grid.SetAt(index, mapped);
				}
				index++;
			}
			// Skips the padding between rows when the pitch is wider than the row.
			index += pitch - width;
		}
	}
	public static void Remap(UIntVector values, UIntVector map)
	{
		RemapVector(values, map);
	}
	public static void Remap(PixelGrid grid, UIntVector map)
	{
		ApplyRemapGrid(grid, map);
	}
	/// <summary>
	/// The entry at i is moved to position order[i]; targets out of range are ignored, and
	/// positions no entry moves to keep their old value. Returns -199 if the copy cannot be made.
	/// </summary>
	public static int Reindex(UIntVector values, UIntVector order)
	{
		uint count = values.GetLength();
		uint limit = Math.Min(order.GetLength(), count);
		UIntVector copy = new UIntVector();
		if (values.IsEmpty())
		{
			return 0;
		}
		if (!copy.TryCopyFrom(values))
		{
			return -199;
		}
		uint orderIndex = order.GetBaseOffset();
		uint valueIndex = values.GetBaseOffset();
		uint copyBase = copy.GetBaseOffset();
		for (uint i = 0u; i < limit; i++)
		{
			uint target = order.GetValueAt(orderIndex);
			if (target < count)
			{
				if (target != i)
				{
					copy.SetAt(copyBase + target, values.GetValueAt(valueIndex));
				}
			}
			orderIndex++;
			valueIndex++;
		}
		values.TryCopyFrom(copy);
		return 0;
	}
	/// <summary>
	/// Keeps the first occurrence of each unmarked value in place at the front of the range, marks
	/// it, and returns the new end; marks are shared across calls.
	/// </summary>
	public static uint CompactUnmarked(uint start, uint end, UIntVector values, IndexPredicate marks)
	{
		uint write = start;
		for (uint read = start; read < end; read++)
		{
			if (!marks.Contains(values.GetValueAt(read)))
			{
				marks.Add(values.GetValueAt(read));
				if (write < read)
				{
					values.SetAt(write, values.GetValueAt(read));
				}
				write++;
			}
		}
		return write;
	}
	/// <summary>
	/// Sum of per-value hashes, so the result does not depend on value order.
	/// </summary>
	public static ulong SumHashes(uint start, uint[] values, uint count)
	{
		ulong sum = 0uL;
		while (count-- != 0)
		{
			sum += FnvHash(values[start]);
			start++;
		}
		return sum;
	}
	public static uint FnvHash(uint start, uint[] values, uint count)
	{
		uint hash = 2166136261u;
		while (count-- != 0)
		{
			hash = (hash ^ values[start]) * 16777619u;
			start++;
		}
		return hash;
	}
	/// <summary>
	/// Gives at least 7; 20 gives 31, and 32 gives 31 because the loop stops once size reaches the
	/// value.
	/// </summary>
	public static int NextPow2Minus1(int value)
	{
		int initial = 8;
		int limit = int.MaxValue;
		int size = initial;
		for (; size < value && size < limit; size *= 2)
		{
		}
		return size - 1;
	}
	/// <summary>
	/// Removes from the first sorted range every value found in the second and returns the new end.
	/// If either range is empty, firstEnd is returned and nothing changes.
	/// </summary>
	public static uint MergeUnique(uint first, uint firstEnd, UIntVector values, uint second, uint secondEnd, UIntVector others)
	{
		if (first == firstEnd || second == secondEnd)
		{
			return firstEnd;
		}
		uint write = first;
		while (first < firstEnd && second < secondEnd)
		{
			if (values.GetValueAt(first) < others.GetValueAt(second))
			{
				if (write < first)
				{
					values.SetAt(write, values.GetValueAt(first));
				}
				write++;
				first++;
			}
			else if (others.GetValueAt(second) < values.GetValueAt(first))
			{
				second++;
			}
			else
			{
				first++;
			}
		}
		while (first < firstEnd)
		{
			if (write < first)
			{
				values.SetAt(write, values.GetValueAt(first));
			}
			write++;
			first++;
		}
		return write;
	}
	/// <summary>
	/// count is a running total passed in and returned with the matches added.
	/// </summary>
	public static uint CountAndCollect(uint start, uint end, BitStore source, uint count, UIntVector target, ElementFilter filter)
	{
		while (start < end)
		{
			if (filter.Accepts(source.GetValueAt(start)))
			{
				target.Append(source.GetValueAt(start));
				count++;
			}
			start++;
		}
		return count;
	}
	/// <summary>
	/// Keeps only values present in both sorted ranges, compacted to the front; anything left in
	/// the first range after the second runs out is dropped.
	/// </summary>
	public static uint MergeSorted(uint first, uint firstEnd, UIntVector values, uint second, uint secondEnd, UIntVector others)
	{
		uint write = first;
		while (first < firstEnd && second < secondEnd)
		{
			uint value = values.GetValueAt(first);
			if (value < others.GetValueAt(second))
			{
				first++;
				continue;
			}
			if (others.GetValueAt(second) < value)
			{
				second++;
				continue;
			}
			if (write < first)
			{
				ArrayFiller.Copy(write, first, values);
			}
			write++;
			first++;
		}
		return write;
	}
	internal sealed class IndexCollector
	{
		private IndexPredicate marks;
		private UIntVector indices;
		public IndexCollector(UIntVector indices, IndexPredicate marks)
		{
			this.indices = indices;
			this.marks = marks;
		}
		/// <summary>
		/// Each index is appended once, the first time it is seen by the shared marks.
		/// </summary>
		public void Collect(uint index)
		{
			if (!marks.Contains(index))
			{
				marks.Add(index);
				indices.Append(index);
			}
		}
		public static MeshUtilities2.IndexCollector Create(UIntVector indices, IndexPredicate marks)
		{
			return new MeshUtilities2.IndexCollector(indices, marks);
		}
	}
	internal sealed class HashSetAdder
	{
		protected HashSet<uint> set;
		public HashSetAdder(HashSet<uint> filledArray)
		{
			set = filledArray;
		}
		public static MeshUtilities2.HashSetAdder Wrap(HashSet<uint> filledArray)
		{
			return new MeshUtilities2.HashSetAdder(filledArray);
		}
		public MeshUtilities2.HashSetAdder Add(uint item)
		{
			set.Add(item);
			return this;
		}
	}
}
