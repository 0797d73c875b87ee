/*
 * Turns every curve in a change queue into one list of control points by recursive midpoint
 * subdivision. Update calls Evaluate, which clears Points, adds each curve's start, and lets
 * Subdivide append the end of each accepted span in parameter order. Every evaluated point first
 * passes through the single child operation. SetCurve must run before Update, because Evaluate
 * reads Curve.Entries, and SetCurve re-initializes that child. GetPoints returns a copy of the
 * list.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class CurveApproximator : SourceSceneNode
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] protected double Tolerance;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] protected double CornerThreshold;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] protected ChangeQueue Curve;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] protected double Parameter;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] protected List<ControlPoint> Points = new List<ControlPoint>();

	public CurveApproximator()
	{
		Context = null;
		Target = null;
		Curve = null;
		Parameter = 0d;
		Children.Clear();
		Children.Add(new SpatialQueryOperation());
		Scale = 0.1;
		Tolerance = 0.01;
		CornerThreshold = 0.999;
	}

	public override void Dispose()
	{
		Children.Clear();
		base.Dispose();
	}

	public override void Update()
	{
		Evaluate();
	}

	public void SetTolerance(double value)
	{
		Tolerance = value;
	}

	public void SetCornerThreshold(double value)
	{
		CornerThreshold = value;
	}

	public void SetParameter(double value)
	{
		Parameter = value;
	}

	public double GetParameter()
	{
		return Parameter;
	}

	public void SetCurve(ChangeQueue curve)
	{
		Curve = curve;
		Children[0].Initialize();
	}

	public List<ControlPoint> GetPoints()
	{
		return new List<ControlPoint>(Points);
	}

	/// <summary>
	/// A span is split while its chord is longer than Scale, or while it bends and its chord is
	/// still longer than Tolerance. An accepted span adds only its end, so neighbouring spans never
	/// duplicate a point. With the default Scale of 0.1, a chord of 0.3 is always split.
	/// </summary>
	protected void Subdivide(ParametricCurve curve, double from, double to, ControlPoint start, ControlPoint end)
	{
		double mid = from + (to - from) / 2d;
		ControlPoint middle = new ControlPoint(curve.PointAt(mid));
		Children[0].Execute(middle);
		double length = (end - start).Length();
		if (length > Scale || !IsFlat(start, middle, end) && length > Tolerance)
		{
			Subdivide(curve, from, mid, new ControlPoint(start), new ControlPoint(middle));
			Subdivide(curve, mid, to, new ControlPoint(middle), new ControlPoint(end));
			return;
		}
		Points.Add(end);
	}

	/// <summary>
	/// Compares the unit directions of the two half-chords. With the default CornerThreshold of
	/// 0.999, the turn must be under about 2.6 degrees to count as flat.
	/// </summary>
	protected bool IsFlat(ControlPoint start, ControlPoint middle, ControlPoint end)
	{
		ControlPoint first = new ControlPoint(middle - start);
		ControlPoint second = new ControlPoint(end - middle);
		first.Normalize();
		second.Normalize();
		return first.Dot(second) > CornerThreshold;
	}

	protected void Evaluate()
	{
		Points.Clear();
		foreach (ParametricCurve curve in Curve.Entries)
		{
			ControlPoint start = new ControlPoint(curve.PointAt(0d));
			ControlPoint end = new ControlPoint(curve.PointAt(1d));
			Children[0].Execute(start);
			Children[0].Execute(end);
			Points.Add(start);
			Subdivide(curve, 0d, 1d, new ControlPoint(start), new ControlPoint(end));
		}
	}
}
