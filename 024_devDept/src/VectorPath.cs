/*
 * Builds vector paths from move, line, cubic-curve and close commands and answers geometric
 * questions about them, alongside an abstract base that passes color component arrays through a
 * set of transforms. VectorPath appends segment objects to one list. It also tracks the current
 * point and keeps a running sum whose sign gives the winding direction. Bounds, closure, rectangle
 * detection and flattening to lines all read that list back. Each segment type computes its own
 * bounds, SVG path text and value equality, and cubic bounds add extremes found from the roots of
 * the curve's derivative. ColorTransformBase stores its settings and clamps transformed outputs to
 * [0, 1].
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

internal sealed class VectorPath
{
	#region Classes
	/// <summary>
	/// Bounds are null for a segment with no extent. SVG output maps each y to displayHeight - y,
	/// which flips the y axis within that height.
	/// </summary>
	public interface IPathSegment
	{
		RotatedRectangle? GetBounds();
		void AppendSvgData(StringBuilder builder, double displayHeight);
	}

	/// <summary>
	/// Has no coordinates, so every CloseSegment equals every other and all of them share one hash.
	/// </summary>
	public sealed class CloseSegment : IPathSegment
	{
		public RotatedRectangle? GetBounds()
		{
			return null;
		}

		public void AppendSvgData(StringBuilder builder, double displayHeight)
		{
			builder.Append("Z");
		}

		public override bool Equals(Object obj)
		{
			return obj is CloseSegment;
		}

		public override int GetHashCode()
		{
			return typeof(CloseSegment).GetHashCode();
		}
	}

	/// <summary>
	/// Starts a figure but contributes no bounds, so a path holding only moves has no bounds at
	/// all.
	/// </summary>
	public sealed class MoveSegment : IPathSegment
	{
		private readonly DoublePoint _point;

		public MoveSegment(DoublePoint point)
		{
			_point = point;
		}

		public DoublePoint Point()
		{
			return _point;
		}

		public RotatedRectangle? GetBounds()
		{
			return null;
		}

		public void AppendSvgData(StringBuilder builder, double displayHeight)
		{
			builder.Append(string.Format(CultureInfo.InvariantCulture, "M {0},{1}", Point().GetX(), displayHeight - Point().GetY()));
		}

		public override bool Equals(Object obj)
		{
			if (obj is MoveSegment other)
			{
				return Point().Equals(other.Point());
			}
			return false;
		}

		public override int GetHashCode()
		{
			return Point().GetHashCode();
		}
	}

	public sealed class CubicSegment : IPathSegment
	{
		private readonly DoublePoint p0;
		private readonly DoublePoint p1;
		private readonly DoublePoint p2;
		private readonly DoublePoint p3;

		public CubicSegment(DoublePoint start, DoublePoint control1, DoublePoint control2, DoublePoint end)
		{
			p0 = start;
			p1 = control1;
			p2 = control2;
			p3 = end;
		}

		public DoublePoint StartPoint()
		{
			return p0;
		}

		public DoublePoint Control1()
		{
			return p1;
		}

		public DoublePoint Control2()
		{
			return p2;
		}

		public DoublePoint EndPoint()
		{
			return p3;
		}

		/// <summary>
		/// Starts from the box of the two end points, which the curve always passes through.
		/// getBoundsMinMax then widens each axis with any extreme reached inside the curve. Control
		/// points are not included unless the curve actually reaches them.
		/// </summary>
		public RotatedRectangle? GetBounds()
		{
			double minX = StartPoint().GetX() <= EndPoint().GetX() ? StartPoint().GetX() : EndPoint().GetX();
			double maxX = StartPoint().GetX() >= EndPoint().GetX() ? StartPoint().GetX() : EndPoint().GetX();
			double minY = StartPoint().GetY() <= EndPoint().GetY() ? StartPoint().GetY() : EndPoint().GetY();
			double maxY = StartPoint().GetY() >= EndPoint().GetY() ? StartPoint().GetY() : EndPoint().GetY();
			if (getBoundsMinMax(isXBounds: true, minX, maxX, out (double minB, double maxB) tuple))
			{
				(minX, maxX) = tuple;
			}
			if (getBoundsMinMax(isXBounds: false, minY, maxY, out (double minB, double maxB) tuple2))
			{
				(minY, maxY) = tuple2;
			}
			return new(minX, minY, maxX, maxY);
		}

		/// <summary>
		/// The start point is not written, because SVG takes it from the previous command; the two
		/// control points and the end point are written with y flipped.
		/// </summary>
		public void AppendSvgData(StringBuilder builder, double displayHeight)
		{
			builder.Append(string.Format(CultureInfo.InvariantCulture, StringTable.lha(873922018),
				Control1().GetX(), displayHeight - Control1().GetY(),
				Control2().GetX(), displayHeight - Control2().GetY(),
				EndPoint().GetX(), displayHeight - EndPoint().GetY()));
		}

		/// <summary>
		/// Finds t where the curve's derivative along one axis is zero, evaluates the curve there
		/// and widens the given range. A false return tells the caller to keep the end-point range.
		/// </summary>
		private bool getBoundsMinMax(bool isXBounds, double minBounds, double maxBounds, out (double minBounds, double maxBounds) bounds)
		{
			double p0 = isXBounds ? StartPoint().GetX() : StartPoint().GetY();
			double p1 = isXBounds ? Control1().GetX() : Control1().GetY();
			double p2 = isXBounds ? Control2().GetX() : Control2().GetY();
			double p3 = isXBounds ? EndPoint().GetX() : EndPoint().GetY();
			double aa = 3 * (p1 - p0);
			double bb = 6 * (p2 - p1);
			double cc = 3 * (p3 - p2);
			// aa, bb and cc are the derivative's Bernstein weights. Expanding aa(1-t)^2 + bb(1-t)t
			// + cc t^2 gives a t^2 + b t + c with exactly these a, b and c.
			double a = aa - bb + cc, b = bb - aa - aa, c = aa;
			double dd = b * b - 4 * a * c;
			// A negative discriminant means the derivative is never zero, so along this axis the
			// curve is monotonic and its end points bound it.
			if (dd < 0)
			{
				bounds = default;
				return false;
			}
			double sqrtdd = Math.Sqrt(dd), dividera = 2 * a;
			double t0, t1;
			// When a is zero the derivative is linear, with the single root -c/b. When b is also
			// zero the derivative is constant, and t = -1 falls outside [0, 1], so nothing is
			// added.
			if (dividera == 0)
			{
				t0 = t1 = b != 0 ? -c / b : -1;
			}
			else
			{
				t0 = (-b + sqrtdd) / dividera;
				t1 = (-b - sqrtdd) / dividera;
			}
			// Only roots in [0, 1] lie on the drawn curve. Example: x values 0, 1, 1, 0 give aa=3,
			// bb=0, cc=-3, so a=0, b=-6, c=3 and t=0.5. B(0.5)=0.75, which widens the x range from
			// [0, 0] to [0, 0.75].
			if (t0 >= 0 && t0 <= 1)
			{
				double bt0 = EvaluateCubic(p0, p1, p2, p3, t0);
				if (bt0 < minBounds)
				{
					minBounds = bt0;
				}
				if (bt0 > maxBounds)
				{
					maxBounds = bt0;
				}
			}
			if (t1 >= 0 && t1 <= 1)
			{
				double bt1 = EvaluateCubic(p0, p1, p2, p3, t1);
				if (bt1 < minBounds)
				{
					minBounds = bt1;
				}
				if (bt1 > maxBounds)
				{
					maxBounds = bt1;
				}
			}
			bounds = (minBounds, maxBounds);
			return true;
		}

		/// <summary>
		/// Bernstein form of the cubic: t=0 gives p0 and t=1 gives p3.
		/// </summary>
		public static double EvaluateCubic(double p0, double p1, double p2, double p3, double t)
		{
			double oneMinusT = 1 - t;
			return oneMinusT * oneMinusT * oneMinusT * p0 +
				3 * (oneMinusT * oneMinusT) * t * p1 +
				3 * oneMinusT * (t * t) * p2 +
				t * t * t * p3;
		}

		/// <summary>
		/// Samples the curve at t = k/count and joins neighbouring points into count chords, the
		/// first starting exactly at StartPoint. For count 2 the chords run from t=0 to 0.5 and
		/// from 0.5 to 1.
		/// </summary>
		public IReadOnlyList<LineSegment> Flatten(int count)
		{
			if (count < 1)
			{
				throw new ArgumentException("Count must be greater or equal to 1");
			}
			List<LineSegment> list = new List<LineSegment>();
			DoublePoint current = StartPoint();
			for (int k = 1; k <= count; k++)
			{
				double t = (double)k / count;
				DoublePoint next = new(
					EvaluateCubic(StartPoint().GetX(), Control1().GetX(), Control2().GetX(), EndPoint().GetX(), t),
					EvaluateCubic(StartPoint().GetY(), Control1().GetY(), Control2().GetY(), EndPoint().GetY(), t)
				);
				list.Add(new(current, next));
				current = next;
			}
			return list;
		}

		/// <summary>
		/// All four points must match in order, so the same curve traced in reverse counts as a
		/// different segment.
		/// </summary>
		public override bool Equals(Object obj)
		{
			if (obj is CubicSegment other)
			{
				if (StartPoint().Equals(other.StartPoint()))
				{
					if (Control1().Equals(other.Control1()))
					{
						if (Control2().Equals(other.Control2()))
						{
							return EndPoint().Equals(other.EndPoint());
						}
					}
				}
				return false;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return (StartPoint(), Control1(), Control2(), EndPoint()).GetHashCode();
		}
	}

	public sealed class LineSegment : IPathSegment
	{
		private readonly DoublePoint _start;
		private readonly DoublePoint _end;

		public LineSegment(DoublePoint start, DoublePoint end)
		{
			_start = start;
			_end = end;
		}

		public DoublePoint Start()
		{
			return _start;
		}

		public DoublePoint End()
		{
			return _end;
		}

		/// <summary>
		/// Euclidean distance between the two end points.
		/// </summary>
		public double Length()
		{
			double x2 = Start().GetX() - End().GetX();
			double y2 = Start().GetY() - End().GetY();
			return Math.Sqrt(x2 * x2 + y2 * y2);
		}

		public RotatedRectangle? GetBounds()
		{
			return new RotatedRectangle(Start(), End());
		}

		/// <summary>
		/// Only the end point is written; SVG takes the start from the preceding command.
		/// </summary>
		public void AppendSvgData(StringBuilder builder, double displayHeight)
		{
			builder.Append(string.Format(CultureInfo.InvariantCulture, "L {0},{1}", End().GetX(), displayHeight - End().GetY()));
		}

		public override bool Equals(Object obj)
		{
			if (obj is LineSegment other)
			{
				if (Start().Equals(other.Start()))
				{
					return End().Equals(other.End());
				}
				return false;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return (Start(), End()).GetHashCode();
		}
	}
	#endregion Classes

	#region Fields
	/// <summary>
	/// Segments in drawing order. Builder methods only append and nothing removes, and Segments()
	/// hands out this same list as read-only.
	/// </summary>
	private readonly List<IPathSegment> _segments = new List<IPathSegment>();
	private bool _isRectangle;
	/// <summary>
	/// Holds the current point. MoveTo sets it and LineTo and CurveTo advance it to their end, so
	/// it stays null only until the first MoveTo.
	/// </summary>
	private DoublePoint? firstPoint = null;
	/// <summary>
	/// Running sum of (x2 - x1) * (y2 + y1) over each edge. For the closed square (0,0), (1,0),
	/// (1,1), (0,1) the terms are 0, 0, -2 and 0, giving -2, which IsCounterClockwise reports.
	/// </summary>
	private double _signedArea = 0;
	#endregion Fields

	#region Methods
	public IReadOnlyList<IPathSegment> Segments()
	{
		return _segments;
	}

	public bool IsRectangle()
	{
		return _isRectangle;
	}

	internal void SetRectangleFlag(bool isRectangle)
	{
		_isRectangle = isRectangle;
	}

	/// <summary>
	/// Both direction checks require IsClosed. A sum of exactly zero counts as neither direction.
	/// </summary>
	public bool IsClockwise()
	{
		return IsClosed() && _signedArea > 0;
	}

	public bool IsCounterClockwise()
	{
		return IsClosed() && _signedArea < 0;
	}

	/// <summary>
	/// Averages the start and end of each line and curve and ignores moves, closes and control
	/// points, so shared corners count twice. For AddRectangle(0, 0, 2, 1) the three lines give x
	/// values 0, 2, 2, 2, 2, 0 and a mean of 8/6, because the closing edge is a CloseSegment with
	/// no points. An empty path gives default(DoublePoint).
	/// </summary>
	public DoublePoint GetCentroid()
	{
		List<IPathSegment> lines = _segments.Where(obj => obj is LineSegment || obj is CubicSegment).ToList();
		if (lines.Count == 0)
		{
			return default;
		}
		List<DoublePoint> points = lines.Select(GetStartPoint).ToList();
		points.AddRange(lines.Select(GetEndPoint));
		return new(points.Average(obj => obj.GetX()), points.Average(obj => obj.GetY()));
	}

	/// <summary>
	/// A MoveSegment's single point serves as both its start and its end; a CloseSegment or any
	/// other type throws.
	/// </summary>
	internal static DoublePoint GetEndPoint(IPathSegment element)
	{
		if (element is LineSegment line)
		{
			return line.End();
		}
		else if (element is CubicSegment curve)
		{
			return curve.EndPoint();
		}
		else if (element is MoveSegment move)
		{
			return move.Point();
		}
		else
		{
			throw new ArgumentException();
		}
	}

	internal static DoublePoint GetStartPoint(IPathSegment element)
	{
		if (element is LineSegment line)
		{
			return line.Start();
		}
		else if (element is CubicSegment curve)
		{
			return curve.StartPoint();
		}
		else if (element is MoveSegment move)
		{
			return move.Point();
		}
		else
		{
			throw new ArgumentException();
		}
	}

	/// <summary>
	/// First() throws on an empty path. Moves and closes after the first point are skipped, so
	/// every figure is chained into one run of lines from that point. If the source is closed, a
	/// final line returns to the start unless the chain already ends there. The rectangle flag is
	/// not carried over.
	/// </summary>
	internal VectorPath Flatten(int segmentCount)
	{
		var result = new VectorPath();
		DoublePoint start = GetStartPoint(Segments().First());
		result.MoveTo(start.GetX(), start.GetY());
		foreach (var segment in Segments())
		{
			if (segment is LineSegment line)
			{
				result.LineTo(line.End().GetX(), line.End().GetY());
			}
			else if (segment is CubicSegment curve)
			{
				foreach (var flatLine in curve.Flatten(segmentCount))
				{
					result.LineTo(flatLine.End().GetX(), flatLine.End().GetY());
				}
			}
		}
		if (IsClosed())
		{
			var first = GetStartPoint(result.Segments().First());
			var last = GetEndPoint(result.Segments().Last());
			if (!first.Equals(last))
			{
				result.LineTo(first.GetX(), first.GetY());
			}
		}
		return result;
	}

	/// <summary>
	/// Each call starts a new figure at (x, y) and makes it the current point without adding an
	/// area term.
	/// </summary>
	public void MoveTo(double x, double y)
	{
		firstPoint = new DoublePoint(x, y);
		_segments.Add(new MoveSegment(firstPoint.Value));
	}

	/// <summary>
	/// Adds the edge's area term before advancing the current point; without a prior MoveTo it
	/// throws ArgumentNullException.
	/// </summary>
	public void LineTo(double x, double y)
	{
		if (firstPoint is not null)
		{
			_signedArea += (x - firstPoint.Value.GetX()) * (y + firstPoint.Value.GetY());
			var newPoint = new DoublePoint(x, y);
			_segments.Add(new LineSegment(firstPoint.Value, newPoint));
			firstPoint = newPoint;
			return;
		}
		throw new ArgumentNullException("StartFigure method must be called first");
	}

	/// <summary>
	/// Produces Move, three Lines and Close, the exact five-segment shape GetRectangle recognises.
	/// A second rectangle in the same path raises the count to ten, so GetRectangle then returns
	/// null.
	/// </summary>
	public void AddRectangle(double x, double y, double width, double height)
	{
		MoveTo(x, y);
		LineTo(x + width, y);
		LineTo(x + width, y + height);
		LineTo(x, y + height);
		Close();
		SetRectangleFlag(true);
	}

	/// <summary>
	/// The area treats the control polygon (start, control1, control2, end) as three straight
	/// edges, so the winding follows that polygon rather than the curve itself.
	/// </summary>
	public void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
	{
		if (firstPoint is not null)
		{
			_signedArea += (x1 - firstPoint.Value.GetX()) * (y1 + firstPoint.Value.GetY());
			_signedArea += (x2 - x1) * (y2 + y1);
			_signedArea += (x3 - x2) * (y3 + y2);
			var endPoint = new DoublePoint(x3, y3);
			_segments.Add(new CubicSegment(firstPoint.Value, new DoublePoint(x1, y1), new DoublePoint(x2, y2), endPoint));
			firstPoint = endPoint;
			return;
		}
		throw new ArgumentNullException("StartFigure method must be called first");
	}

	/// <summary>
	/// The closing area term uses the start of the very first segment in the whole path, and it is
	/// skipped when the current point already equals that start. A CloseSegment is appended even
	/// before any MoveTo, and the current point is left unchanged.
	/// </summary>
	public void Close()
	{
		if (firstPoint is not null)
		{
			DoublePoint firstMovePoint = GetStartPoint(_segments.First());
			if (!firstMovePoint.Equals(firstPoint.Value))
			{
				_signedArea += (firstMovePoint.GetX() - firstPoint.Value.GetX()) * (firstMovePoint.GetY() + firstPoint.Value.GetY());
			}
		}
		_segments.Add(new CloseSegment());
	}

	/// <summary>
	/// Any CloseSegment anywhere makes this true. Otherwise the backward scan leaves
	/// firstFigurePoint on the last segment and lastFigurePoint on the first. The path is then
	/// closed when it has at least two segments and the first segment's start equals the last
	/// segment's end. Example: Move(0,0), a line to (1,0) and a line back to (0,0) both give (0,0).
	/// </summary>
	public bool IsClosed()
	{
		int elementCount = 0;
		IPathSegment? firstFigurePoint = null;
		IPathSegment? lastFigurePoint = null;
		for (int i = Segments().Count - 1; i >= 0; i--)
		{
			var element = Segments()[i];
			if (element is CloseSegment)
			{
				return true;
			}
			if (element is LineSegment || element is CubicSegment || element is MoveSegment)
			{
				firstFigurePoint ??= element;
				lastFigurePoint = element;
				elementCount++;
			}
		}
		return elementCount >= 2 && firstFigurePoint is not null && lastFigurePoint is not null
			&& GetStartPoint(lastFigurePoint).Equals(GetEndPoint(firstFigurePoint));
	}

	/// <summary>
	/// Moves and closes give no box, so a path of only moves returns null, the same as an empty
	/// one. The y extremes are paired crosswise, the smallest MaxY and the largest MinY, matching
	/// the static overload.
	/// </summary>
	public RotatedRectangle? GetBounds()
	{
		if (_segments.Count == 0)
		{
			return null;
		}
		double minX = double.MaxValue;
		double maxX = double.MinValue;
		double minY = double.MaxValue;
		double maxY = double.MinValue;
		foreach (var segment in _segments)
		{
			if (segment.GetBounds() is RotatedRectangle bounds)
			{
				if (bounds.MinX() < minX)
				{
					minX = bounds.MinX();
				}
				if (bounds.MaxX() > maxX)
				{
					maxX = bounds.MaxX();
				}
				if (bounds.MaxY() < minY)
				{
					minY = bounds.MaxY();
				}
				if (bounds.MinY() > maxY)
				{
					maxY = bounds.MinY();
				}
			}
		}
		// An axis still at its starting value means no segment supplied a box.
		if (minX == double.MaxValue || maxX == double.MinValue
			|| minY == double.MaxValue || maxY == double.MinValue)
		{
			return null;
		}
		return new RotatedRectangle(minX, minY, maxX, maxY);
	}

	/// <summary>
	/// Checks only that the first line starts at the move point and is horizontal, and that the
	/// second starts where the first ends and is vertical; the third line is not examined. Width
	/// and height keep their sign: AddRectangle(1, 2, 3, 4) gives width 3, height 4 and the
	/// rectangle from (1,2) to (4,6).
	/// </summary>
	public RotatedRectangle? GetRectangle()
	{
		if (!IsRectangle() || this.Segments().Count != 5)
		{
			return null;
		}
		if (this.Segments()[0] is not MoveSegment move || this.Segments()[1] is not LineSegment firstLine
			|| this.Segments()[2] is not LineSegment secondLine || this.Segments()[3] is not LineSegment || this.Segments()[4] is not CloseSegment)
		{
			return null;
		}
		DoublePoint point = firstLine.Start();
		if (!point.Equals(move.Point()) || firstLine.End().GetY() != move.Point().GetY())
		{
			return null;
		}
		double width = firstLine.End().GetX() - move.Point().GetX();
		point = secondLine.Start();
		if (!point.Equals(firstLine.End()) || secondLine.End().GetX() != firstLine.End().GetX())
		{
			return null;
		}
		double height = secondLine.End().GetY() - firstLine.End().GetY();
		point = move.Point();
		return new RotatedRectangle(point,
			new DoublePoint(point.GetX() + width, point.GetY() + height)
		);
	}

	/// <summary>
	/// Null or empty input, or paths that all lack bounds, give null. Otherwise paths without
	/// bounds are skipped.
	/// </summary>
	public static RotatedRectangle? GetBounds(IReadOnlyList<VectorPath> paths)
	{
		if (paths is null || paths.Count == 0)
		{
			return null;
		}
		List<RotatedRectangle> boxes = paths.Select(path => path.GetBounds()).Where(box => box.HasValue).Select(box => box.Value).ToList();
		if (boxes.Count == 0)
		{
			return null;
		}
		double minX = boxes.Min(box => box.MinX());
		double minY = boxes.Min(box => box.MaxY());
		double maxX = boxes.Max(box => box.MaxX());
		double maxY = boxes.Max(box => box.MinY());
		return new RotatedRectangle(minX, minY, maxX, maxY);
	}

	/// <summary>
	/// Compares segments pairwise in order; the rectangle flag and the area sum are not compared.
	/// </summary>
	public override bool Equals(Object? obj)
	{
		if (obj is not VectorPath other || Segments().Count != other.Segments().Count)
		{
			return false;
		}
		for (int k = 0; k < Segments().Count; k++)
		{
			if (!Segments()[k].Equals(other.Segments()[k]))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Mixes in the count and each index, so the same segments in another order usually hash
	/// differently.
	/// </summary>
	public override int GetHashCode()
	{
		int hash = Segments().Count + 1;
		for (int k = 0; k < Segments().Count; k++)
		{
			hash = ((hash * (k + 1) * 17) + Segments()[k].GetHashCode());
		}
		return hash;
	}
	#endregion Methods
}

/// <summary>
/// Holds the settings a color transform is built from and applies the matrices a subclass returns
/// from GetTransforms.
/// </summary>
internal abstract class ColorTransformBase
{
	private readonly PropertyMap _curveSettings;
	private readonly ShadingKind _document;
	private readonly BindingResult _colorProfile;
	private readonly double[] _samples;
	private readonly RotatedRectangle? _sourceBounds;
	private readonly bool _isEnabled;

	#region Constructors
	/// <summary>
	/// Apply calls this again at every use instead of keeping the first result.
	/// </summary>
	public abstract Brush3[]? GetTransforms();


	/// <summary>
	/// Stores each argument as given. The samples array is kept by reference, and Samples() returns
	/// that same array.
	/// </summary>
	protected internal ColorTransformBase(ShadingKind document, bool isEnabled, PropertyMap curveSettings, BindingResult colorProfile, RotatedRectangle? sourceBounds, double[] samples)
	{
		_document = document;
		_isEnabled = isEnabled;
		_curveSettings = curveSettings;
		_colorProfile = colorProfile;
		_sourceBounds = sourceBounds;
		_samples = samples;
	}
	#endregion Constructors

	#region Methods
	public PropertyMap CurveSettings()
	{
		return _curveSettings;
	}

	public ShadingKind Document()
	{
		return _document;
	}

	public BindingResult ColorProfile()
	{
		return _colorProfile;
	}

	public double[] Samples()
	{
		return _samples;
	}

	public RotatedRectangle? SourceBounds()
	{
		return _sourceBounds;
	}

	public bool IsEnabled()
	{
		return _isEnabled;
	}

	/// <summary>
	/// With no transforms, the input array itself comes back unclamped. With one transform, its
	/// whole output vector is clamped. With several, entry k is the first component of transform k
	/// applied to the input, so the result has one entry per transform.
	/// </summary>
	public double[] Apply(double[] values)
	{
		if (GetTransforms() == null || GetTransforms()!.Length == 0)
		{
			return values;
		}
		if (GetTransforms()!.Length == 1)
		{
			return clampPrecentage(GetTransforms()![0].multVectByMat(values));
		}
		double[] result = new double[GetTransforms()!.Length];
		for (int k = 0; k < GetTransforms()!.Length; k++)
		{
			var transformed = GetTransforms()![k].multVectByMat(values);
			result[k] = transformed[0];
		}
		return clampPrecentage(result);
	}

	/// <summary>
	/// Clamps in place and returns the same array, so [-0.2, 0.5, 1.3] becomes [0, 0.5, 1]. NaN
	/// passes through unchanged because both comparisons are false.
	/// </summary>
	private static double[] clampPrecentage(double[] values)
	{
		for (int k = 0; k < values.Length; k++)
		{
			if (values[k] < 0)
			{
				values[k] = 0;
			}
			else if (values[k] > 1)
			{
				values[k] = 1;
			}
		}
		return values;
	}
	#endregion Methods
}
