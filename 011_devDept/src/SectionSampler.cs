using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Samples points along the 2D line through basePoint perpendicular to startPoint. The samples
/// cover the projection of the input points' bounding box, spaced sampleStep apart.
/// </summary>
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
		// Projects both box corners and the input points onto the direction; the swap leaves num as the larger bound.
		double num = (limits.Max - basePoint).Dot(direction);
		double num2 = (limits.Min - basePoint).Dot(direction);
		if (num < num2)
		{
			double num3 = num;
			num = num2;
			num2 = num3;
		}
		foreach (Vector32 item in inputPoints)
		{
			double num5 = (item - basePoint).Dot(direction);
			num = Math.Max(num, num5);
			num2 = Math.Min(num2, num5);
		}
		// A zero or negative step would never advance the loop.
		if (sampleStep <= 0.0)
		{
			return;
		}
		// Results append to samplePoints on every call. The end bound is included only if the
		// accumulated steps hit it: range 0..1 with step 0.25 gives 5 points.
		for (double num4 = num2; num4 <= num; num4 += sampleStep)
		{
			samplePoints.Add(basePoint + num4 * direction);
		}
	}
	/// <summary>
	/// Returns a new list, so adding or removing items doesn't change samplePoints.
	/// </summary>
	public List<Vector32> GetSamples()
	{
		List<Vector32> list = new List<Vector32>();
		foreach (Vector32 item in samplePoints)
		{
			list.Add(item);
		}
		return list;
	}
	public void AddInputPoint(Vector32 point)
	{
		inputPoints.Add(point);
		// The box grows with every input point and bounds the next GenerateSamples.
		limits.Include(point);
	}
	public override string ToString()
	{
		return StringResources.Resolve(922952747) + inputPoints.Count + StringResources.Resolve(923156690);
	}
}
