using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>Points taken on each contour piece to compare two trimmed patches.</summary>
		private const int ContourSamples = 16;

		/// <summary>
		/// True when the surface is a plane: then planar is it as a <see cref="PlanarSurface"/> with
		/// the same parametrization, and transformation, the map from this surface's (u, v) to the
		/// planar one's, the identity.
		/// </summary>
		public bool TryGetPlanarProfile(out PlanarSurface planar, out Transformation transformation)
		{
			planar = null;
			transformation = null;
			if (!IsPlanar(GetControlBoxSize().Diagonal * 1e-9, out Plane plane))
				return false;
			Surface copy = (Surface)Clone();
			planar = new PlanarSurface(copy.degree, copy.adkd, copy.aejd, copy.aejb, copy.aejc, plane);
			planar.Trimming = (Region)Trimming.Clone();
			transformation = new Identity();
			return true;
		}

		/// <summary>The planar profile of a tabulated surface, as <see cref="TryGetPlanarProfile"/> gives it.</summary>
		internal bool ObtainTabulatedSrfGoodPlane(out PlanarSurface planar, out Transformation transformation) => TryGetPlanarProfile(out planar, out transformation);

		/// <summary>
		/// How two trimmed patches lying on one plane share it, from points on the 3D edges of
		/// their trimming loops: Equal when each lies within the other, In when the first lies
		/// within the second, Overlap when they share part of the plane, Outside when they do not;
		/// None when either has no plane or the planes differ.
		/// </summary>
		internal static Brep.Face.FaceRelation CoincidentFacesMap(Surface first, Surface second, Plane firstPlane, Plane secondPlane)
		{
			double tol = Math.Max(first.GetControlBoxSize().Diagonal, second.GetControlBoxSize().Diagonal) * 1e-6;
			if (firstPlane == null || secondPlane == null ||
				Plane.Intersection(firstPlane, secondPlane, tol, out Segment3D _) != planeIntersectionType.Coincide)
				return Brep.Face.FaceRelation.None;

			Region firstRegion = EdgeRegion(first, firstPlane), secondRegion = EdgeRegion(second, firstPlane);
			Classify(EdgeSamples(first), secondRegion, tol, out int firstInside, out int firstOutside);
			Classify(EdgeSamples(second), firstRegion, tol, out int secondInside, out int secondOutside);

			if (firstOutside == 0 && secondOutside == 0)
				return Brep.Face.FaceRelation.Equal;
			if (firstOutside == 0)
				return Brep.Face.FaceRelation.In;
			if (firstInside > 0 || secondInside > 0)
				return Brep.Face.FaceRelation.Overlap;
			return Brep.Face.FaceRelation.Outside;
		}

		/// <summary>The region bounded by the 3D edges of the trimming loops, on plane.</summary>
		private static Region EdgeRegion(Surface surface, Plane plane)
		{
			List<ICurve> loops = new List<ICurve>();
			foreach (ICurve contour in surface.Trimming.ContourList)
			{
				List<ICurve> edges = new List<ICurve>();
				foreach (ICurve piece in contour.GetIndividualCurves())
					edges.Add(piece is TrimCurve trim && trim.Edge != null ? trim.Edge : surface.LiftCurve((TrimCurve)piece, surface.GetControlBoxSize().Diagonal * 1e-6));
				loops.Add(edges.Count == 1 ? edges[0] : new CompositeCurve(edges));
			}
			return new Region(loops, plane);
		}

		/// <summary>Points on the 3D edges of the trimming loops, the ends of the pieces left out.</summary>
		private static List<Point3D> EdgeSamples(Surface surface)
		{
			List<Point3D> points = new List<Point3D>();
			foreach (ICurve contour in surface.Trimming.ContourList)
			{
				foreach (ICurve piece in contour.GetIndividualCurves())
				{
					TrimCurve trim = piece as TrimCurve;
					for (int i = 1; i < ContourSamples; i++)
					{
						double r = (double)i / ContourSamples;
						if (trim?.Edge != null)
							points.Add(trim.Edge.PointAt(trim.Edge.Domain.ParameterAt(r)));
						else
						{
							Point3D uv = piece.PointAt(piece.Domain.ParameterAt(r));
							points.Add(surface.PointAt(uv.X, uv.Y));
						}
					}
				}
			}
			return points;
		}

		/// <summary>Counts the points strictly inside and strictly outside a region; those on its contours count as neither.</summary>
		private static void Classify(List<Point3D> points, Region region, double tol, out int inside, out int outside)
		{
			inside = 0;
			outside = 0;
			foreach (Point3D p in points)
			{
				if (region.IsPointOnContour(p, tol))
					continue;
				if (region.IsPointInside(p))
					inside++;
				else
					outside++;
			}
		}
	}
}
