/*
 * Turns every curve of the source shape into a polyline by recursive midpoint subdivision in
 * parameter space, and rebuilds it on each Draw. Each evaluated point goes to the single child
 * node before it is tested. A segment's end is kept only once the segment is short enough and
 * nearly straight. SetSourceShape must be called before Draw, because the source starts as null.
 */
using System.Collections.Generic;
using devDept.Eyeshot;

internal sealed class AdaptiveCurveSampler : SceneNode
{
	protected double MinTolerance;
	protected double CollinearityLimit;
	protected DataSource SourceShape;
	protected double Bias;
	protected List<TrackedPoint> SampledPoints = new List<TrackedPoint>();

	public AdaptiveCurveSampler()
	{
		SpatialIndex = null;
		Context = null;
		SourceShape = null;
		Bias = 0d;
		Children.Clear();
		Children.Add(new PointPicker());
		Scale = 0.1;
		MinTolerance = 0.01;
		CollinearityLimit = 0.999;
	}

	public override void Dispose()
	{
		Children.Clear();
		base.Dispose();
	}

	public override void Draw()
	{
		SampleAllCurves();
	}

	public void SetMinTolerance(double value)
	{
		MinTolerance = value;
	}

	public void SetCollinearityLimit(double value)
	{
		CollinearityLimit = value;
	}

	public void SetBias(double value)
	{
		Bias = value;
	}

	public double GetBias()
	{
		return Bias;
	}

	public void SetSourceShape(DataSource source)
	{
		SourceShape = source;
		Children[0].Flush();
	}

	public List<TrackedPoint> GetSampledPoints()
	{
		return new List<TrackedPoint>(SampledPoints);
	}

	protected void SubdivideSegment(ModelBase curve, double startParam, double endParam, TrackedPoint start, TrackedPoint end)
	{
		double midParam = startParam + (endParam - startParam) / 2d;
		TrackedPoint mid = new TrackedPoint(curve.CreateMatrix(midParam));
		Children[0].ProcessItem(mid);
		double length = ((Coord3)end - (Coord3)start).Length2D();
		// Split when the 2D chord is longer than Scale, or when it is longer than MinTolerance and
		// the bend at the midpoint fails IsCollinear. With the defaults, a 0.3 chord always
		// splits, a 0.05 chord splits only if it bends by more than about 2.6 degrees, and a 0.005
		// chord never splits.
		bool subdivide = length > Scale || !IsCollinear(start, mid, end) && length > MinTolerance;
		if (subdivide)
		{
			SubdivideSegment(curve, startParam, midParam, new TrackedPoint(start), new TrackedPoint(mid));
			SubdivideSegment(curve, midParam, endParam, new TrackedPoint(mid), new TrackedPoint(end));
		}
		else
		{
			// Only the end of each leaf segment is added; with the start added by SampleAllCurves,
			// each curve's points appear once, in parameter order.
			SampledPoints.Add(end);
		}
	}

	protected bool IsCollinear(TrackedPoint first, TrackedPoint middle, TrackedPoint last)
	{
		TrackedPoint firstDirection = new TrackedPoint((Coord3)middle - (Coord3)first);
		TrackedPoint secondDirection = new TrackedPoint((Coord3)last - (Coord3)middle);
		firstDirection.Normalize();
		secondDirection.Normalize();
		// The dot product of the two unit directions is the cosine of the turn at the middle
		// point, so 1 means straight on.
		return firstDirection.Dot(secondDirection) > CollinearityLimit;
	}

	protected void SampleAllCurves()
	{
		SampledPoints.Clear();
		foreach (ModelBase curve in SourceShape.Curves)
		{
			TrackedPoint start = new TrackedPoint(curve.CreateMatrix(0d));
			TrackedPoint end = new TrackedPoint(curve.CreateMatrix(1d));
			Children[0].ProcessItem(start);
			Children[0].ProcessItem(end);
			SampledPoints.Add(start);
			SubdivideSegment(curve, 0d, 1d, new TrackedPoint(start), new TrackedPoint(end));
		}
	}
}
