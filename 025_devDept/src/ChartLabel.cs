/*
 * Holds one label's symbol, style, size, flags and offsets as public fields, with its owning
 * Annotation reachable only through GetOwner and SetOwner.
 */
using System;

#pragma warning disable 0169, 1591
internal sealed class ChartLabel
{
	private Annotation owner;
	public char Symbol;
	public Vec3Store Style;
	public double Width;
	public double Height;
	public uint Flags;
	public double OffsetX;
	public double OffsetY;

	public ChartLabel()
	{
	}

	public Annotation GetOwner()
	{
		return this.owner;
	}
	public void SetOwner(Annotation value)
	{
		this.owner = value;
	}
}
