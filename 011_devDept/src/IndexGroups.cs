/*
 * Holds groups of integer indices as jagged arrays and remaps them in place through a reindex
 * table. WouldContainDuplicates lets a caller test first whether a remap would merge two entries
 * of one group.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using devDept.Geometry;

internal sealed class IndexGroups : IIndexObject, System.ICloneable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int[][] Groups;

	public IndexGroups(IndexTriangle triangle)
	{
		Groups = new int[1][] { triangle.ToArray() };
	}

	/// <summary>
	/// The array is stored, not copied, so Reindex also changes the caller's arrays.
	/// </summary>
	public IndexGroups(int[][] groups)
	{
		Groups = groups;
	}

	/// <summary>
	/// Copies each inner array, so a clone and its source can be reindexed separately.
	/// </summary>
	protected IndexGroups(IndexGroups old)
	{
		int xxIndexLength = old.Groups.Length;
		Groups = new int[xxIndexLength][];
		for (int xxIndex = 0; xxIndex < xxIndexLength; xxIndex++)
		{
			int[] arr = old.Groups[xxIndex];
			int[] copy = new int[arr.Length];
			System.Array.Copy(arr, copy, arr.Length);
			Groups[xxIndex] = copy;
		}
	}

	public object Clone()
	{
		return new IndexGroups(this);
	}

	/// <summary>
	/// Example: group {0, 1, 2} with reindex [5, 5, 7] maps to {5, 5, 7}, which has two distinct
	/// values for three entries, so the result is true.
	/// </summary>
	public bool WouldContainDuplicates(IReadOnlyList<int> reindex)
	{
		return Groups.Any((int[] xxIndexes) => xxIndexes.Length != xxIndexes.Select((int xxIndex) => reindex[xxIndex]).Distinct().Count());
	}

	public void Reindex(IReadOnlyList<int> reindex)
	{
		for (int i = 0; i < Groups.Length; i++)
		{
			int[] xxIndexes = Groups[i];
			for (int j = 0; j < xxIndexes.Length; j++)
			{
				xxIndexes[j] = reindex[xxIndexes[j]];
			}
		}
	}
}
