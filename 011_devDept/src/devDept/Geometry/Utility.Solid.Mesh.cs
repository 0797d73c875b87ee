using System;
using System.Drawing;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	/// <summary>
	/// Helpers of the boundary representation code that use its own types (meshes, the trim curve overlap kinds).
	/// </summary>
	public partial class Utility
	{
		/// <summary>
		/// How the second curve overlaps the first: Identical on the same path, intersectWithFirst when the first
		/// lies along a part of the second, intersectWithFirstExtended when the second lies along a part of the
		/// first, scisiIntersectionPerStranieri when each has one end on the other, Conjunct otherwise.
		/// </summary>
		internal static Coincidence coincidenceTest(ICurve first, ICurve second)
		{
			double tol = TOL6 * Math.Max(1, Math.Max(first.Length(), second.Length()));

			bool firstStartOn = PointLiesOnCurve(second, first.StartPoint, tol, out _);
			bool firstEndOn = PointLiesOnCurve(second, first.EndPoint, tol, out _);
			bool secondStartOn = PointLiesOnCurve(first, second.StartPoint, tol, out _);
			bool secondEndOn = PointLiesOnCurve(first, second.EndPoint, tol, out _);
			bool firstMidOn = PointLiesOnCurve(second, first.PointAt(first.Domain.Mid), tol, out _);
			bool secondMidOn = PointLiesOnCurve(first, second.PointAt(second.Domain.Mid), tol, out _);

			if (firstStartOn && firstEndOn && secondStartOn && secondEndOn)
				return firstMidOn && secondMidOn ? Coincidence.Identical : Coincidence.Conjunct;

			if (firstStartOn && firstEndOn && firstMidOn)
				return Coincidence.intersectWithFirst;

			if (secondStartOn && secondEndOn && secondMidOn)
				return Coincidence.intersectWithFirstExtended;

			// One end of each on the other: an overlap when those two ends are apart, a touch when they meet.
			Point3D firstEnd = firstStartOn ? first.StartPoint : firstEndOn ? first.EndPoint : null;
			Point3D secondEnd = secondStartOn ? second.StartPoint : secondEndOn ? second.EndPoint : null;
			if (firstEnd != null && secondEnd != null && Point3D.Distance(firstEnd, secondEnd) > tol)
				return Coincidence.scisiIntersectionPerStranieri;

			return Coincidence.Conjunct;
		}

		/// <summary>
		/// A mesh of the given nature on the tessellation of a face, with the face's material and color (the
		/// parent's color when the face has none) and, unless skipEdges, its edges. The texture offsets, scales
		/// and rotation place the face's texture; the points carry no texture coordinates, so they are not used
		/// here.
		/// </summary>
		internal static Mesh tessellationToMesh(Point3D[] points, IndexTriangle[] triangles, Mesh.natureType nature, float textureOffsetU, float textureScaleU,
			float textureOffsetV, float textureScaleV, float textureRotationAngle, Entity parent, Color? color, bool skipEdges, string materialName, Color? parentColor)
		{
			Mesh mesh = new Mesh(nature);
			mesh.Vertices = points;
			mesh.Triangles = triangles;
			mesh.MaterialName = materialName;

			Color? meshColor = color ?? parentColor;
			if (meshColor.HasValue)
			{
				mesh.Color = meshColor.Value;
				mesh.ColorMethod = colorMethodType.byEntity;
			}

			if (!skipEdges)
				mesh.ComputeEdges();

			return mesh;
		}
	}
}
