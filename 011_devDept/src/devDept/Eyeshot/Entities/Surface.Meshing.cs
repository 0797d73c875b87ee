using System;
using System.Collections.Generic;
using devDept.Eyeshot.Meshing;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// Trims a surface by the loops of a face (3D curves on it): each loop is brought into the
		/// parameter plane by a <see cref="SurfaceTrimmer"/>; closed loops running
		/// counter-clockwise there are outer contours, clockwise ones holes; loops left open
		/// (running round a seam) are closed by the trimmer against the domain sides. Gives one
		/// copy of the surface per outer contour, trimmed by it and the holes inside it (the
		/// whole domain is the outer contour when only holes are found). The trims the trimmer
		/// leaves out go to rejected when it is not null.
		/// </summary>
		public static Surface[] Mesh(Surface surface, ICurve[] loops, double chordalError, double angularTolerance, Dictionary<int, SizesOnCurve> meshSizes, List<ICurve> rejected)
		{
			SurfaceTrimmer trimmer = new SurfaceTrimmer(surface);
			int index = 0;
			List<ICurve> outers = new List<ICurve>(), holes = new List<ICurve>(), open = new List<ICurve>();
			foreach (ICurve loop in loops)
			{
				ICurve[] pieces = trimmer.SplitCurves(loop, ref index);
				if (pieces.Length == 0)
					continue;
				CompositeCurve uvLoop = new CompositeCurve(pieces);
				if (Point3D.Distance(uvLoop.StartPoint, uvLoop.EndPoint) > SurfaceTrimmer.GetGapTolerance(pieces, false) * 10)
					open.AddRange(pieces);
				else if (SignedArea(uvLoop) < 0)
					holes.Add(uvLoop);
				else
					outers.Add(uvLoop);
			}

			if (open.Count > 0)
			{
				List<List<ICurve>> chains = trimmer.SplitIntoLoops(open.ToArray(), true);
				double tol = SurfaceTrimmer.GetGapTolerance(open, false);
				outers.AddRange(trimmer.BuildTrimmedContours(chains, chordalError, angularTolerance, meshSizes, tol, holes, open, out ICurve[] rejectedTrims, ref index));
				if (rejected != null && rejectedTrims != null)
					rejected.AddRange(rejectedTrims);
			}

			if (outers.Count == 0 && holes.Count > 0)
				outers.Add(surface.DomainRegion().ContourList[0]);

			List<Surface> pieces3D = new List<Surface>(outers.Count);
			foreach (ICurve outer in outers)
			{
				Region outerRegion = new Region(new[] { outer }, Plane.XY);
				List<ICurve> contours = new List<ICurve> { outer };
				foreach (ICurve hole in holes)
				{
					if (outers.Count == 1 || outerRegion.IsPointInside(hole.StartPoint))
						contours.Add(hole);
				}
				Surface piece = (Surface)surface.Clone();
				foreach (ICurve contour in contours)
				{
					foreach (ICurve trim in contour.GetIndividualCurves())
					{
						if (trim is TrimCurve trimCurve)
							trimCurve.OwnerSurface = piece;
					}
				}
				piece.Trimming = new Region(contours, Plane.XY);
				pieces3D.Add(piece);
			}
			return pieces3D.ToArray();
		}

		/// <summary>The trimmed surfaces of <see cref="Mesh"/>.</summary>
		internal static Surface[] aevq(Surface surface, ICurve[] loops, double chordalError, double angularTolerance, Dictionary<int, SizesOnCurve> meshSizes = null, List<ICurve> rejected = null)
		{
			return Mesh(surface, loops, chordalError, angularTolerance, meshSizes, rejected);
		}

		/// <summary>
		/// Trims a surface by the 3D loops of a face read from a file, as <see cref="Mesh"/> does with
		/// no tessellation tolerances: one trimmed copy per outer contour; the trims left out go to
		/// rejected when it is not null.
		/// </summary>
		public static Surface[] DropLoops(Surface surface, IList<ICurve> loops, List<ICurve> rejected)
		{
			return Mesh(surface, new List<ICurve>(loops).ToArray(), 0, 0, null, rejected);
		}

		/// <summary>Twice the signed area a contour of the parameter plane encloses, from 16 samples a piece: positive counter-clockwise.</summary>
		private static double SignedArea(ICurve contour)
		{
			List<Point3D> points = new List<Point3D>();
			foreach (ICurve piece in contour.GetIndividualCurves())
			{
				Interval domain = piece.Domain;
				for (int i = 0; i < 16; i++)
					points.Add(piece.PointAt(domain.ParameterAt(i / 16.0)));
			}
			double area = 0;
			for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
				area += points[j].X * points[i].Y - points[i].X * points[j].Y;
			return area;
		}

		/// <summary>
		/// Tessellates the trimmed surface into <see cref="Entity.Vertices"/> and
		/// <see cref="Triangles"/>: a grid of the domain (as fine as <see cref="ConvertToMesh"/>
		/// takes for chordalError, and with steps no longer than maxSize when it is positive),
		/// keeping the cells whose centre lies inside <see cref="Trimming"/>. sizes and factory
		/// (the edge sizes and the mesher of a volume mesh) are not needed by the grid.
		/// </summary>
		public void Regen(double chordalError, double angularTolerance, double[] sizes, double maxSize, VolumeMesher factory)
		{
			double diagonal = GetControlBoxSize().Diagonal;
			int steps = chordalError > 0 && diagonal > 0 ? Math.Max(2, Math.Min(128, (int)Math.Ceiling(Math.Sqrt(diagonal / chordalError)))) : 16;
			if (maxSize > 0 && diagonal > 0)
				steps = Math.Max(steps, Math.Min(256, (int)Math.Ceiling(diagonal / maxSize)));

			Interval du = DomainU, dv = DomainV;
			Region region = Trimming;
			Point3D[] grid = new Point3D[(steps + 1) * (steps + 1)];
			for (int i = 0; i <= steps; i++)
				for (int j = 0; j <= steps; j++)
					grid[i * (steps + 1) + j] = PointAt(du.ParameterAt((double)i / steps), dv.ParameterAt((double)j / steps));

			int[] map = new int[grid.Length];
			for (int k = 0; k < map.Length; k++)
				map[k] = -1;
			List<Point3D> vertices = new List<Point3D>();
			List<IndexTriangle> triangles = new List<IndexTriangle>();
			for (int i = 0; i < steps; i++)
			{
				for (int j = 0; j < steps; j++)
				{
					Point3D centre = new Point3D(du.ParameterAt((i + 0.5) / steps), dv.ParameterAt((j + 0.5) / steps), 0);
					if (!region.IsPointInside(centre))
						continue;
					int a = i * (steps + 1) + j, b = a + steps + 1;
					foreach (int k in new[] { a, b, a + 1, b + 1 })
					{
						if (map[k] < 0)
						{
							map[k] = vertices.Count;
							vertices.Add(grid[k]);
						}
					}
					triangles.Add(new IndexTriangle(map[a], map[b], map[a + 1]));
					triangles.Add(new IndexTriangle(map[a + 1], map[b], map[b + 1]));
				}
			}
			Vertices = vertices.ToArray();
			Triangles = triangles.ToArray();
		}

		/// <summary>The tessellation of <see cref="Regen(double, double, double[], double, VolumeMesher)"/>.</summary>
		internal void aexr(double chordalError, double angularTolerance, double[] sizes, double maxSize, VolumeMesher factory)
		{
			Regen(chordalError, angularTolerance, sizes, maxSize, factory);
		}
	}
}
