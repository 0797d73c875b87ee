using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>How the pieces of a blend are joined.</summary>
		public enum JoinMode
		{
			Default
		}

		/// <summary>The exact form of the surface (<see cref="GetAnalyticSurface"/>).</summary>
		public AnalyticSurf ConvertToAccurate()
		{
			return GetAnalyticSurface();
		}

		/// <summary>
		/// How first lies against second: when both planes are given, Same or Opposite when they
		/// coincide (by the direction of their normals); otherwise Same or Opposite when the
		/// points of a 5 x 5 grid of first lie on second within 1e-6 of its control box diagonal
		/// (by the normals at the middle of first); else NoMatch.
		/// </summary>
		public static Brep.Face.FaceRelation AreSurfacesIdentical(Surface first, Surface second, Plane firstPlane, Plane secondPlane)
		{
			if (firstPlane != null && secondPlane != null)
			{
				if (Plane.Intersection(firstPlane, secondPlane, out Segment3D _) != planeIntersectionType.Coincide)
					return Brep.Face.FaceRelation.NoMatch;
				return Vector3D.AreOpposite(firstPlane.AxisZ, secondPlane.AxisZ) ? Brep.Face.FaceRelation.Opposite : Brep.Face.FaceRelation.Same;
			}

			double tolerance = second.GetControlBoxSize().Diagonal * 1e-6;
			Interval du = first.DomainU, dv = first.DomainV;
			for (int i = 0; i <= 4; i++)
				for (int j = 0; j <= 4; j++)
					if (!second.ContainsPoint(first.PointAt(du.t0 + du.Length * i / 4, dv.t0 + dv.Length * j / 4), tolerance))
						return Brep.Face.FaceRelation.NoMatch;

			Point3D middle = first.PointAt(du.t0 + du.Length / 2, dv.t0 + dv.Length / 2);
			second.PointInversion(middle, tolerance, out double u, out double v);
			double dot = Vector3D.Dot(first.NormalAt(du.t0 + du.Length / 2, dv.t0 + dv.Length / 2), second.NormalAt(u, v));
			return dot < 0 ? Brep.Face.FaceRelation.Opposite : Brep.Face.FaceRelation.Same;
		}

		/// <summary>
		/// What the boolean operations know of the surface before intersecting: its plane when
		/// the control points lie in one, its directrix and direction when it is an extrusion;
		/// otherwise the surface alone, or null when complex surfaces are ignored.
		/// </summary>
		internal FaceSurfaceData GetFaceSurfaceData(bool ignoreComplexSurfaces)
		{
			if (ControlPointsPlane(out Plane plane))
				return new FaceSurfaceData(this, plane);
			if (this is TabulatedSurface tabulated)
				return new FaceSurfaceData(this, tabulated.Directrix, tabulated.Direction);
			return ignoreComplexSurfaces ? null : new FaceSurfaceData(this);
		}

		/// <summary>
		/// DontTouch when the two surfaces are certainly apart by more than tolerance: their
		/// control boxes do not meet, or all the control points of one lie beyond the plane of
		/// the other on one side. UnknownFailure (left to the full intersection) otherwise.
		/// </summary>
		internal static ssiFailureType TestSeparation(FaceSurfaceData first, FaceSurfaceData second, double tolerance)
		{
			first.surface.ControlBoundingBox(out Point3D min1, out Point3D max1);
			second.surface.ControlBoundingBox(out Point3D min2, out Point3D max2);
			if (min1.X > max2.X + tolerance || min2.X > max1.X + tolerance || min1.Y > max2.Y + tolerance || min2.Y > max1.Y + tolerance || min1.Z > max2.Z + tolerance || min2.Z > max1.Z + tolerance)
				return ssiFailureType.DontTouch;
			if (first.plane != null && AllOnOneSide(first.plane, second.surface, tolerance) || second.plane != null && AllOnOneSide(second.plane, first.surface, tolerance))
				return ssiFailureType.DontTouch;
			return ssiFailureType.UnknownFailure;
		}

		private static bool AllOnOneSide(Plane plane, Surface surface, double tolerance)
		{
			Vector3D normal = (Vector3D)plane.AxisZ.Clone();
			normal.Normalize();
			bool above = false, below = false;
			foreach (Point4D cp in surface.aejc)
			{
				double d = Vector3D.Dot(new Vector3D(plane.Origin, cp.Euclid), normal);
				if (d <= tolerance)
					below = true;
				if (d >= -tolerance)
					above = true;
			}
			return above != below;
		}

		/// <summary>Moves the surface by offset.</summary>
		internal static void MoveSurface(Surface surface, Vector3D offset)
		{
			surface.TransformBy(new Translation(offset));
		}

		/// <summary>The curves, each composite curve merged into one NURBS curve.</summary>
		internal static List<ICurve> MergeComposites(List<ICurve> curves)
		{
			List<ICurve> result = new List<ICurve>(curves.Count);
			foreach (ICurve curve in curves)
				result.Add(curve is CompositeCurve composite ? Curve.Merge(composite.CurveList) : curve);
			return result;
		}

		/// <summary>
		/// The count of sections that keeps the chord of a turn by angle about center within tol
		/// for every control point of curve: the sagitta r (1 - cos(angle / 2n)) of the farthest
		/// one is not above tol. At least one.
		/// </summary>
		internal static int RevolveSectionCount(Curve curve, Point3D center, double angle, double tol)
		{
			double radius = 0;
			foreach (Point4D cp in curve.acdr)
				radius = Math.Max(radius, Point3D.Distance(cp.Euclid, center));
			if (radius <= tol || tol <= 0)
				return 1;
			double step = 2 * Math.Acos(1 - tol / radius);
			return Math.Max(1, (int)Math.Ceiling(Math.Abs(angle) / step));
		}
	}
}
