using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	/// <summary>
	/// Vertices and triangles of the type a mesh nature needs, and the point loops of curve-bounded planar meshes.
	/// </summary>
	public partial class Utility
	{
		/// <summary>
		/// Packed x, y, z triples to points; a trailing partial triple is dropped.
		/// </summary>
		internal static Point3D[] DoublesToPointArray3D(double[] values)
		{
			Point3D[] points = new Point3D[values.Length / 3];
			for (int i = 0; i < points.Length; i++)
				points[i] = new Point3D(values[i * 3], values[i * 3 + 1], values[i * 3 + 2]);
			return points;
		}

		/// <summary>
		/// Barycentric point-in-triangle test in 2D; points on the border count as inside.
		/// </summary>
		internal static bool PointInTriangle(double x, double y, double x1, double y1, double x2, double y2, double x3, double y3)
		{
			double v0x = x3 - x1, v0y = y3 - y1;
			double v1x = x2 - x1, v1y = y2 - y1;
			double v2x = x - x1, v2y = y - y1;

			double dot00 = v0x * v0x + v0y * v0y;
			double dot01 = v0x * v1x + v0y * v1y;
			double dot02 = v0x * v2x + v0y * v2y;
			double dot11 = v1x * v1x + v1y * v1y;
			double dot12 = v1x * v2x + v1y * v2y;

			double invDenom = 1 / (dot00 * dot11 - dot01 * dot01);
			double u = (dot11 * dot02 - dot01 * dot12) * invDenom;
			double v = (dot00 * dot12 - dot01 * dot02) * invDenom;

			return u >= 0 && v >= 0 && u + v <= 1;
		}

		/// <summary>
		/// Takes the edge v1-v2 out of the edge lists, where each edge is kept under its smaller
		/// vertex index with V2 the larger one, and returns it; null when it is not there.
		/// </summary>
		internal static SharedEdge RemoveEdge(int v1, int v2, LinkedList<SharedEdge>[] edges)
		{
			GetMinMax(v1, v2, out int min, out int max);
			LinkedList<SharedEdge> list = edges[min];
			if (list == null)
				return null;

			for (LinkedListNode<SharedEdge> node = list.First; node != null; node = node.Next)
			{
				if (node.Value.V2 == max)
				{
					list.Remove(node);
					return node.Value;
				}
			}

			return null;
		}

		/// <summary>
		/// The segment through the point along the probe axis (X when undefined), turned by angle
		/// towards the next axis (X towards Y, Y towards Z, Z towards X), reaching out of the box
		/// boxMin-boxMax on both sides of the point.
		/// </summary>
		internal static Segment3D CalculateCuttingPlaneLine(Point3D point, ProbeMode axis, Point3D boxMin, Point3D boxMax, double angle)
		{
			Vector3D direction, side;
			switch (axis)
			{
				case ProbeMode.Y:
					direction = Vector3D.AxisY;
					side = Vector3D.AxisZ;
					break;
				case ProbeMode.Z:
					direction = Vector3D.AxisZ;
					side = Vector3D.AxisX;
					break;
				default:
					direction = Vector3D.AxisX;
					side = Vector3D.AxisY;
					break;
			}

			Vector3D d = System.Math.Cos(angle) * direction + System.Math.Sin(angle) * side;
			// The farthest box corner is never farther than the distance to boxMin plus the diagonal.
			double length = point.DistanceTo(boxMin) + boxMin.DistanceTo(boxMax);
			return new Segment3D(point - length * d, point + length * d);
		}

		/// <summary>Creates a vertex on the XY plane of the point type the mesh nature needs.</summary>
		public static Point3D CreateVertex(Mesh.natureType meshNature, double x, double y)
		{
			return CreateVertex(meshNature, x, y, 0);
		}

		/// <summary>Creates a vertex of the point type the mesh nature needs: multicolor natures carry the color in
		/// the vertex (a <see cref="PointRGB"/>, black at start), the other natures take a plain <see cref="Point3D"/>.</summary>
		public static Point3D CreateVertex(Mesh.natureType meshNature, double x, double y, double z)
		{
			switch (meshNature)
			{
				case Mesh.natureType.MulticolorPlain:
				case Mesh.natureType.MulticolorSmooth:
					return new PointRGB(x, y, z, Color.Black);
				default:
					return new Point3D(x, y, z);
			}
		}

		/// <summary>
		/// Sets the vertex at <paramref name="index"/> on a torus around the Z axis: the ring of radius
		/// <paramref name="majorRadius"/> at angle (cosU, sinU), the tube of radius <paramref name="minorRadius"/>
		/// at angle (cosV, sinV). With <paramref name="computeNormal"/> the unit normal of the tube is stored too.
		/// </summary>
		public static void CreateVertex(Mesh.natureType meshNature, double majorRadius, double minorRadius, int index, double cosU, double sinU, double cosV, double sinV, bool computeNormal, IList<Point3D> vertices, IList<Vector3D> normals)
		{
			if (computeNormal)
				normals[index] = new Vector3D(cosV * cosU, cosV * sinU, sinV);

			double ring = majorRadius + minorRadius * cosV;

			vertices[index] = CreateVertex(meshNature, ring * cosU, ring * sinU, minorRadius * sinV);
		}

		/// <summary>Creates a triangle of the type the mesh nature needs; normal and texture indices, where the type
		/// has them, are the vertex indices.</summary>
		public static IndexTriangle CreateTriangle(Mesh.natureType meshNature, int v1, int v2, int v3)
		{
			return CreateTriangle(meshNature, v1, v2, v3, v1, v2, v3);
		}

		/// <summary>Creates a triangle of the type the mesh nature needs, with the given normal indices (not used by
		/// the plain natures); texture indices, where the type has them, are the vertex indices.</summary>
		public static IndexTriangle CreateTriangle(Mesh.natureType meshNature, int v1, int v2, int v3, int n1, int n2, int n3)
		{
			switch (meshNature)
			{
				case Mesh.natureType.ColorPlain:
					return new ColorTriangle(v1, v2, v3, 0, 0, 0);
				case Mesh.natureType.RichPlain:
					return new RichTriangle(v1, v2, v3);
				case Mesh.natureType.Smooth:
				case Mesh.natureType.MulticolorSmooth:
					return new SmoothTriangle(v1, v2, v3, n1, n2, n3);
				case Mesh.natureType.ColorSmooth:
					return new ColorSmoothTriangle(v1, v2, v3, n1, n2, n3, 0, 0, 0);
				case Mesh.natureType.RichSmooth:
					return new RichSmoothTriangle(v1, v2, v3, n1, n2, n3, v1, v2, v3);
				default:
					return new IndexTriangle(v1, v2, v3);
			}
		}

		/// <summary>Tessellates an outer curve and the inner curves, each regenerated with the given parameters,
		/// into the point loops of a planar region; the inner loops are null when there are no inner curves.</summary>
		public static void TessellateContours(ICurve outer, IList<ICurve> inners, RegenParams regenParams, out IList<Point3D> outerPoints, out IList<IList<Point3D>> innerPoints)
		{
			outerPoints = Tessellate(outer, regenParams);
			innerPoints = null;
			if (inners == null)
				return;

			var loops = new List<IList<Point3D>>(inners.Count);
			foreach (ICurve inner in inners)
				loops.Add(Tessellate(inner, regenParams));
			innerPoints = loops;
		}

		/// <summary>Tessellates an outer curve and the inner curves with the given chordal tolerance.</summary>
		public static void TessellateContours(ICurve outer, IList<ICurve> inners, double tolerance, out IList<Point3D> outerPoints, out IList<IList<Point3D>> innerPoints)
		{
			TessellateContours(outer, inners, new RegenParams(tolerance), out outerPoints, out innerPoints);
		}

		private static IList<Point3D> Tessellate(ICurve curve, RegenParams regenParams)
		{
			Entity entity = (Entity)curve;
			entity.Regen(regenParams);
			return entity.Vertices;
		}
	}
}
