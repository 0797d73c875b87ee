using System;
using System.Collections.Generic;

namespace devDept.Geometry
{
	/// <summary>
	/// Triangle winding and edges, contour planes, frames, bounding boxes, tolerances and revolution sweeps.
	/// </summary>
	public partial class Utility
	{
		/// <summary>Gets the side quad <paramref name="slice"/> of a tube of <paramref name="slices"/> slices around
		/// the segment from <paramref name="start"/> to <paramref name="end"/>: p0 and p1 on the start section at
		/// the slice's first and second angle, p2 and p3 on the end section at the same angles, with their outward
		/// normals. The triangles p0-p1-p2 and p1-p3-p2 face outwards. When <paramref name="vertices"/> holds the
		/// start section then the end section (2 * slices points) its points are used, else the points are
		/// computed at <paramref name="radius"/> from the axis.</summary>
		public static void GetSliceVerticesAndNormals(int slice, double radius, int slices, Point3D start, Point3D end, IList<Point3D> vertices,
			out Point3D p0, out Point3D p1, out Point3D p2, out Point3D p3, out Vector3D n0, out Vector3D n1, out Vector3D n2, out Vector3D n3)
		{
			Vector3D axis = new Vector3D(start, end);
			axis.Normalize();
			Transformation.AutocadOCS(axis, out Vector3D u, out Vector3D v);

			int next = (slice + 1) % slices;
			n0 = Radial(u, v, 2 * Math.PI * slice / slices);
			n1 = Radial(u, v, 2 * Math.PI * next / slices);
			n2 = n0;
			n3 = n1;

			if (vertices != null && vertices.Count >= 2 * slices)
			{
				p0 = vertices[slice];
				p1 = vertices[next];
				p2 = vertices[slices + slice];
				p3 = vertices[slices + next];
				return;
			}

			p0 = new Point3D(start.X + radius * n0.X, start.Y + radius * n0.Y, start.Z + radius * n0.Z);
			p1 = new Point3D(start.X + radius * n1.X, start.Y + radius * n1.Y, start.Z + radius * n1.Z);
			p2 = new Point3D(end.X + radius * n0.X, end.Y + radius * n0.Y, end.Z + radius * n0.Z);
			p3 = new Point3D(end.X + radius * n1.X, end.Y + radius * n1.Y, end.Z + radius * n1.Z);
		}

		private static Vector3D Radial(Vector3D u, Vector3D v, double angle)
		{
			return new Vector3D(Math.Cos(angle) * u.X + Math.Sin(angle) * v.X, Math.Cos(angle) * u.Y + Math.Sin(angle) * v.Y, Math.Cos(angle) * u.Z + Math.Sin(angle) * v.Z);
		}

		/// <summary>True when the profile has at least three points and its last point repeats its first.</summary>
		public static bool IsClosedProfile(IList<Point3D> points)
		{
			return points.Count > 2 && points[0].Equals(points[points.Count - 1]);
		}

		/// <summary>The transformation that moves the origin to <paramref name="origin"/> and turns the X axis
		/// onto <paramref name="direction"/>.</summary>
		public static Transformation GetOrientationTransformation(Point3D origin, Vector3D direction)
		{
			Vector3D xAxis = new Vector3D(direction);
			xAxis.Normalize();
			Transformation.AutocadOCS(xAxis, out Vector3D yAxis, out Vector3D zAxis);
			return new Transformation(origin, xAxis, yAxis, zAxis);
		}

		/// <summary>Reverses the winding of every triangle by swapping its second and third corners, with their
		/// normal and texture coordinate indices where the triangle has them.</summary>
		public static void FlipTriangles(IList<IndexTriangle> triangles)
		{
			foreach (IndexTriangle t in triangles)
			{
				int v = t.V2; t.V2 = t.V3; t.V3 = v;

				if (t is ITriangleSupportsNormals n)
				{
					int k = n.N2; n.N2 = n.N3; n.N3 = k;
				}

				if (t is ITriangleSupportsTextureCoords tc)
				{
					int k = tc.T2; tc.T2 = tc.T3; tc.T3 = k;
				}
			}
		}

		/// <summary>The plane of a closed contour through its first point, with the contour's Newell normal (so the
		/// contour winds counterclockwise on it); null when the points enclose no area.</summary>
		public static Plane GetContourPlane(IList<Point3D> points)
		{
			double nx = 0, ny = 0, nz = 0;
			for (int i = 0; i < points.Count; i++)
			{
				Point3D a = points[i], b = points[(i + 1) % points.Count];
				nx += (a.Y - b.Y) * (a.Z + b.Z);
				ny += (a.Z - b.Z) * (a.X + b.X);
				nz += (a.X - b.X) * (a.Y + b.Y);
			}

			Vector3D normal = new Vector3D(nx, ny, nz);
			if (!normal.Normalize())
				return null;

			return new Plane(points[0], normal);
		}

		/// <summary>The distinct edges of the triangles as rows (smaller vertex index, larger vertex index).</summary>
		public static int[,] GetUniqueEdges(IList<IndexTriangle> triangles, int vertexCount)
		{
			int count = GetEdgesWithoutDuplicates(triangles, vertexCount, out LinkedList<SharedEdge>[] edges);
			return GetUniqueEdges(edges, count);
		}

		/// <summary>The <paramref name="count"/> edges held in per-vertex edge lists, as rows (list vertex index,
		/// <see cref="SharedEdge.V2"/>, <see cref="SharedEdge.Mum"/>, <see cref="SharedEdge.Dad"/>).</summary>
		public static int[,] GetUniqueEdges(IList<LinkedList<SharedEdge>> edges, int count)
		{
			int[,] result = new int[count, 4];
			int k = 0;
			for (int i = 0; i < edges.Count && k < count; i++)
			{
				if (edges[i] == null)
					continue;

				foreach (SharedEdge e in edges[i])
				{
					result[k, 0] = i;
					result[k, 1] = e.V2;
					result[k, 2] = e.Mum;
					result[k, 3] = e.Dad;
					if (++k == count)
						break;
				}
			}
			return result;
		}

		/// <summary>True when a coordinate of the point is not a number or out of the single precision range the
		/// graphics work in, as the empty-box sentinels <see cref="Point3D.MaxValue"/> and <see cref="Point3D.MinValue"/> are.</summary>
		public static bool InvalidOGLPoint(Point3D p)
		{
			return double.IsNaN(p.X) || double.IsNaN(p.Y) || double.IsNaN(p.Z) ||
				Math.Abs(p.X) > float.MaxValue || Math.Abs(p.Y) > float.MaxValue || Math.Abs(p.Z) > float.MaxValue;
		}

		/// <summary>The box an empty scene falls back to: both corners at the origin.</summary>
		public static void ResetBBox(out Point3D min, out Point3D max)
		{
			min = new Point3D(0, 0, 0);
			max = new Point3D(0, 0, 0);
		}

		/// <summary>True when the first triangle, the base of an extrusion, faces along the extrusion
		/// <paramref name="direction"/>, that is into the solid, so the triangles need flipping to face out.</summary>
		public static bool CheckNormalFlip(IList<IndexTriangle> triangles, IList<Point3D> vertices, Vector3D direction)
		{
			if (triangles.Count == 0)
				return false;

			IndexTriangle t = triangles[0];
			Vector3D normal = Vector3D.Cross(new Vector3D(vertices[t.V1], vertices[t.V2]), new Vector3D(vertices[t.V1], vertices[t.V3]));
			return Vector3D.Dot(normal, direction) > 0;
		}

		/// <summary>The tolerance for a size: 0.1% of the bounding box diagonal, never below 1e-6 (a diagonal of 500 gives 0.5).</summary>
		public static double ComputeTolerance(double diagonal)
		{
			return Math.Max(diagonal * 0.001, 1e-6);
		}

		/// <summary>The tolerance for a set of points: 0.1% of the diagonal of their bounding box, never below 1e-6.</summary>
		public static double ComputeTolerance(IList<Point3D> points)
		{
			ComputeBoundingBox(points, out Point3D min, out Point3D max);
			return ComputeTolerance(new Size3D(min, max).Diagonal);
		}

		/// <summary>The angles a revolution sweeps, from the lower to the higher: the sweep of <paramref name="deltaAngle"/>
		/// from <paramref name="startAngle"/>, at most one full turn, in either direction.</summary>
		public static Interval FixRevAngle(double startAngle, double deltaAngle)
		{
			double sweep = Math.Min(Math.Abs(deltaAngle), 2 * Math.PI);
			return deltaAngle < 0 ? new Interval(startAngle - sweep, startAngle) : new Interval(startAngle, startAngle + sweep);
		}
	}
}
