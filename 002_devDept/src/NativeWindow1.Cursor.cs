internal partial class NurbsCurve : CurveBase, devDept.Eyeshot.Entities.ICurve, IConvexHullProvider
{
	/// <summary>
	/// Fits one control point and one first derivative to every input point. This gives
	/// 2·points.Count unknowns and as many equations in one square system. The order of steps
	/// matters: qpn has to be set and niq called before qpo is written. Callers must pass at least
	/// as many derivatives as points, because both lists are read with the same index. If the
	/// solver fails, the method returns false, but qpn and qpo have already been overwritten.
	/// </summary>
	internal bool InterpolateWithDerivatives(System.Collections.Generic.IList<devDept.Geometry.Point3D> points, System.Collections.Generic.IList<devDept.Geometry.Vector3D> derivatives, int degree, bool scaleDerivatives, double factor)
	{
		qpn = degree;
		int i;
		double[,] rhs;
		double[] parameters;
		int size = 2 * points.Count;
		niq(size, qpn);
		// The knot code below depends on parameters running from 0 to 1. The clamped end knots are
		// set to 1, and the last inner knot averages the second-to-last parameter with 1.
		double length = CurveBase.qqb<devDept.Geometry.Point3D>(points, out parameters);
		// When scaling is on, every derivative on the right-hand side is later multiplied by this
		// length times factor.
		if (scaleDerivatives)
		{
			length *= factor;
		}
		switch (qpn)
		{
			// Quadratic knots take each parameter and the midpoint after it. Example: with three
			// points and parameters 0, 0.4, 1, qpo becomes [0,0,0,0.2,0.4,0.7,1,1,1]. The two
			// assignments after the loop reset the first and last inner midpoints.
			case 2:
				for (i = 0; i <= qpn; i++)
				{
					qpo[i] = 0d;
					qpo[qpo.Length - 1 - i] = 1d;
				}
				for (i = 0; i < parameters.Length - 1; i++)
				{
					qpo[2 * i + qpn] = parameters[i];
					qpo[2 * i + qpn + 1] = (parameters[i] + parameters[i + 1]) / 2d;
				}
				qpo[3] = parameters[1] / 2d;
				qpo[qpo.Length - qpn - 2] = (parameters[parameters.Length - 2] + 1d) / 2d;
				break;
			// Cubic knots use the two third-points between each pair of inner parameters, then
			// reset the first and last inner knots to midpoints. Example: with parameters 0, 0.3,
			// 1, qpo becomes [0,0,0,0,0.15,0.65,1,1,1,1].
			case 3:
				for (i = 0; i <= qpn; i++)
				{
					qpo[i] = 0d;
					qpo[qpo.Length - 1 - i] = 1d;
				}
				for (i = 1; i < parameters.Length - 1; i++)
				{
					qpo[qpn + 2 * i - 1] = (2d * parameters[i] + parameters[i + 1]) / 3d;
					qpo[qpn + 2 * i] = (parameters[i] + 2d * parameters[i + 1]) / 3d;
				}
				qpo[4] = parameters[1] / 2d;
				qpo[qpo.Length - qpn - 2] = (parameters[parameters.Length - 2] + 1d) / 2d;
				break;
			default:
				// Parameters and midpoints are interleaved into 2n values. The last two are
				// replaced so the sequence ends with the final parameter, preceded by the midpoint
				// between it and the previous midpoint. qqd then turns this sequence into the knot
				// vector.
				double[] averaged = new double[2 * points.Count];
				for (i = 0; i < parameters.Length - 1; i++)
				{
					averaged[2 * i] = parameters[i];
					averaged[2 * i + 1] = (parameters[i] + parameters[i + 1]) / 2d;
				}
				averaged[averaged.Length - 1] = parameters[parameters.Length - 1];
				averaged[averaged.Length - 2] = (averaged[averaged.Length - 1] + averaged[averaged.Length - 3]) / 2d;
				CurveBase.qqd(averaged, qpn, ref qpo);
				break;
		}
		// Row 2i constrains the position at parameter i, and row 2i+1 constrains the first
		// derivative there. Only the qpn+1 columns from span-qpn to span are nonzero. The loop
		// covers inner points only, because the rows for both ends are written by hand below.
		double[,] matrix = new double[size, size];
		for (i = 1; i < points.Count - 1; i++)
		{
			int span = BasisFunctions.spt(qpo, size, qpn, parameters[i]);
			double[] basis = BasisFunctions.sqa(qpo, span, parameters[i], qpn);
			double[,] derivativeBasis = BasisFunctions.sqc(qpo, span, parameters[i], qpn, 1);
			for (int j = 0; j <= qpn; j++)
			{
				matrix[2 * i, span - qpn + j] = basis[j];
				matrix[2 * i + 1, span - qpn + j] = derivativeBasis[1, j];
			}
		}
		// The end rows express P0 = first point, P1 - P0 = scaled start derivative, P(last) -
		// P(last-1) = scaled end derivative, and P(last) = last point. These are the clamped
		// end-derivative relations, where the first derivative at the start equals
		// qpn/qpo[qpn+1]·(P1 - P0).
		matrix[0, 0] = 1d;
		matrix[1, 0] = -1d;
		matrix[1, 1] = 1d;
		matrix[size - 2, size - 2] = -1d;
		matrix[size - 2, size - 1] = 1d;
		matrix[size - 1, size - 1] = 1d;
		rhs = new double[size, 3];
		// For every point this fills a position row and a derivative row. Rows 1, size-2 and
		// size-1 are overwritten afterwards, so the end assignments below must come after this
		// loop.
		for (i = 0; i < points.Count; i++)
		{
			rhs[2 * i, 0] = points[i].X;
			rhs[2 * i, 1] = points[i].Y;
			rhs[2 * i, 2] = points[i].Z;
			rhs[2 * i + 1, 0] = derivatives[i].X;
			rhs[2 * i + 1, 1] = derivatives[i].Y;
			rhs[2 * i + 1, 2] = derivatives[i].Z;
			if (scaleDerivatives)
			{
				rhs[2 * i + 1, 0] *= length;
				rhs[2 * i + 1, 1] *= length;
				rhs[2 * i + 1, 2] *= length;
			}
		}
		// These scales turn a derivative into a control-point difference. Example: with a cubic
		// where qpo[4] is 0.15, startScale is 0.05, so P1 = P0 + 0.05·D before any length scaling.
		double startScale = qpo[qpn + 1] / qpn;
		double endScale = (1d - qpo[qpo.Length - qpn - 2]) / qpn;
		rhs[1, 0] = startScale * derivatives[0].X;
		rhs[1, 1] = startScale * derivatives[0].Y;
		rhs[1, 2] = startScale * derivatives[0].Z;
		rhs[size - 2, 0] = endScale * derivatives[derivatives.Count - 1].X;
		rhs[size - 2, 1] = endScale * derivatives[derivatives.Count - 1].Y;
		rhs[size - 2, 2] = endScale * derivatives[derivatives.Count - 1].Z;
		if (scaleDerivatives)
		{
			rhs[1, 0] *= length;
			rhs[1, 1] *= length;
			rhs[1, 2] *= length;
			rhs[size - 2, 0] *= length;
			rhs[size - 2, 1] *= length;
			rhs[size - 2, 2] *= length;
		}
		rhs[size - 1, 0] = points[points.Count - 1].X;
		rhs[size - 1, 1] = points[points.Count - 1].Y;
		rhs[size - 1, 2] = points[points.Count - 1].Z;
		// qqv takes rhs by ref. On success the rows of rhs are used directly as the new control
		// points.
		if (!CurveBase.qqv(matrix, ref rhs))
		{
			return false;
		}
		for (i = 0; i < size; i++)
		{
			ControlPoints[i] = new devDept.Geometry.Point4D(rhs[i, 0], rhs[i, 1], rhs[i, 2]);
		}
		// The end control points are copied straight from the input points, so the curve meets
		// them exactly whatever rounding the solver left.
		ControlPoints[0] = new devDept.Geometry.Point4D(points[0]);
		ControlPoints[ControlPoints.Length - 1] = new devDept.Geometry.Point4D(points[points.Count - 1]);
		return true;
	}

	/// <summary>
	/// Duplicates are removed first, so the count checks apply to distinct points. Two points
	/// produce a line from admg. Three or more points get unit tangents from EstimateTangents and
	/// are joined by cubic Bezier pieces, with a double knot between each pair of pieces.
	/// </summary>
	public static NurbsCurve LocalCubicInterpolation(System.Collections.Generic.IList<devDept.Geometry.Point3D> points, bool preferNext, bool ignoreClosure)
	{
		points = devDept.Geometry.Utility.RemoveDuplicates<devDept.Geometry.Point3D>(points);
		int count = points.Count;
		if (count < 2)
		{
			throw new System.ArgumentException(StringTable.plg(-908609415), StringTable.plg(-908609449));
		}
		if (count == 2)
		{
			devDept.Eyeshot.Entities.Line line = new devDept.Eyeshot.Entities.Line(points[0], points[1]);
			return line.admg();
		}
		devDept.Geometry.Vector3D[] chords;
		devDept.Geometry.Vector3D[] tangents = EstimateTangents<devDept.Geometry.Point3D>(points, preferNext, out chords, ignoreClosure);
		devDept.Geometry.Point4D[] controlPoints;
		double[] knots;
		BuildLocalCubic(points, count, chords, tangents, out controlPoints, out knots);
		return new NurbsCurve(3, knots, controlPoints, true);
	}

	/// <summary>
	/// Returns one unit tangent per point, or a zero vector where normalizing fails. chords has
	/// count+3 slots. chords[2..count] hold the real differences points[i]-points[i-1], and two
	/// extra chords sit at each end. At least three points are needed, because chords[3] is always
	/// read.
	/// </summary>
	internal static devDept.Geometry.Vector3D[] EstimateTangents<R>(System.Collections.Generic.IList<R> points, bool preferNext, out devDept.Geometry.Vector3D[] chords, bool ignoreClosure) where R : devDept.Geometry.Point3D
	{
		int count = points.Count;
		// When the first and last points compare equal, the extra end chords wrap around the loop
		// instead of being extrapolated. ignoreClosure forces extrapolation anyway.
		bool closed = (devDept.Geometry.Point3D)points[0] == (devDept.Geometry.Point3D)points[count - 1];
		chords = new devDept.Geometry.Vector3D[count + 3];
		devDept.Geometry.Vector3D[] tangents = new devDept.Geometry.Vector3D[count];
		double weight;
		if (closed && !ignoreClosure)
		{
			chords[0] = devDept.Geometry.Vector3D.Subtract(points[count - 2], points[count - 3]);
			chords[1] = devDept.Geometry.Vector3D.Subtract(points[count - 1], points[count - 2]);
			for (int i = 1; i < count; i++)
			{
				chords[i + 1] = devDept.Geometry.Vector3D.Subtract(points[i], points[i - 1]);
			}
			chords[count + 1] = devDept.Geometry.Vector3D.Subtract(points[1], points[0]);
			chords[count + 2] = devDept.Geometry.Vector3D.Subtract(points[2], points[1]);
		}
		else
		{
			for (int i = 1; i < count; i++)
			{
				chords[i + 1] = devDept.Geometry.Vector3D.Subtract(points[i], points[i - 1]);
			}
			// Open ends are extrapolated linearly: c1 = 2c2 - c3, then c0 = 2c1 - c2. Example:
			// c2=(1,0,0) and c3=(0,1,0) give c1=(2,-1,0) and c0=(3,-2,0). When c2 is much shorter
			// than c3, it is first scaled by the ratio |c3|/|c2|.
			if (2d * chords[2].LengthSquared > chords[3].LengthSquared)
			{
				chords[1] = 2d * chords[2] - chords[3];
				chords[0] = 2d * chords[1] - chords[2];
			}
			else
			{
				double ratio = chords[3].Length / chords[2].Length;
				chords[1] = 2d * ratio * chords[2] - chords[3];
				chords[0] = 2d * chords[1] - ratio * chords[2];
			}
			// The end of the curve mirrors the start, using the last two real chords,
			// chords[count] and chords[count-1].
			if (2d * chords[count].LengthSquared > chords[count - 1].LengthSquared)
			{
				chords[count + 1] = 2d * chords[count] - chords[count - 1];
				chords[count + 2] = 2d * chords[count + 1] - chords[count];
			}
			else
			{
				double ratio = chords[count - 1].Length / chords[count].Length;
				chords[count + 1] = 2d * ratio * chords[count] - chords[count - 1];
				chords[count + 2] = 2d * chords[count + 1] - ratio * chords[count];
			}
		}
		// Tangent i blends the incoming chord c(i+1) with the outgoing chord c(i+2). The weight is
		// |c(i)×c(i+1)| / (|c(i)×c(i+1)| + |c(i+2)×c(i+3)|), so a sharper bend on the incoming
		// side leans the tangent toward the outgoing chord. Example: cross lengths 3 and 1 give
		// weight 0.75.
		for (int i = 0; i < count; i++)
		{
			double crossBefore = devDept.Geometry.Vector3D.Cross(chords[i], chords[i + 1]).Length;
			double crossAfter = devDept.Geometry.Vector3D.Cross(chords[i + 2], chords[i + 3]).Length;
			if (crossBefore + crossAfter != 0d)
			{
				weight = crossBefore / (crossBefore + crossAfter);
			}
			else if (preferNext)
			{
				weight = 1d;
			}
			else
			{
				weight = 0.5;
			}
			tangents[i] = (1d - weight) * chords[i + 1] + weight * chords[i + 2];
			// If the blend cannot be normalized, for example when the incoming and outgoing chords
			// cancel out, the tangent is set to zero.
			if (!tangents[i].Normalize())
			{
				tangents[i].Zero();
			}
		}
		return tangents;
	}

	/// <summary>
	/// Same construction as the overload below, except that tangents and chords are read from the
	/// PointTangent items. It needs unit tangents, which the public PointTangent overload
	/// normalizes before calling.
	/// </summary>
	private static void BuildLocalCubic(System.Collections.Generic.IList<devDept.Geometry.PointTangent> points, int count, out devDept.Geometry.Point4D[] controlPoints, out double[] knots)
	{
		knots = new double[count * 2 + 4];
		knots[0] = knots[1] = knots[2] = knots[3] = 0d;
		int knotIndex = 4;
		devDept.Geometry.Point3D[] poles = new devDept.Geometry.Point3D[count * 2];
		poles[0] = points[0];
		int poleIndex = 1;
		for (int i = 0; i < count - 1; i++)
		{
			devDept.Geometry.Vector3D tangentSum = points[i].Tangent + points[i + 1].Tangent;
			// alpha is the positive root of (16 - |T0+T1|²)a² + 12(D·(T0+T1))a - 36|D|² = 0, then
			// divided by 3. With unit tangents the leading coefficient is at least 12 and the
			// constant term is at most 0, so a real positive root exists. The inner poles sit at
			// distance alpha along each tangent.
			double quadratic = 16d - tangentSum * tangentSum;
			devDept.Geometry.Vector3D chord = devDept.Geometry.Vector3D.Subtract((devDept.Geometry.Point3D)points[i + 1], (devDept.Geometry.Point3D)points[i]);
			double linear = 12d * chord * tangentSum;
			double constant = -36d * chord.LengthSquared;
			double alpha = (-linear + System.Math.Sqrt(linear * linear - 4d * quadratic * constant)) / (2d * quadratic) / 3d;
			poles[poleIndex++] = (devDept.Geometry.Point3D)points[i] + alpha * points[i].Tangent;
			poles[poleIndex++] = (devDept.Geometry.Point3D)points[i + 1] - alpha * points[i + 1].Tangent;
			devDept.Geometry.Vector3D segment = devDept.Geometry.Vector3D.Subtract((devDept.Geometry.Point3D)points[i], poles[poleIndex - 2]);
			// The knot advances by 3·alpha·|tangent| for each segment and is stored twice, so the
			// pieces join with a double knot. Knots are normalized afterwards.
			double knot = knots[knotIndex - 1] + 3d * segment.Length;
			knots[knotIndex++] = knot;
			knots[knotIndex++] = knot;
		}
		poles[poleIndex] = points[count - 1];
		knotIndex -= 2;
		double scale = 1d / knots[knotIndex];
		for (int i = 4; i < knotIndex; i++)
		{
			knots[i] *= scale;
		}
		knots[knotIndex++] = 1d;
		knots[knotIndex++] = 1d;
		knots[knotIndex++] = 1d;
		knots[knotIndex] = 1d;
		controlPoints = new devDept.Geometry.Point4D[poles.Length];
		for (int i = 0; i < controlPoints.Length; i++)
		{
			controlPoints[i] = new devDept.Geometry.Point4D(poles[i]);
		}
	}

	private static void BuildLocalCubic(System.Collections.Generic.IList<devDept.Geometry.Point3D> points, int count, devDept.Geometry.Vector3D[] chords, devDept.Geometry.Vector3D[] tangents, out devDept.Geometry.Point4D[] controlPoints, out double[] knots)
	{
		knots = new double[count * 2 + 4];
		knots[0] = knots[1] = knots[2] = knots[3] = 0d;
		int knotIndex = 4;
		// There are 2·count poles: the first point, two inner poles per segment, and the last
		// point. With 2·count+4 knots this matches a cubic, since poles + degree + 1 = knots.
		devDept.Geometry.Point3D[] poles = new devDept.Geometry.Point3D[count * 2];
		poles[0] = points[0];
		int poleIndex = 1;
		for (int i = 0; i < count - 1; i++)
		{
			devDept.Geometry.Vector3D tangentSum = tangents[i] + tangents[i + 1];
			double quadratic = 16d - tangentSum * tangentSum;
			double dot = chords[i + 2] * tangentSum;
			double linear = 12d * dot;
			double constant = -36d * chords[i + 2].LengthSquared;
			double alpha = (-linear + System.Math.Sqrt(linear * linear - 4d * quadratic * constant)) / (2d * quadratic) / 3d;
			poles[poleIndex++] = points[i] + alpha * tangents[i];
			poles[poleIndex++] = points[i + 1] - alpha * tangents[i + 1];
			devDept.Geometry.Vector3D segment = devDept.Geometry.Vector3D.Subtract(points[i], poles[poleIndex - 2]);
			double knot = knots[knotIndex - 1] + 3d * segment.Length;
			knots[knotIndex++] = knot;
			knots[knotIndex++] = knot;
		}
		poles[poleIndex] = points[count - 1];
		// Stepping back two slots lands on the last segment's knot, which is the total parameter
		// length. The inner knots are divided by it so the domain ends at 1, and the last double
		// knot is then replaced by four 1s to clamp the end.
		knotIndex -= 2;
		double scale = 1d / knots[knotIndex];
		for (int i = 4; i < knotIndex; i++)
		{
			knots[i] *= scale;
		}
		knots[knotIndex++] = 1d;
		knots[knotIndex++] = 1d;
		knots[knotIndex++] = 1d;
		knots[knotIndex] = 1d;
		controlPoints = new devDept.Geometry.Point4D[poles.Length];
		for (int i = 0; i < controlPoints.Length; i++)
		{
			controlPoints[i] = new devDept.Geometry.Point4D(poles[i]);
		}
	}

	/// <summary>
	/// Builds one cubic Bezier on [0,1]. Placing the inner poles a third of each tangent away makes
	/// the curve's derivative at each end equal to the given tangent, since the end derivative is
	/// 3·(P1 - P0).
	/// </summary>
	private static NurbsCurve HermiteSegment(devDept.Geometry.Point3D start, devDept.Geometry.Vector3D startTangent, devDept.Geometry.Point3D end, devDept.Geometry.Vector3D endTangent)
	{
		double[] knots = new double[] { 0d, 0d, 0d, 0d, 1d, 1d, 1d, 1d };
		devDept.Geometry.Point3D[] poles = new devDept.Geometry.Point3D[4];
		poles[0] = start;
		poles[1] = start + startTangent / 3d;
		poles[2] = end - endTangent / 3d;
		poles[3] = end;
		devDept.Geometry.Point4D[] controlPoints = new devDept.Geometry.Point4D[poles.Length];
		for (int i = 0; i < controlPoints.Length; i++)
		{
			controlPoints[i] = new devDept.Geometry.Point4D(poles[i]);
		}
		return new NurbsCurve(3, knots, controlPoints, true);
	}

	/// <summary>
	/// Unlike the Point3D overload, this one does not remove duplicates. It writes the normalized
	/// tangent back into each caller's PointTangent through Tx, Ty and Tz, so the input objects are
	/// changed.
	/// </summary>
	public static NurbsCurve LocalCubicInterpolation(System.Collections.Generic.IList<devDept.Geometry.PointTangent> points)
	{
		if (points.Count < 2)
		{
			throw new System.ArgumentException(StringTable.plg(-908609415), StringTable.plg(-908609462));
		}
		int count = points.Count;
		foreach (devDept.Geometry.PointTangent point in points)
		{
			devDept.Geometry.Vector3D tangent = point.Tangent;
			tangent.Normalize();
			point.Tx = tangent.X;
			point.Ty = tangent.Y;
			point.Tz = tangent.Z;
		}
		devDept.Geometry.Point4D[] controlPoints;
		double[] knots;
		BuildLocalCubic(points, count, out controlPoints, out knots);
		return new NurbsCurve(3, knots, controlPoints, true);
	}

	/// <summary>
	/// Four or more distinct points are needed for the tridiagonal solve; two or three fall back to
	/// local interpolation. The result has count+2 poles. The two extra poles come from the end
	/// tangents, and the inner poles are first seeded with the data points and then replaced by
	/// SolveTridiagonal.
	/// </summary>
	public static NurbsCurve GlobalCubicInterpolation<R>(System.Collections.Generic.IList<R> points, bool ignoreClosure) where R : devDept.Geometry.Point3D
	{
		points = devDept.Geometry.Utility.RemoveDuplicates<R>(points);
		int count = points.Count;
		if (count < 4)
		{
			if (count < 2)
			{
				throw new System.ArgumentException(StringTable.plg(-908609415), StringTable.plg(-908609347));
			}
			return LocalCubicInterpolation((System.Collections.Generic.IList<devDept.Geometry.Point3D>)points, false, false);
		}
		devDept.Geometry.Point3D[] poles;
		double[] knots;
		devDept.Geometry.Vector3D[] tangents;
		double length;
		knots = CubicKnots<R>(points, count, out length);
		devDept.Geometry.Vector3D startTangent, endTangent;
		devDept.Geometry.Vector3D[] chords;
		tangents = EstimateTangents<R>(points, false, out chords, ignoreClosure);
		// Unit tangents are scaled by the length from qqb. Pole 1 = P0 + knots[4]/3·D follows from
		// the clamped cubic's start derivative, 3/knots[4]·(P1 - P0). The end pole uses 1 -
		// knots[count+1] in the same way.
		startTangent = length * tangents[0];
		endTangent = length * tangents[count - 1];
		poles = new devDept.Geometry.Point3D[count + 2];
		poles[0] = points[0];
		poles[1] = poles[0] + knots[4] / 3d * startTangent;
		for (int i = 1; i < count - 1; i++)
		{
			poles[i + 1] = points[i];
		}
		poles[count] = points[count - 1] - (1d - knots[count + 1]) / 3d * endTangent;
		poles[count + 1] = points[count - 1];
		return GlobalCubicInterpolation<R>(points, count, poles, knots);
	}

	/// <summary>
	/// For four or more points the given tangents are added to the end points without knot scaling,
	/// so their length shapes the curve. For three points they go through LocalCubicInterpolation,
	/// which normalizes them, so only their direction counts there. Duplicates are not removed
	/// here.
	/// </summary>
	public static NurbsCurve GlobalCubicInterpolation(System.Collections.Generic.IList<devDept.Geometry.Point3D> points, devDept.Geometry.Vector3D startTangent, devDept.Geometry.Vector3D endTangent)
	{
		int count = points.Count;
		if (count < 2)
		{
			throw new System.ArgumentException(StringTable.plg(-908609415), StringTable.plg(-908609360));
		}
		if (count == 2)
		{
			return HermiteSegment(points[0], startTangent, points[1], endTangent);
		}
		devDept.Geometry.Point3D[] poles;
		double[] knots;
		devDept.Geometry.Vector3D[] tangents;
		devDept.Geometry.Vector3D[] chords;
		if (count == 3)
		{
			devDept.Geometry.PointTangent[] tangentPoints = new devDept.Geometry.PointTangent[3];
			// Only tangents[1] is used, as the middle point's tangent. The end tangents are the
			// caller's.
			tangents = EstimateTangents<devDept.Geometry.Point3D>(points, false, out chords, false);
			tangentPoints[0] = new devDept.Geometry.PointTangent(points[0].X, points[0].Y, points[0].Z, startTangent.X, startTangent.Y, startTangent.Z);
			tangentPoints[2] = new devDept.Geometry.PointTangent(points[2].X, points[2].Y, points[2].Z, endTangent.X, endTangent.Y, endTangent.Z);
			tangentPoints[1] = new devDept.Geometry.PointTangent(points[1].X, points[1].Y, points[1].Z, tangents[1].X, tangents[1].Y, tangents[1].Z);
			return LocalCubicInterpolation(tangentPoints);
		}
		poles = new devDept.Geometry.Point3D[count + 2];
		poles[0] = points[0];
		poles[1] = points[0] + startTangent;
		for (int i = 1; i < count - 1; i++)
		{
			poles[i + 1] = points[i];
		}
		poles[count] = points[count - 1] - endTangent;
		poles[count + 1] = points[count - 1];
		double length;
		knots = CubicKnots<devDept.Geometry.Point3D>(points, count, out length);
		return GlobalCubicInterpolation<devDept.Geometry.Point3D>(points, count, poles, knots);
	}

	/// <summary>
	/// Copies the parameters into knots[3..count+2], leaves knots[0..2] at 0, and sets the last
	/// three knots to 1. Example: with count 4 and parameters [0,0.2,0.6,1], the knots are
	/// [0,0,0,0,0.2,0.6,1,1,1,1].
	/// </summary>
	private static double[] CubicKnots<T>(System.Collections.Generic.IList<T> points, int count, out double length) where T : devDept.Geometry.Point3D
	{
		double[] parameters;
		length = CurveBase.qqb<T>(points, out parameters);
		double[] knots = new double[count + 6];
		System.Array.Copy(parameters, 0, knots, 3, parameters.Length);
		for (int i = count + 3; i < count + 6; i++)
		{
			knots[i] = 1d;
		}
		return knots;
	}

	private static NurbsCurve GlobalCubicInterpolation<T>(System.Collections.Generic.IList<T> points, int count, devDept.Geometry.Point3D[] poles, double[] knots) where T : devDept.Geometry.Point3D
	{
		int degree = 3;
		devDept.Geometry.Point4D[] controlPoints = new devDept.Geometry.Point4D[poles.Length];
		for (int i = 0; i < poles.Length; i++)
		{
			controlPoints[i] = new devDept.Geometry.Point4D(poles[i]);
		}
		SolveTridiagonal<T>(count - 1, points, knots, controlPoints);
		return new NurbsCurve(degree, knots, controlPoints, true);
	}

	/// <summary>
	/// Solves for poles 2..last, where last is count-1. Poles 0, 1, last+1 and last+2 stay fixed.
	/// Each inner data point Q(k) lies on knot k+3, where only three cubic basis values are
	/// nonzero, so the system is tridiagonal. The forward pass stores elimination ratios and a back
	/// substitution finishes the solve. Callers guarantee last ≥ 3.
	/// </summary>
	private static void SolveTridiagonal<T>(int last, System.Collections.Generic.IList<T> points, double[] knots, devDept.Geometry.Point4D[] controlPoints) where T : devDept.Geometry.Point3D
	{
		double[] basis;
		double denominator;
		double[] ratios;
		devDept.Geometry.Point4D[] rhs = new devDept.Geometry.Point4D[last];
		for (int i = 3; i < last; i++)
		{
			rhs[i] = new devDept.Geometry.Point4D(points[i - 1]);
		}
		basis = BasisFunctions.sqa(knots, 4, knots[4], 3);
		denominator = basis[1];
		// The first row moves the fixed pole 1 term to the right-hand side: P2 = (Q1 - b0·P1)/b1,
		// with the b2 coupling carried by the ratios.
		controlPoints[2] = (new devDept.Geometry.Point4D(points[1]) - basis[0] * controlPoints[1]) / denominator;
		ratios = new double[last + 1];
		for (int i = 3; i < last; i++)
		{
			ratios[i] = basis[2] / denominator;
			basis = BasisFunctions.sqa(knots, i + 2, knots[i + 2], 3);
			denominator = basis[1] - basis[0] * ratios[i];
			controlPoints[i] = (rhs[i] - basis[0] * controlPoints[i - 1]) / denominator;
		}
		ratios[last] = basis[2] / denominator;
		basis = BasisFunctions.sqa(knots, last + 2, knots[last + 2], 3);
		denominator = basis[1] - basis[0] * ratios[last];
		// The last row also moves the fixed pole last+1 to the right-hand side before dividing.
		controlPoints[last] = (new devDept.Geometry.Point4D(points[last - 1]) - basis[2] * controlPoints[last + 1] - basis[0] * controlPoints[last - 1]) / denominator;
		for (int i = last - 1; i >= 2; i--)
		{
			controlPoints[i] -= ratios[i + 1] * controlPoints[i + 1];
		}
	}

	internal static bool RefineIntersection(NurbsCurve first, NurbsCurve second, double firstParam, double secondParam, out devDept.Geometry.InterPoint result, double tolerance, double maxDistance)
	{
		return RefineIntersectionNewton(first, second, 0d, firstParam, secondParam, null, out result, tolerance, maxDistance);
	}

	/// <summary>
	/// Runs Newton steps for up to 32 iterations. Each step evaluates the point and first
	/// derivative on both curves, through EntityData's IEvaluable when it is present and through
	/// nkv otherwise, then solves t1·du - t2·ds = p2 - p1 in the least-squares sense. On failure,
	/// result keeps its all-zero value.
	/// </summary>
	private static bool RefineIntersectionNewton(NurbsCurve first, NurbsCurve second, double offset, double firstParam, double secondParam, devDept.Geometry.Vector3D normal, out devDept.Geometry.InterPoint result, double tolerance, double maxDistance)
	{
		double nextFirst, nextSecond;
		devDept.Geometry.Vector3D firstPoint, secondPoint;
		devDept.Geometry.Vector3D firstTangent, secondTangent;
		double[,] matrix;
		double[] rhs;
		double[] delta;
		double firstSpeed, secondSpeed;
		devDept.Geometry.Vector3D firstOffsetDirection, secondOffsetDirection;
		devDept.Geometry.Vector3D[] firstDerivatives, secondDerivatives;
		double previousFirst = firstParam;
		double previousSecond = secondParam;
		int firstSample = 0;
		int secondSample = 0;
		bool firstClosed = first.IsClosed;
		double firstLow = first.Domain.Low;
		double firstHigh = first.Domain.High;
		bool secondClosed = second.IsClosed;
		double secondLow = second.Domain.Low;
		double secondHigh = second.Domain.High;
		result = new devDept.Geometry.InterPoint(0d, 0d, 0d, 0d, 0d, 0d, 0d);
		for (int iteration = 0; iteration < 32; iteration++)
		{
			if (first.EntityData != null)
			{
				firstDerivatives = ((devDept.Eyeshot.Entities.IEvaluable)first.EntityData).Evaluate(firstParam, 1);
			}
			else
			{
				firstDerivatives = first.nkv(firstParam, 1);
			}
			if (second.EntityData != null)
			{
				secondDerivatives = ((devDept.Eyeshot.Entities.IEvaluable)second.EntityData).Evaluate(secondParam, 1);
			}
			else
			{
				secondDerivatives = second.nkv(secondParam, 1);
			}
			firstPoint = firstDerivatives[0];
			devDept.Geometry.Vector3D firstDerivative = firstDerivatives[1];
			secondPoint = secondDerivatives[0];
			devDept.Geometry.Vector3D secondDerivative = secondDerivatives[1];
			firstSpeed = firstDerivative.Length;
			secondSpeed = secondDerivative.Length;
			// The threshold is the double machine epsilon. A vanishing, NaN or infinite derivative
			// makes the Newton step undefined, so the search gives up.
			if (double.IsNaN(firstSpeed) || double.IsInfinity(firstSpeed) || firstSpeed < 2.220446049250313e-16 || double.IsNaN(secondSpeed) || double.IsInfinity(secondSpeed) || secondSpeed < 2.220446049250313e-16)
			{
				return false;
			}
			firstTangent = firstDerivative;
			secondTangent = secondDerivative;
			firstOffsetDirection = new devDept.Geometry.Vector3D();
			secondOffsetDirection = new devDept.Geometry.Vector3D();
			// With a nonzero offset, each point is moved along the normalized normal×derivative,
			// and the tangent and speed are taken from nld.
			if (offset != 0d)
			{
				firstOffsetDirection = devDept.Geometry.Vector3D.Cross(normal, firstDerivative);
				secondOffsetDirection = devDept.Geometry.Vector3D.Cross(normal, secondDerivative);
				firstOffsetDirection.Normalize();
				secondOffsetDirection.Normalize();
				first.nld(firstParam, offset, normal, out firstTangent);
				second.nld(secondParam, offset, normal, out secondTangent);
				firstSpeed = firstTangent.Length;
				secondSpeed = secondTangent.Length;
				firstPoint += firstOffsetDirection * offset;
				secondPoint += secondOffsetDirection * offset;
			}
			firstTangent.Normalize();
			secondTangent.Normalize();
			// Only the final pass loosens the coincidence tolerance, by a factor of 17.
			if (iteration == 31)
			{
				tolerance *= 17d;
			}
			double distance;
			devDept.Geometry.Vector3D gap;
			if (devDept.Geometry.Utility.PointCoincidence(firstPoint, secondPoint, tolerance, out gap, out distance))
			{
				result = new devDept.Geometry.InterPoint(firstPoint.X, firstPoint.Y, firstPoint.Z, firstParam, 0d, secondParam, 0d);
				// The hit is flagged as tangent when the unit tangents are parallel or
				// antiparallel, meaning |cos| is within 1e-6 of 1.
				if (devDept.Geometry.Utility.AreEqual(System.Math.Abs(firstTangent * secondTangent), 1d, 1e-06))
				{
					result.IsTangent = true;
				}
				return true;
			}
			matrix = new double[4, 2];
			matrix[0, 0] = firstTangent.X;
			matrix[1, 0] = firstTangent.Y;
			matrix[2, 0] = firstTangent.Z;
			matrix[0, 1] = -secondTangent.X;
			matrix[1, 1] = -secondTangent.Y;
			matrix[2, 1] = -secondTangent.Z;
			rhs = new double[4];
			rhs[0] = secondPoint.X - firstPoint.X;
			rhs[1] = secondPoint.Y - firstPoint.Y;
			rhs[2] = secondPoint.Z - firstPoint.Z;
			if (offset != 0d)
			{
				devDept.Geometry.Vector3D planeNormal = devDept.Geometry.Vector3D.Cross(firstOffsetDirection, secondOffsetDirection);
				planeNormal.Normalize();
				matrix[3, 0] = planeNormal * firstTangent;
				rhs[3] = 0.5 * planeNormal * (secondPoint - firstPoint);
			}
			try
			{
				delta = CurveBase.qrb(matrix, rhs);
			}
			catch (System.Exception)
			{
				return false;
			}
			// delta is in length units along the unit tangents, so dividing by speed turns it into
			// a parameter step. Example: delta 0.5 at speed 10 moves the parameter by 0.05.
			nextFirst = firstParam + delta[0] / firstSpeed;
			nextSecond = secondParam + delta[1] / secondSpeed;
			double firstStep = ((nextFirst - firstParam) * firstTangent).Length;
			double secondStep = ((nextSecond - secondParam) * secondTangent).Length;
			bool firstConverged = devDept.Geometry.Utility.ParametersDontChangeSignificantly(firstStep, tolerance);
			bool secondConverged = devDept.Geometry.Utility.ParametersDontChangeSignificantly(secondStep, tolerance);
			// Convergence without coincidence is accepted only within maxDistance. The reported
			// point is then the midpoint of the two curve points.
			if (firstConverged & secondConverged && distance <= maxDistance)
			{
				devDept.Geometry.Point3D midpoint = ((firstPoint + secondPoint) / 2d).AsPoint;
				result = new devDept.Geometry.InterPoint(midpoint.X, midpoint.Y, midpoint.Z, firstParam, 0d, secondParam, 0d);
				return true;
			}
			// Closed curves wrap once around the domain. Example: on [0,1], a step to -0.1 becomes
			// 0.9.
			if (firstClosed)
			{
				if (nextFirst < firstLow)
				{
					nextFirst = firstHigh - (firstLow - nextFirst);
				}
				else if (nextFirst > firstHigh)
				{
					nextFirst = firstLow + (nextFirst - firstHigh);
				}
			}
			else if (nextFirst < firstLow)
			{
				// An open curve is normally clamped to its domain end. After the third iteration,
				// if it was already at that end on the previous step and would overshoot by more
				// than 0.1% of the domain, it restarts from a new sample instead.
				if (iteration > 2 && firstLow == previousFirst && firstLow - nextFirst > first.Domain.Length * 0.001)
				{
					nextFirst = NextStartParameter(first, second, nextFirst, ref nextSecond, ref firstSample, ref secondSample);
				}
				else
				{
					nextFirst = firstLow;
				}
			}
			else if (nextFirst > firstHigh)
			{
				if (iteration > 2 && firstHigh == previousFirst && nextFirst - firstHigh > first.Domain.Length * 0.001)
				{
					nextFirst = NextStartParameter(first, second, nextFirst, ref nextSecond, ref firstSample, ref secondSample);
				}
				else
				{
					nextFirst = firstHigh;
				}
			}
			previousFirst = firstParam;
			firstParam = nextFirst;
			if (secondClosed)
			{
				if (nextSecond < secondLow)
				{
					nextSecond = secondHigh - (secondLow - nextSecond);
				}
				else if (nextSecond > secondHigh)
				{
					nextSecond = secondLow + (nextSecond - secondHigh);
				}
			}
			else if (nextSecond < secondLow)
			{
				if (iteration > 2 && secondLow == previousSecond && secondLow - nextSecond > second.Domain.Length * 0.001)
				{
					// When the second curve restarts, the new value for the first curve goes
					// straight into firstParam, which has already been updated for this pass.
					nextSecond = NextStartParameter(second, first, nextSecond, ref firstParam, ref secondSample, ref firstSample);
				}
				else
				{
					nextSecond = secondLow;
				}
			}
			else if (nextSecond > secondHigh)
			{
				if (iteration > 2 && secondHigh == previousSecond && nextSecond - secondHigh > second.Domain.Length * 0.001)
				{
					nextSecond = NextStartParameter(second, first, nextSecond, ref firstParam, ref secondSample, ref firstSample);
				}
				else
				{
					nextSecond = secondHigh;
				}
			}
			previousSecond = secondParam;
			secondParam = nextSecond;
		}
		return false;
	}

	/// <summary>
	/// Ignores the incoming parameter and returns the qpq entry at sample, advancing sample. Once
	/// sample runs more than two ahead of otherSample, the other curve is also reseeded from qpq
	/// and its counter advanced.
	/// </summary>
	private static double NextStartParameter(NurbsCurve curve, NurbsCurve other, double parameter, ref double otherParameter, ref int sample, ref int otherSample)
	{
		parameter = curve.Domain.ParameterAt(CurveBase.qpq[sample]);
		sample = sample + 1;
		if (sample > otherSample + 2)
		{
			otherParameter = other.Domain.ParameterAt(CurveBase.qpq[otherSample]);
			otherSample = otherSample + 1;
		}
		return parameter;
	}

	/// <summary>
	/// Pairs a closed circle or ellipse with an open curve. They can never be the same curve,
	/// because one must be closed and the other open. The closed curve is sampled at the fractions
	/// 0, 0.25, 0.5 and 0.75 through ParameterAt, and the first sample within tolerance of either
	/// end of the open curve is returned.
	/// </summary>
	private static bool FindTouchingPoint(devDept.Eyeshot.Entities.ICurve first, devDept.Eyeshot.Entities.ICurve second, double tolerance, out devDept.Geometry.Point3D point)
	{
		point = null;
		devDept.Eyeshot.Entities.ICurve closedCurve = null;
		devDept.Eyeshot.Entities.ICurve openCurve = null;
		if ((first is devDept.Eyeshot.Entities.Circle || first is devDept.Eyeshot.Entities.Ellipse) && first.IsClosed)
		{
			closedCurve = first;
		}
		else if ((second is devDept.Eyeshot.Entities.Circle || second is devDept.Eyeshot.Entities.Ellipse) && second.IsClosed)
		{
			closedCurve = second;
		}
		if (!first.IsClosed)
		{
			openCurve = first;
		}
		else if (!second.IsClosed)
		{
			openCurve = second;
		}
		if (closedCurve != null && openCurve != null)
		{
			for (int i = 0; i < 4; i++)
			{
				double parameter = closedCurve.Domain.ParameterAt(i / 4d);
				devDept.Geometry.Point3D candidate = closedCurve.PointAt(parameter);
				if (candidate.DistanceTo(openCurve.StartPoint) < tolerance || candidate.DistanceTo(openCurve.EndPoint) < tolerance)
				{
					point = candidate;
					return true;
				}
			}
		}
		return false;
	}

	internal static devDept.Geometry.Point3D[] Intersect(NurbsCurve first, NurbsCurve second, double maxDistance, double tolerance)
	{
		devDept.Geometry.Interval domain;
		devDept.Geometry.InterPoint intersection;
		System.Collections.Generic.List<devDept.Geometry.Point3D> points = new System.Collections.Generic.List<devDept.Geometry.Point3D>();
		System.Collections.Generic.LinkedList<CurveSegment> firstSegments, secondSegments;
		// When nmm reports false, no pairs are tested and an empty array is returned.
		if (!nmm(first, second, maxDistance, out firstSegments, out secondSegments, tolerance))
		{
			return points.ToArray();
		}
		foreach (CurveSegment secondSegment in secondSegments)
		{
			foreach (CurveSegment firstSegment in firstSegments)
			{
				// Only segment pairs whose adiz/adja values overlap or touch within tolerance are
				// refined. Each Newton search starts from the midpoints of both segment domains.
				if (!devDept.Geometry.Utility.DoOverlapOrTouch(firstSegment.adiz, firstSegment.adja, secondSegment.adiz, secondSegment.adja, tolerance))
				{
					continue;
				}
				double firstMiddle = firstSegment.Domain.Low + firstSegment.Domain.Length / 2d;
				double secondMiddle = secondSegment.Domain.Low + secondSegment.Domain.Length / 2d;
				if (!RefineIntersection(firstSegment, secondSegment, firstMiddle, secondMiddle, out intersection, tolerance, maxDistance))
				{
					continue;
				}
				domain = firstSegment.Domain;
				// A solution is dropped only when it lies outside a segment's domain and AreEqual
				// also rejects it against that end, with ten times the domain length as the
				// tolerance.
				if (!(intersection.u > domain.Low) && !devDept.Geometry.Utility.AreEqual(intersection.u, domain.Low, domain.Length * 10d))
				{
					continue;
				}
				if (!(intersection.u <= domain.High) && !devDept.Geometry.Utility.AreEqual(intersection.u, domain.High, domain.Length * 10d))
				{
					continue;
				}
				domain = secondSegment.Domain;
				if (!(intersection.s >= domain.Low) && !devDept.Geometry.Utility.AreEqual(intersection.s, domain.Low, domain.Length * 10d))
				{
					continue;
				}
				if (!(intersection.s <= domain.High) && !devDept.Geometry.Utility.AreEqual(intersection.s, domain.High, domain.Length * 10d))
				{
					continue;
				}
				// The tangent follow-up with nml runs only for points that AddUniquePoint actually
				// added. It is triggered when the absolute dot product of the two tangents exceeds
				// 0.94.
				if (devDept.Geometry.UtilityEx.AddUniquePoint(intersection, points, tolerance))
				{
					devDept.Geometry.Vector3D firstTangent = firstSegment.TangentAt(intersection.u);
					devDept.Geometry.Vector3D secondTangent = secondSegment.TangentAt(intersection.s);
					if (System.Math.Abs(firstTangent * secondTangent) > 0.94)
					{
						nml(firstSegment, secondSegment, points, tolerance, maxDistance);
					}
				}
			}
		}
		return points.ToArray();
	}
}
