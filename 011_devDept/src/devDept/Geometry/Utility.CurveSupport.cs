using System;
using System.Collections.Generic;

namespace devDept.Geometry
{
	/// <summary>
	/// Tolerances, box tests and vertex welding the NURBS curve and its meshes use.
	/// </summary>
	public partial class Utility
	{
		/// <summary>The tolerance below which two unit vectors are taken as parallel in the curve intersection search.</summary>
		public const double Epsilon = ZeroTolerance;

		/// <summary>
		/// Fraction of the control box diagonal under which a leg of the control polygon is too short
		/// to take a new control point.
		/// </summary>
		public const double AddControlPointKnotInterval = TOL6;

		/// <summary>
		/// True when the two points are no farther apart than the tolerance, or than epsilon when
		/// that is larger (so a zero tolerance still accepts points equal up to rounding). offset
		/// runs from the first point to the second; distance is its length.
		/// </summary>
		public static bool PointCoincidence(Point3D first, Point3D second, double tolerance, out Vector3D offset, out double distance, double epsilon = 0)
		{
			offset = new Vector3D(second.X - first.X, second.Y - first.Y, second.Z - first.Z);
			distance = offset.Length;
			return distance <= Math.Max(tolerance, epsilon);
		}

		/// <summary>The box of the first count control points, in Cartesian coordinates (weights divided out).</summary>
		internal static void ControlPointsBox(Point4D[] controlPoints, int count, out Point3D min, out Point3D max)
		{
			min = new Point3D(double.MaxValue, double.MaxValue, double.MaxValue);
			max = new Point3D(double.MinValue, double.MinValue, double.MinValue);
			for (int i = 0; i < count; i++)
				UpdateMinMaxQuick(controlPoints[i].Euclid, min, max);
		}

		/// <summary>The distance from a point to a box; zero inside it.</summary>
		internal static double DistanceToBox(Point3D point, Point3D min, Point3D max)
		{
			double dx = Math.Max(0, Math.Max(min.X - point.X, point.X - max.X));
			double dy = Math.Max(0, Math.Max(min.Y - point.Y, point.Y - max.Y));
			double dz = Math.Max(0, Math.Max(min.Z - point.Z, point.Z - max.Z));
			return Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}

		/// <summary>
		/// True when the point lies in the box, telling for each axis whether its coordinate lies
		/// between the box sides.
		/// </summary>
		internal static bool IsPointInBox(Point3D point, Point3D min, Point3D max, out bool insideX, out bool insideY, out bool insideZ)
		{
			insideX = point.X >= min.X && point.X <= max.X;
			insideY = point.Y >= min.Y && point.Y <= max.Y;
			insideZ = point.Z >= min.Z && point.Z <= max.Z;
			return insideX && insideY && insideZ;
		}

		/// <summary>
		/// True when the point lies in the box grown by the tolerance; with strict, points on the
		/// sides count as outside.
		/// </summary>
		public static bool IsPointInside(Point3D point, Point3D min, Point3D max, double tolerance, bool strict)
		{
			for (int i = 0; i < 3; i++)
			{
				double lo = min[i] - tolerance, hi = max[i] + tolerance;
				if (strict ? (point[i] <= lo || point[i] >= hi) : (point[i] < lo || point[i] > hi))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Welds the vertices closer than tolerance: each polygon and edge then uses the first
		/// vertex near its own, polygons that would repeat a vertex are dropped, and only the
		/// vertices standing for themselves are kept, in their order.
		/// </summary>
		internal static void CompactCoincidentVertices(ref Point3D[] vertices, ref IndexGroups[] polygons, IndexLine[] edges, double tolerance, out IndexGroups[] compactedPolygons, out Point3D[] compactedVertices)
		{
			int[] map = MapCoincidentVertices(vertices, tolerance);
			int[] newIndex = new int[vertices.Length];
			List<Point3D> kept = new List<Point3D>(vertices.Length);
			for (int i = 0; i < vertices.Length; i++)
			{
				if (map[i] == i)
				{
					newIndex[i] = kept.Count;
					kept.Add(vertices[i]);
				}
			}
			for (int i = 0; i < map.Length; i++)
				map[i] = newIndex[map[i]];

			List<IndexGroups> result = new List<IndexGroups>(polygons.Length);
			foreach (IndexGroups polygon in polygons)
			{
				if (polygon.WouldContainDuplicates(map))
					continue;
				polygon.Reindex(map);
				result.Add(polygon);
			}

			if (edges != null)
			{
				foreach (IndexLine e in edges)
				{
					e.V1 = map[e.V1];
					e.V2 = map[e.V2];
				}
			}

			compactedPolygons = result.ToArray();
			compactedVertices = kept.ToArray();
		}
	}
}
