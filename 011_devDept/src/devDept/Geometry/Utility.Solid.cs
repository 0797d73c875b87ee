using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	/// <summary>
	/// Tolerances and small point helpers of the boundary representation code.
	/// </summary>
	public partial class Utility
	{
		/// <summary>Absolute geometric tolerance of the analytic surface checks (planarity, right angles).</summary>
		internal const double tol = TOL6;

		/// <summary>Factor of the box diagonal under which two mesh vertices are merged.</summary>
		internal const double taglia = TOL6;

		/// <summary>Distance under which two planes count as coincident.</summary>
		internal const double PlanarityTolerance = TOL6;

		/// <summary>Edges shorter than this are dropped from a loop.</summary>
		internal const double EdgeLengthTolerance = TOL6;

		/// <summary>Factor of the box diagonal giving the default largest gap welded when a mesh is made from faces.</summary>
		internal const double weldingMaxGapScale = TOL6;

		/// <summary>Angle in radians under which two angles count as equal.</summary>
		internal const double EpsilonAngleRad = TOL6;

		/// <summary>Factor of the box diagonal giving the radius inside which points count as one.</summary>
		internal const double CommonTol = TOL6;

		/// <summary>Factor of the box diagonal giving the tolerance of curves that lie in more than one surface.</summary>
		internal const double nonUniformTolerance = TOL6;

		/// <summary>Starts a running box at a single point (both corners are copies of it).</summary>
		internal static void InitializeMinMax(Point3D p, out Point3D min, out Point3D max)
		{
			min = new Point3D(p.X, p.Y, p.Z);
			max = new Point3D(p.X, p.Y, p.Z);
		}

		/// <summary>The red, green and blue of a color as fractions of 1.</summary>
		internal static double[] ColorToDoubleArray(Color color)
		{
			return new double[] { color.R / 255.0, color.G / 255.0, color.B / 255.0 };
		}

		/// <summary>The mean of the points.</summary>
		internal static Point3D GetBarycenter(IList<Point3D> points)
		{
			double x = 0, y = 0, z = 0;
			foreach (Point3D p in points)
			{
				x += p.X;
				y += p.Y;
				z += p.Z;
			}
			return new Point3D(x / points.Count, y / points.Count, z / points.Count);
		}

		/// <summary>
		/// Adds p to pts unless a point of pts lies closer to it than a millionth of scale; true when added.
		/// </summary>
		internal static bool AddUniquePoint(Point3D p, List<Point3D> pts, double scale)
		{
			foreach (Point3D pt in pts)
			{
				if (Point3D.Distance(pt, p) < scale * TOL6)
					return false;
			}
			pts.Add(p);
			return true;
		}

		/// <summary>
		/// A segment through point along the world axis, turned by angle (radians) about an axis perpendicular to it,
		/// long enough in both directions to leave the box from boxMin to boxMax.
		/// </summary>
		internal static Segment3D GetRaySegment(Point3D point, ProbeMode axis, Point3D boxMin, Point3D boxMax, double angle)
		{
			Vector3D dir = axis == ProbeMode.X ? Vector3D.AxisX : axis == ProbeMode.Y ? Vector3D.AxisY : Vector3D.AxisZ;
			if (angle != 0)
			{
				Vector3D perp = Vector3D.Cross(dir, Vector3D.AxisZ);
				if (perp.IsZero)
					perp = Vector3D.Cross(dir, Vector3D.AxisX);
				perp.Normalize();
				dir = dir * Math.Cos(angle) + perp * Math.Sin(angle);
			}
			double length = Point3D.Distance(boxMin, boxMax) + Point3D.Distance(point, (boxMin + boxMax) * 0.5);
			return new Segment3D(point - dir * length, point + dir * length);
		}

		/// <summary>
		/// Compares the path of two curves within tol: 0 when they join the same end points along the same path,
		/// 1 when the second lies along a part of the first, -1 otherwise; reversed tells that they run opposite ways.
		/// </summary>
		internal static int CompareCurves(ICurve first, ICurve second, out bool reversed, double tol = TOL6)
		{
			reversed = false;
			Point3D mid = second.PointAt(second.Domain.Mid);
			if (!PointLiesOnCurve(first, mid, tol, out double tMid))
				return -1;

			bool sameEnds = Point3D.Distance(first.StartPoint, second.StartPoint) <= tol && Point3D.Distance(first.EndPoint, second.EndPoint) <= tol;
			bool oppositeEnds = Point3D.Distance(first.StartPoint, second.EndPoint) <= tol && Point3D.Distance(first.EndPoint, second.StartPoint) <= tol;

			reversed = first.TangentAt(tMid) * second.TangentAt(second.Domain.Mid) < 0;

			if ((sameEnds && !reversed) || (oppositeEnds && reversed))
				return 0;

			if (PointLiesOnCurve(first, second.StartPoint, tol, out _) && PointLiesOnCurve(first, second.EndPoint, tol, out _))
				return 1;

			return -1;
		}

		private static bool PointLiesOnCurve(ICurve curve, Point3D point, double tol, out double t)
		{
			curve.ClosestPointTo(point, out t);
			return Point3D.Distance(curve.PointAt(t), point) <= tol;
		}

		/// <summary>
		/// The 3x3 matrix that maps texture coordinates (u, v, 1): scaled by scaleU and scaleV, turned by rotation
		/// (radians) and moved by offsetU and offsetV.
		/// </summary>
		internal static float[,] GetTransformationMatrix(float scaleU, float scaleV, float offsetU, float offsetV, float rotation)
		{
			float cos = (float)Math.Cos(rotation);
			float sin = (float)Math.Sin(rotation);
			return new float[,]
			{
				{ scaleU * cos, -scaleV * sin, offsetU },
				{ scaleU * sin, scaleV * cos, offsetV },
				{ 0, 0, 1 }
			};
		}

		/// <summary>
		/// Reverses the curve; with keepVertices the tessellation it already has is kept, in the new order.
		/// </summary>
		internal static void InvertIfNurbsCurve(ICurve curve, bool keepVertices)
		{
			Entity entity = (Entity)curve;
			Point3D[] vertices = keepVertices ? entity.Vertices : null;
			curve.Reverse();
			if (vertices != null)
			{
				vertices = (Point3D[])vertices.Clone();
				Array.Reverse(vertices);
				entity.Vertices = vertices;
			}
		}

		/// <summary>
		/// The points of the curve tessellated with the given chordal deviation; the curve itself is not changed.
		/// </summary>
		internal static Point3D[] Tessellate(ICurve curve, double deviation)
		{
			Entity entity = (Entity)((Entity)curve).Clone();
			entity.Regen(new RegenParams(deviation));
			return entity.Vertices;
		}
	}
}
