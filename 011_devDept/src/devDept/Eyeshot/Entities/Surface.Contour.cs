using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>Relative size, of the control box diagonal, within which a curve lies on an edge of the trimming.</summary>
		private const double ContourTolerance = 1e-4;

		/// <summary>
		/// True when the curve (the 3D edge of a trim curve, or the curve itself) runs along one
		/// 3D edge of a piece of the trimming loops: five points at its inside lie within
		/// <see cref="ContourTolerance"/> of the control box diagonal from that edge. Then
		/// sameOrientation tells whether it runs the way the loop does, and contourIndex is the
		/// piece's edge index; else false, false and -1. The two flags of the callers are not
		/// needed by this test.
		/// </summary>
		public bool IsCurveOnContour(ICurve curve, out bool sameOrientation, out int contourIndex, bool firstFlag, bool secondFlag)
		{
			sameOrientation = false;
			contourIndex = -1;
			ICurve curve3D = curve is TrimCurve trim && trim.Edge != null ? trim.Edge : curve;
			double tol = GetControlBoxSize().Diagonal * ContourTolerance;
			Interval domain = curve3D.Domain;
			foreach (ICurve contour in Trimming.ContourList)
			{
				foreach (ICurve piece in contour.GetIndividualCurves())
				{
					if (!(piece is TrimCurve pieceTrim) || pieceTrim.Edge == null)
						continue;
					ICurve edge = pieceTrim.Edge;
					bool along = true;
					double midParam = 0;
					for (int k = 1; k <= 5 && along; k++)
					{
						Point3D p = curve3D.PointAt(domain.ParameterAt(k / 6.0));
						edge.ClosestPointTo(p, out double t);
						along = Point3D.Distance(edge.PointAt(t), p) <= tol;
						if (k == 3)
							midParam = t;
					}
					if (!along)
						continue;
					sameOrientation = Vector3D.Dot(curve3D.TangentAt(domain.ParameterAt(0.5)), edge.TangentAt(midParam)) > 0;
					contourIndex = pieceTrim.EdgeIndex;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// <see cref="IsCurveOnContour"/> read for the brep topology: edgeIndex is the edge of the
		/// trimming the curve runs along.
		/// </summary>
		internal bool CheckTipology(ICurve curve, bool firstFlag, out bool sameOrientation, out int edgeIndex, bool secondFlag, bool thirdFlag)
		{
			return IsCurveOnContour(curve, out sameOrientation, out edgeIndex, secondFlag, thirdFlag);
		}

		/// <summary>
		/// <see cref="IsCurveOnContour"/> for a trim curve of a surface intersection: true when it
		/// runs along an edge of the trimming, with its sense and that edge.
		/// </summary>
		internal bool ClassifyTrimCurve(TrimCurve trim, out bool sameOrientation, out int edgeIndex, bool firstFlag, bool coTangent)
		{
			return IsCurveOnContour(trim, out sameOrientation, out edgeIndex, firstFlag, coTangent);
		}

		/// <summary>
		/// Finds the piece of the trimming loops with the index given (mode 0) or the edge index
		/// given (mode 1); false and null when there is none.
		/// </summary>
		internal static bool FindTrimmingPiece(int index, Surface surface, int mode, out TrimCurve trimCurve)
		{
			foreach (ICurve contour in surface.Trimming.ContourList)
			{
				foreach (ICurve piece in contour.GetIndividualCurves())
				{
					if (piece is TrimCurve trim && (mode == 1 ? trim.EdgeIndex : trim.Index) == index)
					{
						trimCurve = trim;
						return true;
					}
				}
			}
			trimCurve = null;
			return false;
		}

		/// <summary>
		/// Grows the box (boxMin, boxMax) along the axes X, Y, Z flagged in axes by the surface
		/// points whose parameters fall inside trimming, on a 32 x 32 grid of the domain: where
		/// the surface may reach farther inside the patch than along its edges.
		/// </summary>
		internal void GrowBoxInsideTrimming(Region trimming, bool[] axes, ref Point3D boxMin, ref Point3D boxMax)
		{
			const int n = 32;
			Interval du = DomainU, dv = DomainV;
			for (int i = 0; i <= n; i++)
			{
				double u = du.ParameterAt((double)i / n);
				for (int j = 0; j <= n; j++)
				{
					double v = dv.ParameterAt((double)j / n);
					if (!trimming.IsPointInside(new Point3D(u, v, 0)))
						continue;
					Point3D p = PointAt(u, v);
					for (int k = 0; k < 3; k++)
					{
						if (!axes[k])
							continue;
						boxMin[k] = Math.Min(boxMin[k], p[k]);
						boxMax[k] = Math.Max(boxMax[k], p[k]);
					}
				}
			}
		}
	}
}
