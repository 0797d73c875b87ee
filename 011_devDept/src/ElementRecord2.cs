/*
 * Holds one element's keyed origin, weight, 2D start and end points, flag bits and coordinate
 * array; fields keep their defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using devDept.Graphics;
internal sealed class ElementRecord2
{
	public KeyedPoint origin;
	public double weight;
	public Vector2d startPoint;
	public Vector2d endPoint;
	public ushort flags;
	public double[] coordinates;
	public ElementRecord2()
	{
	}
}
