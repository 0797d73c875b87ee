/*
 * Estimates two typical spacings between text rows from their glyph geometry and uses them to
 * scale offsets before building results. The public Resolve accepts only AnalysisOptions and
 * unpacks its settings by position. The private Resolve drops rows with blank text, then FindPyRes
 * gathers neighbour distances in parallel and FindBestValueInDistr reduces each set to the mean of
 * its densest histogram bin. The two means scale the weight and scale settings, which
 * GetExtensions and then GetRecognizedCurve consume. The remaining static methods are segment
 * geometry: angle folding, perpendicular projection and span overlap.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

internal sealed partial class IntersectionAnalyzer : IRecordResolver
{

	/// <summary>
	/// Created once when the type initializes; GetInstance returns this same object every time.
	/// </summary>
	private static readonly IntersectionAnalyzer instance= new IntersectionAnalyzer();

	public static IntersectionAnalyzer GetInstance() {return instance;}

	public IReadOnlyList<CompositeBounds> Resolve(IEnumerable<SourceRow> rows)
	{
		return Resolve(rows, new AnalysisOptions());
	}

	public IReadOnlyList<CompositeBounds> Resolve(IEnumerable<SourceRow> rows, IndexedItem options)
	{
		// Any options object that is not an AnalysisOptions, null included, reaches the
		// ArgumentException below; null or empty rows give an empty list first.
		var info = options as AnalysisOptions;
		if (info != null) {
			if (rows == null || !rows.Any())
				return EmptyArray<CompositeBounds>.Get();
			// Arguments map by position: samples is the bin width for start-to-end distances,
			// minSamples the bin width for centre gaps, weight and scale multiply the two
			// estimates, tolerance arrives as limitsOffsetY and index as the parallelism degree.
			return Resolve(rows.ToList(), info.GetAngleRange(), info.GetWeight(), info.GetSamples(), info.GetHeadingRange(), info.GetScale(), info.GetMinSamples(), info.GetOffsetRange(), info.GetTolerance(), info.GetTitle(), info.GetDescription(), info.GetIndex());
		}
		throw new ArgumentException(StringTable.Get(-908903407), StringTable.Get(-908903346));
	}

	private IReadOnlyList<CompositeBounds> Resolve(IReadOnlyList<SourceRow> dimensions, Range2 angleLimit, double offset, int pyResolution, Range2 extAngleLimit, double extOffsetAnyway, int extPyResolution, Range2 distanceLimit, double limitsOffsetY, string extLayerName, string dimLayerNames, int parallelismDegree)
	{
		// Removing rows with empty text
		dimensions= dimensions.Where(s => !string.IsNullOrWhiteSpace(s.GetText())).ToList();
		if (dimensions.Count == 0) return EmptyArray<CompositeBounds>.Get();

		double dimid, lcyid;
		// An empty distribution gives NaN, which becomes 0 and zeroes the matching scaled offset;
		// the other estimate is kept. Example: weight 3 and an estimate of 2.5 give
		// scaledLimitsOffsetY 7.5.
		if (!FindPyRes(dimensions, angleLimit, pyResolution, extAngleLimit, extPyResolution, parallelismDegree, out dimid, out lcyid))
		{
			if (double.IsNaN(dimid)) dimid= 0;
			if (double.IsNaN(lcyid)) lcyid= 0;
		}

		var scaledLimitsOffsetY= offset * dimid;

		var ext= GetExtensions(dimensions, scaledLimitsOffsetY, angleLimit, extLayerName, parallelismDegree).ToArray();

		var scaledOffsetAnyway= extOffsetAnyway * lcyid;

		return GetRecognizedCurve(ext, scaledOffsetAnyway, distanceLimit, limitsOffsetY, dimLayerNames, parallelismDegree).ToList();
	}

	private static bool FindPyRes(IReadOnlyList<SourceRow> dimensions, Range2 angleLimit, int pyResolution, Range2 extAngleLimit, int extPyResolution, int parallelismDegree, out double dimid, out double lcyid)
	{
		var parOpt= new ParallelOptions { MaxDegreeOfParallelism= parallelismDegree, };

		// Concurrent bags because the loop body adds from several threads at once.
		var dsp= new ConcurrentBag<double>();
		var lcy= new ConcurrentBag<double>();

		// The index is keyed by each row's glyph end point; each row asks it for two neighbours,
		// first through a start-point selector, then through an origin selector.
		var tree = new SpatialIndex<SourceRow>(dimensions, s => s.GetGlyph().GetEndPoint());

		Parallel.For(0, dimensions.Count, parOpt,i =>
		{
			var curr_ = dimensions[i];
			foreach (var H in tree.FindNearest(curr_,2,s => s.GetGlyph().GetStartPoint(), MathUtil.Distance))
			{
				// A neighbour counts only when its direction, folded relative to this row's
				// rotation, lies in angleLimit; it then adds the distance from this row's start to
				// the neighbour's end.
				if (angleLimit.Contains(Angle_from_X_axis(curr_, H.Item1)))
					dsp.Add(MathUtil.Distance(curr_.GetGlyph().GetStartPoint(), H.Item1.GetGlyph().GetEndPoint()));
			}
			foreach (var H in tree.FindNearest(curr_,2,s => s.GetGlyph().GetOrigin(), MathUtil.Distance))
			{
				var alpha= Angle_to_X_axis(curr_, H.Item1);
				if (extAngleLimit.Contains(alpha))
				{
					var centerDistance= MathUtil.Distance(curr_.GetGlyph().GetCenter(), H.Item1.GetGlyph().GetCenter());
					// Alpha in [0, 180) is folded toward (-90, 90], and |cos(90 - alpha)| equals
					// |sin(alpha)|, so dst is the centre distance across the row's rotation minus
					// both half-heights. Example: centres 10 apart at alpha 90 with heights 2 and
					// 2 give 8; negative gaps are dropped.
					if (alpha > 90) alpha -= 180;
					var dst= Math.Abs(centerDistance * Math.Cos((90 - alpha) * Math.PI / 180.0)) -
					         curr_.GetGlyph().GetHeight() / 2 -
					         H.Item1.GetGlyph().GetHeight() / 2;
					if (dst >= 0) lcy.Add(dst);
				}
			}
		});

		var dimxdelta_ = FindBestValueInDistr(dsp, pyResolution);
		var lcydelta_ = FindBestValueInDistr(lcy, extPyResolution);

		var dimxdelta = dimxdelta_ ?? double.NaN;
		dimid= dimxdelta;
		var lcydelta = lcydelta_ ?? double.NaN;
		lcyid= lcydelta;

		return dimxdelta_ != null && lcydelta_ != null;
	}

	private static double? FindBestValueInDistr(IEnumerable<double> distr, int pyResolution)
	{
		var resolution= pyResolution;

		// Empty input returns null before the resolution check, so a non-positive resolution only
		// throws when there is data.
		if (!distr.Any())
			return null;

		if (resolution<=0)
			throw new ArgumentException(StringTable.Get(-908903359), StringTable.Get(-908903203));

		// The bin width is clamped to the rounded-up maximum; when every value is zero the width
		// stays as given and all values land in the first bin.
		var size= (int)Math.Ceiling(distr.Max());

		if (size==0)
			size= resolution;
		else
			resolution= resolution > size ? size : resolution;

		// Assigning each distance to the related bin
		var datain= Enumerable.Range(0, (int)Math.Ceiling((double)size / resolution) + 1)
			.Select(k => k * resolution)
			.ToDictionary(k => k, k => new List<double>());

		// Keys are 0, r, 2r, … with ceil(size / r) + 1 entries, and value s goes to entry floor(s
		// / r). Example: 1.2, 1.8 and 7.0 with resolution 10 clamp r to 7, keys 0 and 7; 1.2 and
		// 1.8 land in 0, 7.0 in 7.
		foreach (var s in distr)
		{
			var index= (int)Math.Floor(s / resolution);

			if (index < 0)
				throw new ArgumentOutOfRangeException(StringTable.Get(-908903216), StringTable.Get(-908903222));

			datain[datain.Keys.ElementAt(index)].Add(s);
		}

		// Getting bin with max distances
		List<double> final = null;
		// The strict comparison keeps the earliest bin on ties; the example above returns 1.5, the
		// mean of 1.2 and 1.8.
		foreach (var s in datain)
		{
			if (final == null || s.Value.Count > final.Count)
				final = s.Value;
		}

		if (final == null)
			return null;

		return final.Average();
	}

	private static double Angle_from_X_axis(SourceRow dim, SourceRow h)
	{
		// Direction from this row's start to the other row's end, against this row's rotation,
		// folded by 180 degrees so opposite directions match; 170 becomes -10.
		var direction = MathUtil.AngleBetween(dim.GetGlyph().GetStartPoint(), h.GetGlyph().GetEndPoint());
		var angle = MathUtil.NormalizeAngle(direction - dim.GetGlyph().GetRotation());

		if (angle > 90) angle -= 180;
		else if (angle < -90) angle += 180;

		return angle;
	}

	private static double Distance_from_extension(LineSegment2 a, LineSegment2 b, Range2 angleLimit, double epsilon)
	{
		double angle, distance, nearestOrthogonalCoordinate;
		// Positive infinity unless TryIntersect reports overlap and the folded angle lies in
		// angleLimit; otherwise the unsigned offset of the overlap midpoint from a's line.
		if (TryIntersect(a, b, epsilon, out angle, out distance, out nearestOrthogonalCoordinate))
		{
			if (angle > 90) angle -= 180;
			else if (angle < -90) angle += 180;

			if (!angleLimit.Contains(angle))
				return double.PositiveInfinity;

			return Math.Abs(nearestOrthogonalCoordinate);
		}
		return double.PositiveInfinity;
	}

	public static bool TryIntersect(LineSegment2 a, LineSegment2 b, double epsilon, out double angle, out double distance, out double nearestOrthogonalCoordinate)
	{
		// Segments equal start to start and end to end within epsilon short-circuit as a full
		// match: angle 0, distance 1, offset 0.
		if (Segment(a, b, epsilon))
		{
			angle= 0;
			distance= 1;
			nearestOrthogonalCoordinate= 0;

			return true;
		}
		var dimx = a.GetEnd().GetX()-a.GetStart().GetX();
		var dimy = a.GetEnd().GetY()-a.GetStart().GetY();
		var lix = b.GetEnd().GetX()-b.GetStart().GetX();
		var liy = b.GetEnd().GetY()-b.GetStart().GetY();

		angle= MathUtil.NormalizeAngle((Math.Atan2(liy, lix) - Math.Atan2(dimy, dimx)) * 180.0 / Math.PI);

		// Each call projects one end of a onto b's line, perpendicular to a; if b is perpendicular
		// to a there is no such point, and the method returns false with NaN outputs.
		var line_a = Intersecting_with_Dim(a.GetStart().GetX(), a.GetStart().GetY(), b.GetStart().GetX(), b.GetStart().GetY(), dimx, dimy, lix, liy, epsilon);
		var line_b = Intersecting_with_Dim(a.GetEnd().GetX(), a.GetEnd().GetY(), b.GetEnd().GetX(), b.GetEnd().GetY(), dimx, dimy, lix, liy, epsilon);
		if(!line_a.HasValue || !line_b.HasValue)
		{
			distance = double.NaN;
			nearestOrthogonalCoordinate = double.NaN;
			return false;
		}

		// Sorting the four points along b (by X, or by Y when b is vertical) puts the overlap
		// interval's ends in the middle two slots.
		var points = new Point2[] { b.GetStart(), b.GetEnd(), line_a.Value, line_b.Value };
		if (lix != 0)
			points = points.OrderBy(p => p.GetX()).ThenBy(p => p.GetY()).ToArray();
		else if (liy != 0)
			points = points.OrderBy(p => p.GetY()).ToArray();

		var perpendicularLine_a = points[1];
		var perpendicularLine_b = points[2];

		var isParallel = true;
		// isParallel stays true only when both middle points lie within both b and the projection
		// of a, meaning the spans overlap.
		if (!SegmentsCross(b.GetStart(), b.GetEnd(), perpendicularLine_a) || !SegmentsCross(b.GetStart(), b.GetEnd(), perpendicularLine_b) || !SegmentsCross(line_a.Value, line_b.Value, perpendicularLine_a) || !SegmentsCross(line_a.Value, line_b.Value, perpendicularLine_b))
		{
			isParallel = false;
		}

		// Overlap as a fraction of b's length, negative when the spans are disjoint. Example: b
		// from (0,0) to (10,0) with a projecting to x 4 to 14 sorts as 0, 4, 10, 14, giving
		// overlap 6 and distance 0.6.
		var overlap= MathUtil.Distance(perpendicularLine_a, perpendicularLine_b);

		// sign distance
		distance= (isParallel? overlap : -overlap) / b.GetLength();

		var midx = (perpendicularLine_a.GetX() + perpendicularLine_b.GetX()) / 2;
		var midy = (perpendicularLine_a.GetY() + perpendicularLine_b.GetY()) / 2;

		// Signed perpendicular distance from the overlap midpoint to a's line; in the general case
		// the sign also flips with the sign of dimy, and an axis-aligned a uses the plain X or Y
		// difference.
		if (!Statistics.IsNearZero(dimx, epsilon) && !Statistics.IsNearZero(dimy, epsilon))
		{
			nearestOrthogonalCoordinate =
				(midx -
				 a.GetStart().GetX() - (midy - a.GetStart().GetY()) * dimx / dimy) / Math.Sqrt(dimx * dimx / (dimy * dimy) + 1);
		}
		else if (Statistics.IsNearZero(dimx, epsilon))
		{
			nearestOrthogonalCoordinate= midx - a.GetStart().GetX();
		}
		else
		{
			nearestOrthogonalCoordinate= midy - a.GetStart().GetY();
		}

		return isParallel;
	}

	private static Point2? Intersecting_with_Dim(double dimx, double dimy, double lix, double liy, double dimdx, double dimdy, double lidx, double lidy, double epsilon)
	{
		// Finds the point X on the line through (lix, liy) along (lidx, lidy) where X minus (dimx,
		// dimy) is perpendicular to (dimdx, dimdy); null when the dot product of the two
		// directions is near zero.
		var temp1 = dimdy * lidy;
		var temp2 = dimdx * lidx;
		var denominator = temp1 + temp2;
		if (Statistics.IsNearZero(denominator, epsilon))
			return null;

		double midx, midy;
		if (!Statistics.IsNearZero(lidx, epsilon))
		{
			midx=
			(dimx * temp2 + lix * temp1 + lidx * dimdy * (dimy - liy)) /
			denominator;
			midy = lidy / lidx * (midx - lix) + liy;
		}
		else
		{
			midy =
			(dimy * temp1 + liy * temp2 + lidy * dimdx * (dimx - lix)) /
			denominator;
			midx = lix;
		}

		return new Point2(midx, midy);
	}

	private static bool SegmentsCross(Point2 a, Point2 b, Point2 c)
	{
		// True when c projects onto a→b between a and b inclusive: the dot product of c - a with b
		// - a must lie in [0, |b - a|²].
		var distOA = c.GetX() - a.GetX();
		var distOB = c.GetY() - a.GetY();
		var distB = b.GetX() - a.GetX();
		var distA = b.GetY() - a.GetY();

		var dim = (distOA * distB + distOB * distA);

		if (dim < 0)
			return false;

		return dim <= distB * distB + distA * distA;
	}

	private static bool Segment(LineSegment2 a, LineSegment2 b, double epsilon)
	{
		if (Statistics.IsNearZero(a.GetStart().GetX() - b.GetStart().GetX(), epsilon))
			if (Statistics.IsNearZero(a.GetStart().GetY() - b.GetStart().GetY(), epsilon))
				if (Statistics.IsNearZero(a.GetEnd().GetX() - b.GetEnd().GetX(), epsilon))
					return Statistics.IsNearZero(a.GetEnd().GetY() - b.GetEnd().GetY(), epsilon);
		return false;
	}

	private static double Angle_to_X_axis(SourceRow dim, SourceRow h)
	{
		// Centre-to-centre direction relative to this row's rotation, with negative angles shifted
		// up by 180.
		var direction = MathUtil.AngleBetween(dim.GetGlyph().GetCenter(), h.GetGlyph().GetCenter());
		var angle = MathUtil.NormalizeAngle(direction - dim.GetGlyph().GetRotation());

		if (angle < 0) angle+=180;

		return angle;
	}

	/// <summary>
	/// Defaults used by the one-argument Resolve; samples and minSamples become histogram bin
	/// widths, so non-positive values make FindBestValueInDistr throw whenever there is data.
	/// </summary>
	public sealed class AnalysisOptions : NamedSettingsBase
	{
		private double tolerance= 0.001;
		private Range2 angleRange= new Range2(-30, 30);
		private double weight= 3;
		private int samples= 10;
		private Range2 headingRange= new Range2(45, 135);
		private double scale= 1.3;
		private int minSamples= 10;
		private Range2 offsetRange= new Range2(-30, 30);

		public double GetTolerance()
		{
			return this.tolerance;
		}

		public void SetTolerance(double value)
		{
			this.tolerance= value;
		}

		public Range2 GetAngleRange()
		{
			return this.angleRange;
		}

		public void SetAngleRange(Range2 value)
		{
			this.angleRange= value;
		}

		public double GetWeight()
		{
			return this.weight;
		}

		public void SetWeight(double value)
		{
			this.weight= value;
		}

		public int GetSamples()
		{
			return this.samples;
		}

		public void SetSamples(int value)
		{
			this.samples= value;
		}

		public Range2 GetHeadingRange()
		{
			return this.headingRange;
		}

		public void SetHeadingRange(Range2 value)
		{
			this.headingRange= value;
		}

		public double GetScale()
		{
			return this.scale;
		}

		public void SetScale(double value)
		{
			this.scale= value;
		}

		public int GetMinSamples()
		{
			return this.minSamples;
		}

		public void SetMinSamples(int value)
		{
			this.minSamples= value;
		}

		public Range2 GetOffsetRange()
		{
			return this.offsetRange;
		}

		public void SetOffsetRange(Range2 value)
		{
			this.offsetRange= value;
		}
	}

	/// <summary>
	/// Closed interval: the constructor throws unless minimum is strictly below maximum, and
	/// Contains includes both ends, so (-30, 30) contains 30.
	/// </summary>
	public struct Range2
	{
		private readonly double minimum;
		private readonly double maximum;

		public Range2(double minimum, double maximum)
		{
			if (minimum >= maximum)
				throw new ArgumentException(StringTable.Get(-908902957));

			this.minimum= minimum;
			this.maximum= maximum;
		}

		public double GetMinimum()
		{
			return minimum;
		}

		public double GetMaximum()
		{
			return maximum;
		}

		public bool Contains(double value)
		{
			return value >= GetMinimum() && value <= GetMaximum();
		}
	}
}
