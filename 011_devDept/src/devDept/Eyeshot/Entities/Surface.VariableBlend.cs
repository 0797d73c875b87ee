using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// The blend surface rolled along the sections of an edge: each section gives a cross
		/// curve from its contact on the first supports to its contact on the second, the arc
		/// about the ball centre (contact minus radius times the support normal, the radius going
		/// evenly from startRadius to endRadius) for a fillet or the straight segment for a
		/// chamfer, and the cross curves are skinned. U runs along the edge and V across, from
		/// the first supports (v low) to the second, so that the trim at v low (idV) is the rail
		/// on the first supports and the one at v high (idW) the rail on the second: these two
		/// are marked as intersection trims and numbered by their place in the loop, the two end
		/// trims are left unnumbered. The supports are handed back unchanged (none is consumed,
		/// so nothing is to be relinked). FilletIntersectionNotFound when fewer than two sections
		/// are given.
		/// </summary>
		internal static ssiFailureType CreateVariableBlend(ReparamState[] statesA, ReparamState[] statesB, List<SurfaceBlendData> sections, double startRadius, double endRadius, JoinMode joinMode, bool isChamfer, double tolerance, bool extend, bool trim, bool close, bool split, bool fixStart, bool fixEnd, int idV, int idW, out Surface[] blendSurfaces, out Surface[] resultA, out Surface[] resultB, out bool relinkA, out bool relinkB)
		{
			resultA = new Surface[statesA.Length];
			for (int i = 0; i < statesA.Length; i++)
				resultA[i] = statesA[i].OriginalSurface;
			resultB = new Surface[statesB.Length];
			for (int i = 0; i < statesB.Length; i++)
				resultB[i] = statesB[i].OriginalSurface;
			relinkA = false;
			relinkB = false;
			blendSurfaces = new Surface[0];

			if (sections == null || sections.Count < 2)
				return ssiFailureType.FilletIntersectionNotFound;

			List<ICurve> crossCurves = new List<ICurve>(sections.Count);
			for (int i = 0; i < sections.Count; i++)
			{
				SurfaceBlendData section = sections[i];
				Point3D contactA = section.Points[0];
				Point3D contactB = section.Points[1];
				if (isChamfer || section.Mode == BlendMode.Chamfer)
				{
					crossCurves.Add(new Line((Point3D)contactA.Clone(), (Point3D)contactB.Clone()));
					continue;
				}

				double radius = startRadius + (endRadius - startRadius) * i / (sections.Count - 1);
				Vector3D normalA = SupportNormal(section.StartSurface, contactA, tolerance);
				Vector3D normalB = SupportNormal(section.EndSurface, contactB, tolerance);
				// Both contacts stand at radius from the ball centre along their normals.
				Point3D center = ((contactA - radius * normalA) + (contactB - radius * normalB)) / 2;
				crossCurves.Add(new Arc(center, (Point3D)contactA.Clone(), (Point3D)contactB.Clone()));
			}

			Surface[] skinned = Loft(crossCurves, Math.Min(3, crossCurves.Count - 1), false, true);
			if (skinned.Length == 0 || skinned[0] == null)
				return ssiFailureType.UnknownFailure;

			Surface blend = skinned[0];
			blend.SwapUV();
			blend.Untrim();

			ICurve[] sides = blend.Trimming.ContourList[0].GetIndividualCurves();
			for (int i = 0; i < sides.Length; i++)
			{
				bool rail = i == idV || i == idW;
				sides[i].EdgeIndex = rail ? i : -1;
				sides[i].FromBooleanIntersection = rail;
			}

			blendSurfaces = new[] { blend };
			return ssiFailureType.Success;
		}

		/// <summary>The unit normal of support at the point of it nearest to point.</summary>
		private static Vector3D SupportNormal(Surface support, Point3D point, double tolerance)
		{
			support.Project(point, tolerance, false, out double u, out double v);
			Vector3D normal = support.NormalAt(u, v);
			normal.Normalize();
			return normal;
		}
	}
}
