using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>Share of a solid's depth added on both sides of an extrusion made to cut or join through the whole solid.</summary>
		internal const double ExtrusionMarginFactor = 0.1;

		/// <summary>Angular tolerance, in radians per unit of the model tolerance (a revolution is complete within AngleTol * tolerance of a full turn).</summary>
		internal const double AngleTol = 0.1;

		/// <summary>Relative tolerance of the face and region tests of the brep (plane coincidence, a point on a contour as a share of its length).</summary>
		internal const double Tolerance = 1e-6;

		/// <summary>Share of an arc length within which a curve counts as lying in a plane.</summary>
		internal const double ArcLengthShrink = 1e-3;

		/// <summary>Distance within which a point counts as lying on a curve.</summary>
		internal const double SnapTolerance = 1e-6;

		/// <summary>True when the two boxes overlap or touch (on every axis).</summary>
		internal static bool DoOverlapOrTouch(Point3D firstMin, Point3D firstMax, Point3D secondMin, Point3D secondMax)
		{
			return DoOverlapOrTouch(firstMin.X, firstMax.X, secondMin.X, secondMax.X, 0) &&
				   DoOverlapOrTouch(firstMin.Y, firstMax.Y, secondMin.Y, secondMax.Y, 0) &&
				   DoOverlapOrTouch(firstMin.Z, firstMax.Z, secondMin.Z, secondMax.Z, 0);
		}

		/// <summary>
		/// Whether a profile lying in a plane through the revolution axis runs clockwise, seen in the frame whose
		/// X axis points from the axis to the profile and whose Y axis is the revolution axis.
		/// </summary>
		/// <param name="contour">The profile.</param>
		/// <param name="planeNormal">Normal of the profile plane.</param>
		/// <param name="axis">Direction of the revolution axis.</param>
		/// <param name="center">A point of the revolution axis.</param>
		internal static bool IsClockwise(ICurve contour, Vector3D planeNormal, Vector3D axis, Point3D center)
		{
			Vector3D radial = Vector3D.Cross(axis, planeNormal);
			radial.Normalize();
			if (Vector3D.Dot(new Vector3D(center, contour.PointAt(contour.Domain.Mid)), radial) < 0)
				radial.Negate();
			Vector3D up = (Vector3D)axis.Clone();
			up.Normalize();
			return UtilityEx.IsCurveClockwiseOnPlane(new Plane(center, radial, up), contour);
		}

		/// <summary>
		/// Splits a curve into its individual pieces; free-form pieces are replaced by the lines of their
		/// tessellation within the chord height, lines and conic arcs are kept as they are.
		/// </summary>
		/// <param name="curve">The curve.</param>
		/// <param name="chordHeight">Largest distance between a free-form piece and its lines; 0 keeps the free-form pieces.</param>
		/// <param name="linearizeArcs">When true, circles, arcs and ellipses are turned into lines too.</param>
		/// <param name="segments">The pieces, in the order of the curve.</param>
		/// <param name="keepFreeForm">When true, free-form pieces are kept as they are.</param>
		internal static void DiscretizeByChordHeight(ICurve curve, double chordHeight, bool linearizeArcs, out ICurve[] segments, bool keepFreeForm)
		{
			List<ICurve> result = new List<ICurve>();
			foreach (ICurve piece in curve.GetIndividualCurves())
			{
				bool conic = piece is Circle || piece is Ellipse;
				if (piece is Line || (conic && !linearizeArcs) || (!conic && (keepFreeForm || chordHeight <= 0)))
				{
					result.Add(piece);
					continue;
				}

				Entity entity = (Entity)((Entity)piece).Clone();
				entity.Regen(chordHeight);
				Point3D[] points = entity.Vertices;
				for (int i = 1; i < points.Length; i++)
				{
					if (points[i - 1].DistanceTo(points[i]) > 0)
						result.Add(new Line((Point3D)points[i - 1].Clone(), (Point3D)points[i].Clone()));
				}
			}
			segments = result.ToArray();
		}

		/// <summary>
		/// Whether two curves trace the same geometry in the same direction (when <paramref name="equal"/>)
		/// or in the opposite one (when <paramref name="opposite"/>).
		/// </summary>
		internal static bool AreCurvesEqualsOrOpposite(ICurve first, ICurve second, bool equal, bool opposite)
		{
			return (equal && UtilityEx.AreCurvesEquivalent(first, second, false)) ||
				   (opposite && UtilityEx.AreCurvesEquivalent(first, second, true));
		}

		/// <summary>
		/// Limits the degree of a loft to what the number of sections allows: at least one, at most one less than the sections.
		/// </summary>
		internal static void alvj(int sectionCount, ref int degree)
		{
			degree = Math.Max(1, Math.Min(degree, sectionCount - 1));
		}

		/// <summary>
		/// A full-turn arc as a circle starting at the arc's start point, or null for a partial arc.
		/// </summary>
		/// <param name="arc">The arc.</param>
		/// <param name="startAngle">The angle the arc starts at.</param>
		internal static Circle alwz(Arc arc, out double startAngle)
		{
			startAngle = arc.Domain.t0;
			if (!arc.IsCircle)
				return null;

			Vector3D xAxis = new Vector3D(arc.Center, arc.StartPoint);
			xAxis.Normalize();
			Vector3D yAxis = Vector3D.Cross(arc.Plane.AxisZ, xAxis);
			return new Circle(new Plane(arc.Center, xAxis, yAxis), arc.Center, arc.Radius);
		}
	}
}
