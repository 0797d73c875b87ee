/*
 * Abstract base for builders that collect Vector32 points into a linked list. It holds a tolerance
 * and leaves adding, tolerance setting and simplifying to subclasses.
 */
using System.Collections.Generic;

internal abstract class PathBuilderBase<T0> where T0 : Vector32
{
	public double tolerance;

	public abstract void AddItem(T0 item);

	public abstract void SetTolerance(double value);

	public abstract void Simplify();

	public LinkedList<T0> segments = new LinkedList<T0>();

	public PathBuilderBase()
	{
	}
}
