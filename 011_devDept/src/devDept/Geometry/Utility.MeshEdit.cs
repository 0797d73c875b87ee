using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	/// <summary>
	/// Welding and compacting of mesh vertex arrays, and frustum tests of mesh edges.
	/// </summary>
	public partial class Utility
	{
		/// <summary>
		/// Welds the vertices closer than maxGap: each vertex is replaced in the triangles (and in
		/// the edges, when given) by the first vertex near it. With mergeVertices the vertex array
		/// keeps only the vertices that stand for themselves; otherwise it is returned as it was.
		/// With keepTopology triangles that collapse stay (so triangle indices keep their meaning),
		/// otherwise they are dropped. Triangles and edges are changed in place.
		/// </summary>
		public static void Weld(IList<IndexTriangle> triangles, IList<IndexLine> edges, IList<Point3D> vertices, out IndexTriangle[] outTriangles, out Point3D[] outVertices, double maxGap, bool mergeVertices, bool keepTopology)
		{
			int[] map = MapCoincidentVertices(vertices, maxGap);

			if (mergeVertices)
			{
				// The representatives are renumbered in order, so map points into the compacted array.
				int[] newIndex = new int[vertices.Count];
				List<Point3D> kept = new List<Point3D>(vertices.Count);
				for (int i = 0; i < vertices.Count; i++)
				{
					if (map[i] == i)
					{
						newIndex[i] = kept.Count;
						kept.Add(vertices[i]);
					}
				}
				for (int i = 0; i < map.Length; i++)
					map[i] = newIndex[map[i]];
				outVertices = kept.ToArray();
			}
			else
			{
				outVertices = new Point3D[vertices.Count];
				vertices.CopyTo(outVertices, 0);
			}

			List<IndexTriangle> result = new List<IndexTriangle>(triangles.Count);
			foreach (IndexTriangle t in triangles)
			{
				t.V1 = map[t.V1];
				t.V2 = map[t.V2];
				t.V3 = map[t.V3];
				if (keepTopology || (t.V1 != t.V2 && t.V2 != t.V3 && t.V1 != t.V3))
					result.Add(t);
			}
			outTriangles = result.ToArray();

			if (edges != null)
			{
				foreach (IndexLine e in edges)
				{
					e.V1 = map[e.V1];
					e.V2 = map[e.V2];
				}
			}
		}

		/// <summary>
		/// For each vertex, the index of the first vertex within maxGap of it (itself when there is
		/// none before it). Nearby vertices are found through a grid of maxGap cells.
		/// </summary>
		private static int[] MapCoincidentVertices(IList<Point3D> vertices, double maxGap)
		{
			int[] map = new int[vertices.Count];
			double cell = maxGap > 0 ? maxGap : 1e-12;
			Dictionary<(long, long, long), List<int>> grid = new Dictionary<(long, long, long), List<int>>();

			for (int i = 0; i < vertices.Count; i++)
			{
				Point3D p = vertices[i];
				long cx = (long)Math.Floor(p.X / cell), cy = (long)Math.Floor(p.Y / cell), cz = (long)Math.Floor(p.Z / cell);
				map[i] = i;

				for (long x = cx - 1; x <= cx + 1 && map[i] == i; x++)
					for (long y = cy - 1; y <= cy + 1 && map[i] == i; y++)
						for (long z = cz - 1; z <= cz + 1 && map[i] == i; z++)
						{
							if (!grid.TryGetValue((x, y, z), out List<int> near))
								continue;
							foreach (int j in near)
							{
								if (p.DistanceTo(vertices[j]) <= maxGap)
								{
									map[i] = j;
									break;
								}
							}
						}

				if (map[i] == i)
				{
					if (!grid.TryGetValue((cx, cy, cz), out List<int> list))
						grid[(cx, cy, cz)] = list = new List<int>();
					list.Add(i);
				}
			}

			return map;
		}

		/// <summary>
		/// Drops the vertices no triangle uses; the triangles are renumbered in place. Returns the
		/// number of vertices dropped.
		/// </summary>
		public static int Compact(IList<Point3D> vertices, IList<IndexTriangle> triangles, out Point3D[] newVertices)
		{
			int[] newIndex = new int[vertices.Count];
			for (int i = 0; i < newIndex.Length; i++)
				newIndex[i] = -1;

			foreach (IndexTriangle t in triangles)
				newIndex[t.V1] = newIndex[t.V2] = newIndex[t.V3] = 0;

			List<Point3D> kept = new List<Point3D>(vertices.Count);
			for (int i = 0; i < newIndex.Length; i++)
			{
				if (newIndex[i] == 0)
				{
					newIndex[i] = kept.Count;
					kept.Add(vertices[i]);
				}
			}

			foreach (IndexTriangle t in triangles)
			{
				t.V1 = newIndex[t.V1];
				t.V2 = newIndex[t.V2];
				t.V3 = newIndex[t.V3];
			}

			newVertices = kept.ToArray();
			return vertices.Count - kept.Count;
		}

		/// <summary>
		/// A sample of the points for estimating their extent: all of them up to 10000, else points
		/// taken at an even stride plus the last one.
		/// </summary>
		public static Point3D[] GetSampling(IList<Point3D> points)
		{
			const int maxSamples = 10000;
			if (points.Count <= maxSamples)
			{
				Point3D[] all = new Point3D[points.Count];
				points.CopyTo(all, 0);
				return all;
			}

			int stride = (points.Count + maxSamples - 1) / maxSamples;
			List<Point3D> samples = new List<Point3D>(maxSamples + 1);
			for (int i = 0; i < points.Count; i += stride)
				samples.Add(points[i]);
			samples.Add(points[points.Count - 1]);
			return samples.ToArray();
		}

		/// <summary>
		/// The segment is moved into the mesh's local frame by the inverse transform, and each hit
		/// is moved back. Hits are keyed by distance from the original P0, so two hits at exactly
		/// the same distance keep only the later triangle.
		/// </summary>
		public static SortedList<double, HitTriangle> FindClosestTriangle(Transformation transf, Segment3D seg, IList<Point3D> vertices, IList<IndexTriangle> triangles)
		{
			int i;
			Transformation invertedTransf;
			IndexTriangle triangle;
			SortedList<double, HitTriangle> intersectingPoints;

			intersectingPoints = new SortedList<double, HitTriangle>();

			var flagTransform = (transf != null && !transf.IsIdentity());
			var ls = seg;

			if (flagTransform)
			{
				invertedTransf = (Transformation)transf.Clone();
				invertedTransf.Invert();
				Point3D p0 = (Point3D)seg.P0.Clone();
				p0.TransformBy(invertedTransf);
				Point3D p1 = (Point3D)seg.P1.Clone();
				p1.TransformBy(invertedTransf);
				ls = new Segment3D(p0, p1);
			}

			for (i = 0; i < triangles.Count; i++)
			{
				triangle = (IndexTriangle)triangles[i];

				Point3D intersPoint;

				var v1 = vertices[triangle.V1];
				var v2 = vertices[triangle.V2];
				var v3 = vertices[triangle.V3];


				if (ls.IntersectWith(v1, v2, v3, false, out intersPoint, out _, out _))
				{
					if (flagTransform)
						intersPoint.TransformBy(transf);
					intersectingPoints[Point3D.Distance(intersPoint, seg.P0)] = new HitTriangle(intersPoint, i, 0, -1);
				}
			}

			return intersectingPoints;
		}

		/// <summary>
		/// Tells if any part of the segment is inside the frustum (planes with inward normals): the
		/// segment is clipped by each plane in turn and something must be left.
		/// </summary>
		public static bool IsSegmentInsideOrCrossing(Plane[] frustum, Segment3D segment)
		{
			double t0 = 0, t1 = 1;
			foreach (Plane plane in frustum)
			{
				double d0 = plane.DistanceTo(segment.P0);
				double d1 = plane.DistanceTo(segment.P1);

				if (d0 < 0 && d1 < 0)
					return false;

				if (d0 < 0)
					t0 = Math.Max(t0, d0 / (d0 - d1));
				else if (d1 < 0)
					t1 = Math.Min(t1, d0 / (d0 - d1));

				if (t0 > t1)
					return false;
			}
			return true;
		}
	}
}
