/*
 * Produces evenly spaced points along a line through basePoint, in the normalised direction from
 * startPoint.Perpendicular2D, spanning the projections of the added points and of their bounding
 * box. Set the step, start and base points and add input points, call GenerateSamples, then read
 * the result with GetSamples.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class SectionSampler : IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected double sampleStep;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected Vector32 startPoint = new Vector32();
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected Vector32 basePoint = new Vector32();
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected List<Vector32> inputPoints = new List<Vector32>();
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected List<Vector32> samplePoints = new List<Vector32>();
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected Bounds32 limits = new Bounds32();
	public SectionSampler()
	{
	}
	public void Dispose()
	{
	}
	public void SetStep(double step)
	{
		sampleStep = step;
	}
	public void AddStartPoint(Vector32 point)
	{
		startPoint.Assign(point);
	}
	public void AddBasePoint(Vector32 point)
	{
		basePoint.Assign(point);
	}
	public void GenerateSamples()
	{
		Vector32 direction = startPoint.Perpendicular2D();
		direction.Normalize2D();
		// Projects both box corners and the input points onto the direction; the swap leaves highest as the larger bound.
		double highest = (limits.Max - basePoint).Dot(direction);
		double lowest = (limits.Min - basePoint).Dot(direction);
		if (highest < lowest)
		{
			double swap = highest;
			highest = lowest;
			lowest = swap;
		}
		foreach (Vector32 item in inputPoints)
		{
			double offset = (item - basePoint).Dot(direction);
			highest = Math.Max(highest, offset);
			lowest = Math.Min(lowest, offset);
		}
		// A step of zero or less would never advance the loop below, so no samples are made.
		if (sampleStep <= 0.0)
		{
			return;
		}
		// Samples are appended, so a second call adds more; lowest -1, highest 1 and step 0.5 add
		// points at distances -1, -0.5, 0, 0.5 and 1.
		for (double distance = lowest; distance <= highest; distance += sampleStep)
		{
			samplePoints.Add(basePoint + distance * direction);
		}
	}
	public List<Vector32> GetSamples()
	{
		// Callers get a new list, so changing it leaves samplePoints untouched.
		List<Vector32> copy = new List<Vector32>();
		foreach (Vector32 item in samplePoints)
		{
			copy.Add(item);
		}
		return copy;
	}
	public void AddInputPoint(Vector32 point)
	{
		inputPoints.Add(point);
		limits.Include(point);
	}
	public override string ToString()
	{
		return StringResources.Resolve(922952747) + inputPoints.Count + StringResources.Resolve(923156690);
	}
}
