using System;
using System.Collections.Generic;

/// <summary>
/// Range algorithms over the index and value vectors of the tetra kernels: sort, unique, fill, copy,
/// rotate, search and set operations. Ranges are half-open [first, last) and, like the vectors'
/// indexers, use absolute storage positions; returned positions are absolute too.
/// </summary>
static partial class ArrayFiller
{
	public static void Swap<T>(ref T first, ref T second)
	{
		T tmp = first;
		first = second;
		second = tmp;
	}

	public static void Swap<T>(uint first, uint second, T[] values)
	{
		T tmp = values[first];
		values[first] = values[second];
		values[second] = tmp;
	}

	public static bool IsFinite(double value)
	{
		return !double.IsNaN(value) && !double.IsInfinity(value);
	}

	public static void Sort(uint first, uint last, uint[] values)
	{
		if (last > first)
			Array.Sort(values, (int)first, (int)(last - first));
	}

	public static void Copy<T>(int first, int last, List<T> source, int position, List<T> target)
	{
		for (int i = first; i < last; i++)
			target[position++] = source[i];
	}

	public static void Rotate<T>(uint first, uint middle, uint last, T[] values)
	{
		if (first == middle || middle == last)
			return;
		uint count = last - first;
		T[] tmp = new T[count];
		Array.Copy(values, first, tmp, 0, count);
		for (uint i = 0u; i < count; i++)
			values[first + i] = tmp[(i + middle - first) % count];
	}

	public static uint MinElement<T>(uint first, uint last, T[] values) where T : IComparable<T>
	{
		uint best = first;
		for (uint i = first + 1; i < last; i++)
		{
			if (values[i].CompareTo(values[best]) < 0)
				best = i;
		}
		return best;
	}

	public static uint MaxElement<T>(uint first, uint last, T[] values) where T : IComparable<T>
	{
		uint best = first;
		for (uint i = first + 1; i < last; i++)
		{
			if (values[best].CompareTo(values[i]) < 0)
				best = i;
		}
		return best;
	}

	public static uint MaxElement(uint[] values)
	{
		return MaxElement(0u, (uint)values.Length, values);
	}
}
