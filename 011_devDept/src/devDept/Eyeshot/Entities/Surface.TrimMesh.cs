using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// Adds an intersection start point to points unless one already there is the same: within
		/// <see cref="Utility.RelativeTolerance"/> of size in space and, with checkParameters, with
		/// the same (u, v) on first and (s, t) on second within that tolerance of their domains
		/// (so the two sides of a seam stay apart). True when it was added.
		/// </summary>
		public static bool AddUniquePointIntoFOuter(Point3D point, List<Point3D> points, double size, Surface first, Surface second, bool checkParameters)
		{
			InitialPoint candidate = point as InitialPoint;
			double tol = size * Utility.RelativeTolerance;
			foreach (Point3D other in points)
			{
				if (Point3D.Distance(other, point) > tol)
					continue;
				if (!checkParameters || candidate == null || !(other is InitialPoint known))
					return false;
				if (Utility.AreRelativelyEqual(known.u, candidate.u, first.DomainU.Length) && Utility.AreRelativelyEqual(known.v, candidate.v, first.DomainV.Length) &&
					Utility.AreRelativelyEqual(known.s, candidate.s, second.DomainU.Length) && Utility.AreRelativelyEqual(known.t, candidate.t, second.DomainV.Length))
					return false;
			}
			points.Add(point);
			return true;
		}

		/// <summary>
		/// <see cref="AddUniquePointIntoFOuter(Point3D, List{Point3D}, double, Surface, Surface, bool)"/>
		/// for the points the tracer marked to skip, whose parameters are not to be trusted: the
		/// same within the tolerance in space alone.
		/// </summary>
		public static bool AddUniquePointIntoFOuter_2(Point3D point, List<Point3D> points, double size, Surface first, Surface second)
		{
			return AddUniquePointIntoFOuter(point, points, size, first, second, false);
		}

		/// <summary>
		/// The triangles of a mesh of the whole surface that fall inside the face bounded by the
		/// loops (3D curves on the surface, trimmed as <see cref="Mesh(Surface, ICurve[], double, double, Dictionary{int, Meshing.SizesOnCurve}, List{ICurve})"/>
		/// does): each triangle's centre is brought onto the domain and kept when it lies inside
		/// one of the trimmed pieces. Null when the loops give no piece.
		/// </summary>
		public static Mesh TrimMesh(Surface surface, Mesh mesh, IList<ICurve> loops, List<ICurve> rejected)
		{
			Surface[] pieces = Mesh(surface, new List<ICurve>(loops).ToArray(), 0, 0, null, rejected);
			if (pieces.Length == 0)
				return null;

			Point3D[] vertices = mesh.Vertices;
			List<IndexTriangle> kept = new List<IndexTriangle>(mesh.Triangles.Length);
			foreach (IndexTriangle triangle in mesh.Triangles)
			{
				Point3D a = vertices[triangle.V1], b = vertices[triangle.V2], c = vertices[triangle.V3];
				Point3D centre = new Point3D((a.X + b.X + c.X) / 3, (a.Y + b.Y + c.Y) / 3, (a.Z + b.Z + c.Z) / 3);
				surface.PointInversion(centre, double.MaxValue, out double u, out double v);
				Point3D uv = new Point3D(u, v, 0);
				foreach (Surface piece in pieces)
				{
					if (piece.Trimming.IsPointInside(uv))
					{
						kept.Add((IndexTriangle)triangle.Clone());
						break;
					}
				}
			}
			Mesh trimmed = new Mesh(vertices, kept);
			trimmed.CopyAttributes(mesh);
			return trimmed;
		}
	}
}
