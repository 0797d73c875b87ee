/*
 * Holds jagged integer index rows. One row comes from an IndexTriangle, or a caller's array is
 * kept by reference. Clone returns a deep copy of every row through the protected copy
 * constructor.
 */
using System;
using devDept.Geometry;

internal sealed class TriangleIndexTable
{
	public int[][] Indices;

	public TriangleIndexTable(IndexTriangle it)
	{
		Indices = new int[1][] { it.ToArray() };
	}

	public TriangleIndexTable(int[][] mm)
	{
		Indices = mm;
	}

	protected TriangleIndexTable(TriangleIndexTable o)
	{
		int count = o.Indices.Length;
		Indices = new int[count][];
		for (int i = 0; i < count; i++)
		{
			int[] source = o.Indices[i];
			int[] copy = new int[source.Length];
			Array.Copy(source, copy, source.Length);
			Indices[i] = copy;
		}
	}

	public object Clone()
	{
		return new TriangleIndexTable(this);
	}
}
