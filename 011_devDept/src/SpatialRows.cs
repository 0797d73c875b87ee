/*
 * Wraps a jagged int array, caching the first row's first three values as X, Y and Z and setting
 * IsCompact when that row has fewer than four entries. The constructor needs a non-empty array
 * whose first row holds at least three values.
 */
using System;

internal sealed class SpatialRows
{
	public SpatialRows(int[][] rows)
	{
		this.Rows = rows;
		this.CacheFirstRow();
		this.IsCompact = (this.Rows[0].Length < 4);
	}

	private void CacheFirstRow()
	{
		this.X = this.Rows[0][0];
		this.Y = this.Rows[0][1];
		this.Z = this.Rows[0][2];
	}

	/// <summary>
	/// Reverses every row in place, then refreshes the cached values, so a first row of {1,2,3,4}
	/// gives X, Y, Z of 4, 3, 2; IsCompact is unaffected because lengths do not change.
	/// </summary>
	internal void ReverseRows()
	{
		foreach (int[] array in this.Rows)
		{
			Array.Reverse(array);
		}
		this.CacheFirstRow();
	}

	/// <summary>
	/// Copies every row into a new array, so reversing the clone leaves this instance untouched.
	/// </summary>
	internal SpatialRows CloneRows()
	{
		int[][] array = new int[this.Rows.Length][];
		for (int i = 0; i < this.Rows.Length; i++)
		{
			array[i] = new int[this.Rows[i].Length];
			Array.Copy(this.Rows[i], array[i], this.Rows[i].Length);
		}
		return new SpatialRows(array);
	}

	public int X;

	public int Y;

	public int Z;

	public readonly bool IsCompact;

	public readonly int[][] Rows;
}
