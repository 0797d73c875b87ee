/*
 * Plain data record of start and end vectors, T and U values, flags, an owner and a shape.
 */
using MathNet.Numerics.LinearAlgebra;
using System;

internal sealed class SegmentRecord2
{
	public Vector33 Start;

	public Vector33 End;

	public double StartT;

	public double EndT;

	public double StartU;

	public double EndU;

	public uint Flags;

	public ParamInfo Owner;

	public BufferBlock Shape;
}
