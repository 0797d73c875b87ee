/*
 * An IndexLine that also carries an index and serializes through FemIndexLineExSurrogate instead
 * of the base surrogate.
 */
using System.Diagnostics;
using devDept.Geometry;
using devDept.Serialization;

internal sealed class FemLine : IndexLine
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly int index;

	public FemLine(int index, int start, int end)
		: base(start, end)
	{
		this.index = index;
	}

	public int GetIndex()
	{
		return index;
	}

	public override IndexLineSurrogate ConvertToSurrogate()
	{
		return new FemIndexLineExSurrogate(this);
	}
}
