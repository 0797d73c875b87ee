/*
 * Shared mutable state for a solver; only Segments is allocated here, so the other lists, the
 * stack and Matrix stay null until they are assigned.
 */
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class SolverWorkspace
{
	public List<IndexTriple> PrimaryNodes;

	public List<IndexTriple> SecondaryNodes;

	public Stack<int> PendingStack;

	public int RowCount;

	public int ColumnCount;

	public int Depth;

	public double[,] Matrix;

	public int StartIndex;

	public int EndIndex;

	public List<Segment3D> Segments;

	public double Tolerance;
	public SolverWorkspace()
	{
		Segments = new List<Segment3D>();
	}
}
