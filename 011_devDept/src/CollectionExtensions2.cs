/*
 * Keeps a List in ascending order by inserting each item at the position BinarySearch reports, and
 * checks membership the same way. It also removes a run of elements from an array by copying the
 * parts before and after the run into a shorter array.
 */
using System;
using System.Collections.Generic;

internal static class CollectionExtensions2
{
	public static void InsertSorted<T>(this List<T> list, T item)
	{
		int index = list.BinarySearch(item);
		if (index < 0)
		{
			// A missing item gives the bitwise complement of its insertion point; for example, -3
			// becomes index 2.
			index = ~index;
		}
		list.Insert(index, item);
	}

	public static bool ContainsSorted<T>(this List<T> list, T item)
	{
		return list.BinarySearch(item) >= 0;
	}

	public static void RemoveRange<T>(ref T[] array, int start, int count)
	{
		if (count <= 0)
		{
			return;
		}
		T[] result = new T[array.Length - count];
		if (start > 0)
		{
			Array.Copy(array, 0, result, 0, start);
		}
		int end = start + count;
		if (end < array.Length)
		{
			Array.Copy(array, end, result, start, array.Length - end);
		}
		array = result;
	}
}
