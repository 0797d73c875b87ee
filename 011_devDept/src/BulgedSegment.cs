/*
 * Models a 2D vertex with a bulge value and an optional NURBS curve, and derives cached planar
 * views of that curve. A clone with every Z zeroed is built on first request and reused. The
 * decomposed pieces come from that flat copy: near-linear pieces are rebuilt as lines and cubic
 * pieces are split where a quadratic solver finds inflection parameters. SetCurve drops both
 * caches. The bulge sign gives the turning direction and its magnitude decides straightness.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;

internal sealed class BulgedSegment
{
	private object startAnchor;
	private object endAnchor;
	private bool closed;
	private Vector2 origin;
	public double bulge;
	private Curve curve;
	/// <summary>
	/// Cached Z-flattened clone of curve; null until GetFlatCurve builds it, and reset by SetCurve.
	/// </summary>
	private Curve flatCurve;
	private Curve[] decomposedCurves;
	public Dictionary<uint, object> userData = new Dictionary<uint, object>();

	/// <summary>
	/// Leaves origin null, so the origin accessors need SetOrigin first.
	/// </summary>
	public BulgedSegment()
	{
	}

	public BulgedSegment(double x, double y, double bulgeValue)
	{
		SetOrigin(new Vector2(x, y));
		bulge = bulgeValue;
	}

	public BulgedSegment(Vector2 position, double bulgeValue) : this(position.GetX(), position.GetY(), bulgeValue)
	{
	}

	/// <summary>
	/// Copies the origin coordinates, the bulge and a clone of the curve; anchors, the closed flag
	/// and userData keep their defaults.
	/// </summary>
	public BulgedSegment(BulgedSegment other) : this(other.GetOriginX(), other.GetOriginY(), other.GetBulge())
	{
		if (other.GetCurve() != null)
		{
			SetCurve((Curve)other.GetCurve().Clone());
		}
	}

	public object GetStartAnchor()
	{
		return startAnchor;
	}

	public void SetStartAnchor(object value)
	{
		startAnchor = value;
	}

	public object GetEndAnchor()
	{
		return endAnchor;
	}

	public void SetEndAnchor(object value)
	{
		endAnchor = value;
	}

	public bool IsClosed()
	{
		return closed;
	}

	public void SetClosed(bool value)
	{
		closed = value;
	}

	public double GetOriginX()
	{
		return GetOrigin().GetX();
	}

	public void SetOriginX(double value)
	{
		GetOrigin().SetX(value);
	}

	public double GetOriginY()
	{
		return GetOrigin().GetY();
	}

	public void SetOriginY(double value)
	{
		GetOrigin().SetY(value);
	}

	public double GetBulge()
	{
		return bulge;
	}

	public void SetBulge(double value)
	{
		bulge = value;
	}

	public bool IsStraight()
	{
		// Any bulge whose magnitude is below AngleMath.LinearTolerance counts as straight,
		// whatever its sign.
		return Math.Abs(bulge) < AngleMath.LinearTolerance;
	}

	public bool IsClockwise()
	{
		return bulge < 0d;
	}

	public bool IsCounterClockwise()
	{
		return bulge > 0d;
	}

	public Vector2 GetOrigin()
	{
		return origin;
	}

	public void SetOrigin(Vector2 value)
	{
		origin = value;
	}

	public Curve GetCurve()
	{
		return curve;
	}

	/// <summary>
	/// Clears the flattened cache so it is rebuilt from the new curve. decomposedCurves is also
	/// cleared, so pieces are rebuilt from the new curve.
	/// </summary>
	public void SetCurve(Curve value)
	{
		curve = value;
		flatCurve = null;
		decomposedCurves = null;
	}

	internal Curve GetFlatCurve()
	{
		if (GetCurve() == null)
		{
			return null;
		}

		if (flatCurve == null)
		{
			flatCurve = (Curve)GetCurve().Clone();
			for (int i = 0; i < flatCurve.ControlPoints.Length; i++)
			{
				flatCurve.ControlPoints[i].Z = 0d;
			}
		}

		return flatCurve;
	}

	public Curve[] GetDecomposedCurves()
	{
		if (decomposedCurves == null && GetFlatCurve() != null)
		{
			decomposedCurves = DecomposeAtInflections();
		}

		return decomposedCurves;
	}

	public int GetSegmentKind()
	{
		devDept.Geometry.Segment3D segment;
		// Result 2 needs a flat curve that is neither a line nor linear within 1e-8 of its control
		// length; otherwise the bulge decides between 0 (straight) and 1.
		if (GetFlatCurve() != null && !GetFlatCurve().IsLine && !GetFlatCurve().IsLinear(GetFlatCurve().ControlLength() * 1e-08, out segment))
		{
			return 2;
		}

		if (IsStraight())
		{
			return 0;
		}

		return 1;
	}

	private Curve[] DecomposeAtInflections()
	{
		Curve[] pieces = GetFlatCurve().Decompose();
		List<ICurve> result = new List<ICurve>(pieces.Length);

		foreach (Curve piece in pieces)
		{
			devDept.Geometry.Segment3D segment;
			// Near-linear pieces become a two-point line from the first to the last control point;
			// pieces that are a single point are dropped.
			if (piece.IsLinear(1e-06, out segment))
			{
				result.Add(new Line(piece.ControlPoints[0].Euclid, piece.ControlPoints.Last().Euclid).GetNurbsForm());
			}
			else if (!piece.IsPoint)
			{
				double[] inflections = FindInflections(piece);
				if (inflections != null && inflections.Length != 0)
				{
					List<ICurve> parts = new List<ICurve>();
					// When the split fails, the unsplit piece is kept instead.
					if (devDept.Geometry.Utility.Split(piece, inflections, parts))
					{
						result.AddRange(parts);
					}
					else
					{
						result.Add(piece);
					}
				}
				else
				{
					result.Add(piece);
				}
			}
		}

		// Cast needs every part returned by Split to be a Curve, or it throws
		// InvalidCastException.
		return result.Cast<Curve>().ToArray();
	}

	private static double[] FindInflections(Curve piece)
	{
		// Only non-rational cubics are searched; quadratics and other degrees return null and stay
		// whole, and rational cubics throw.
		if (piece.Degree == 2)
		{
			return null;
		}

		if (piece.Degree != 3)
		{
			return null;
		}

		if (piece.IsRational)
		{
			throw new NotSupportedException();
		}

		// The first four control points are read as a cubic Bézier on parameters 0 to 1.
		return SolveInflections(piece.ControlPoints[0].X, piece.ControlPoints[0].Y, piece.ControlPoints[1].X, piece.ControlPoints[1].Y, piece.ControlPoints[2].X, piece.ControlPoints[2].Y, piece.ControlPoints[3].X, piece.ControlPoints[3].Y, 0d, 1d);
	}

	private static double[] SolveInflections(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3, double minParameter, double maxParameter)
	{
		List<double> roots = new List<double>();

		// Constant, linear and quadratic coefficients, in that order, of a polynomial proportional
		// to x'y'' − y'x'' for the cubic Bézier; its roots within the range are the candidate
		// inflection parameters.
		double[] coefficients = new double[]
		{
			-18d * x0 * y1 + 18d * x0 * y2 + 18d * x1 * y0 - 18d * x1 * y2 - 18d * x2 * y0 + 18d * x2 * y1,
			36d * x0 * y1 - 54d * x0 * y2 + 18d * x0 * y3 - 36d * x1 * y0 + 54d * x1 * y2 - 18d * x1 * y3 + 54d * x2 * y0 - 54d * x2 * y1 - 18d * x3 * y0 + 18d * x3 * y1,
			-18d * x0 * y1 + 36d * x0 * y2 - 18d * x0 * y3 + 18d * x1 * y0 - 54d * x1 * y2 + 36d * x1 * y3 - 36d * x2 * y0 + 54d * x2 * y1 - 18d * x2 * y3 + 18d * x3 * y0 - 36d * x3 * y1 + 18d * x3 * y2
		};

		SolveQuadratic(coefficients, roots, minParameter, maxParameter, 1e-09);

		return roots.ToArray();
	}

	private static void SolveQuadratic(double[] coefficients, List<double> roots, double minParameter, double maxParameter, double tolerance)
	{
		// Example: coefficients {-1, 0, 4} give discriminant 16 and roots -0.5 and 0.5, and only
		// 0.5 is kept for the range 0 to 1.
		if (Math.Abs(coefficients[2]) < tolerance)
		{
			SolveLinear(coefficients, roots, minParameter, maxParameter, tolerance);
			return;
		}

		double quadratic = coefficients[2];
		double linear = coefficients[1];
		double constant = coefficients[0];

		double discriminant = linear * linear - 4d * quadratic * constant;
		if (discriminant < 0d)
		{
			return;
		}

		double root;
		if (Math.Abs(discriminant) < tolerance)
		{
			root = -linear / (2d * quadratic);
			if (root >= minParameter && root <= maxParameter)
			{
				roots.Add(root);
			}
			return;
		}

		double squareRoot = Math.Sqrt(discriminant);

		root = (-linear - squareRoot) / (2d * quadratic);
		if (root >= minParameter && root <= maxParameter)
		{
			roots.Add(root);
		}

		root = (-linear + squareRoot) / (2d * quadratic);
		if (root >= minParameter && root <= maxParameter)
		{
			roots.Add(root);
		}
	}

	private static void SolveLinear(double[] coefficients, List<double> roots, double minParameter, double maxParameter, double tolerance)
	{
		if (Math.Abs(coefficients[1]) < tolerance)
		{
			SolveConstant(coefficients, roots, minParameter, maxParameter, tolerance);
			return;
		}

		double root = -coefficients[0] / coefficients[1];
		if (root >= minParameter && root <= maxParameter)
		{
			roots.Add(root);
		}
	}

	private static void SolveConstant(double[] coefficients, List<double> roots, double minParameter, double maxParameter, double tolerance)
	{
		// A nonzero constant has no roots and adds nothing; a near-zero one means every
		// coefficient vanished, and the exception escapes through GetDecomposedCurves.
		if (Math.Abs(coefficients[0]) < tolerance)
		{
			throw new Exception(StringResources.GetString(923196401));
		}
	}

	public bool IsPlain()
	{
		// Plain means open and without a start anchor; the end anchor is not checked.
		return !IsClosed() && GetStartAnchor() == null;
	}

	public override string ToString()
	{
		// Origin coordinates use a format string from resources while the bulge uses default
		// formatting; a null curve swaps the control point count for another resource string.
		string format = StringResources.GetString(923196375);

		return StringResources.GetString(923163388)
			+ GetOriginX().ToString(format)
			+ StringResources.GetString(923196362)
			+ GetOriginY().ToString(format)
			+ StringResources.GetString(923196354)
			+ GetBulge()
			+ StringResources.GetString(923196342)
			+ (GetCurve() != null ? GetCurve().ControlPoints.Length.ToString() : StringResources.GetString(923196329))
			+ (IsClosed() ? StringResources.GetString(923196318) : string.Empty)
			+ (IsPlain() ? StringResources.GetString(923196304) : string.Empty);
	}
}
