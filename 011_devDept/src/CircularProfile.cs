/*
 * Models a cutter with a circular cross-section of radius Height, half the given width, and
 * answers contact and intersection queries for it. The constructor precomputes the radius and its
 * square z, which the contact, intersection and profile methods rely on. Both IntersectsSegment
 * overloads solve one quadratic for where a chain raised by the radius lies one radius from a
 * tool-path line. They hand each root to a ReportBallHit overload that tags the closest point as
 * an EDGE_BALL hit.
 */
using System;

internal sealed class CircularProfile : Cutter
{
	public CircularProfile()
	{
	}

	/// <summary>
	/// width is the diameter and height becomes Length; e.g. (10, 20) gives Height 5, z 25, slope
	/// 5.25 and Length 20.
	/// </summary>
	public CircularProfile(double width, double height)
	{
		Width = width;
		Height = width / 2;
		Length = height;
		Rotation = this.Height;
		Elevation = 0;
		Depth = this.Height;
		z = this.Height * this.Height;
		slope = this.Height + this.Height / 20;
	}

	/// <summary>
	/// Grows the radius by amount: (10, 20) grown by 1 becomes (12, 21), radius 6.
	/// </summary>
	public override Cutter Grow(double amount)
	{
		return new CircularProfile(Width + 2 * amount, Length + amount);
	}

	public override string ToString()
	{
		return StringResources.GetString(922953110) + Width + StringResources.GetString(922953090) + Height + StringResources.GetString(922953079) + Length + StringResources.GetString(923163380);
	}


	protected override Tuple<double, double> ComputeContact(Vector32 start, Vector32 end)
	{
		// alpha is the circle's half-chord at offset start.Y from its centre, so |start.Y| above
		// the radius makes Math.Sqrt return NaN.
		double alpha = Math.Sqrt(z - start.Y * start.Y);
		Vector32 d = end - start;
		Vector32 p3 = new Vector32(d.Z, -d.X);
		p3.Normalize();
		// The normal is flipped so its Y is never negative.
		if (p3.Y < 0)
		{
			p3.X = -p3.X;
			p3.Y = -p3.Y;
			p3.Z = -p3.Z;
		}

		Vector32 center = new Vector32(-alpha * p3.X, start.Y);
		center.Translate(start, d);

		double teta = center.Z + alpha * p3.Y - Height;

		return new Tuple<double, double>(center.X, teta);
	}

	protected override bool IntersectsSegment(SegmentChain chain, Edge2 edge, Vector32 start, Vector32 end)
	{
		bool found = false;
		
		Vector32 BB1 = chain.Start + new Vector32(0, 0, Height);
		Vector32 BB2 = chain.End + new Vector32(0, 0, Height);
		Vector32 DeltaP = end - start;

		if (NumericHelpers.IsNearZero(DeltaP.Length()))
			return found;

		// With P(t) = BB1 + t(BB2 − BB1), P(t) is Height away from the line through start along
		// DeltaP when |M + tN|² = Height²·|DeltaP|², i.e. a t² + b t + d = 0.
		Vector32 M = (BB1 - start).Cross(DeltaP);
		Vector32 N = (BB2 - BB1).Cross(DeltaP);

		double c = DeltaP.Dot(DeltaP);
		double a = N.Dot(N);
		double b = (M.Dot(N)) * 2;
		double d = M.Dot(M) - Height * Height * c;

		double det = b * b - 4 * a * d;

		// A near-zero discriminant is treated as one tangent root; a zero-length step has already
		// returned false.
		if (System.Math.Abs(det) < 1e-12 && a > 0)
		{
			double t = -b / (2 * a);
			if (ReportBallHit(t, start, DeltaP, chain, edge))
				found = true;
		}
		else if (det > 0)
		{
			double t0 = (-b + System.Math.Sqrt(det)) / (2 * a);
			double t1 = (-b - System.Math.Sqrt(det)) / (2 * a);

			if (ReportBallHit(t0, start, DeltaP, chain, edge)) found = true;
			if (ReportBallHit(t1, start, DeltaP, chain, edge)) found = true;
		}

		return found;
	}

	/// <summary>
	/// Same quadratic as above, but hits come back through out values: first holds the root with
	/// +√det, second the other, and the result is true whenever any root exists.
	/// </summary>
	protected override bool IntersectsSegment(SegmentChain chain, Vector32 start, Vector32 end, out double firstParameter, out double secondParameter, out TaggedPoint firstHit, out TaggedPoint secondHit, out bool firstAbove, out bool secondAbove)
	{
		firstParameter = 0;
		secondParameter = 0;
		firstHit = null;
		secondHit = null;
		firstAbove = false;
		secondAbove = false;

		bool found = false;

		Vector32 BB1 = chain.Start + new Vector32(0, 0, Height);
		Vector32 BB2 = chain.End + new Vector32(0, 0, Height);
		Vector32 DeltaP = end - start;

		if (NumericHelpers.IsNearZero(DeltaP.Length()))
			return found;

		Vector32 M = (BB1 - start).Cross(DeltaP);
		Vector32 N = (BB2 - BB1).Cross(DeltaP);

		double c = DeltaP.Dot(DeltaP);
		double a = N.Dot(N);
		double b = (M.Dot(N)) * 2;
		double d = M.Dot(M) - Height * Height * c;

		double det = b * b - 4 * a * d;

		if (System.Math.Abs(det) < 1e-12 && a > 0)
		{
			double t = -b / (2 * a);
			ReportBallHit(t, start, DeltaP, chain, out firstParameter, out firstHit, out firstAbove);

			found = true;
		}
		else if (det > 0)
		{
			double sqrt = System.Math.Sqrt(det);
			double t0 = (-b + sqrt) / (2 * a);
			double t1 = (-b - sqrt) / (2 * a);

			ReportBallHit(t0, start, DeltaP, chain, out firstParameter, out firstHit, out firstAbove);
			found = true;
			ReportBallHit(t1, start, DeltaP, chain, out secondParameter, out secondHit, out secondAbove);
			found = true;
		}

		return found;
	}

	protected bool ReportBallHit(double t, Vector32 start, Vector32 direction, SegmentChain chain, Edge2 edge)
	{
		Vector32 BoxCenter = chain.PointAt(t) + new Vector32(0, 0, Height);

		TaggedPoint intersection = new TaggedPoint(BoxCenter.ClosestPoint(start, direction));
		intersection.Tag = FeatureKind.EDGE_BALL;

		return edge.Report(t, intersection, start, direction, (BoxCenter.Z - intersection.Z) >= 0);
	}


	/// <summary>
	/// above is true when the raised chain point is not below its closest point on the path line.
	/// </summary>
	protected void ReportBallHit(double t, Vector32 start, Vector32 direction, SegmentChain chain, out double parameter, out TaggedPoint hit, out bool above)
	{
		parameter = t;
		Vector32 p = chain.PointAt(t) + new Vector32(0, 0, Height);
		hit = new TaggedPoint(p.ClosestPoint(start, direction));
		hit.Tag = FeatureKind.EDGE_BALL;
		above = (p.Z - hit.Z) >= 0;
	}

	/// <summary>
	/// Lower arc height at offset value: radius 5, value 3 gives 5 − 4 = 1.
	/// </summary>
	public override double ProfileLower(double value)
	{
		return Height - Math.Sqrt(z - value * value);
	}


	/// <summary>
	/// At or above Height it returns Height; below, e.g. radius 5, value 2 gives √(25 − 9) = 4.
	/// </summary>
	public override double ProfileUpper(double value)
	{
		double supp = Height - value;
		return !(value >= Height)
					? Math.Sqrt(z - supp * supp)
					: Height;
	}
}
