using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>The surface as a solid of one face, made by <see cref="BuildAnalyticSurface"/>; null until then.</summary>
		internal Brep geo;

		/// <summary>
		/// Sets <see cref="geo"/>: one face on the exact form of the surface, bounded by the
		/// isocurves at the ends of the domain. Sides shrunk to a point are left out, and on a
		/// closed direction the two sides that meet make one seam edge run both ways.
		/// </summary>
		internal void BuildAnalyticSurface()
		{
			Interval du = DomainU, dv = DomainV;
			double tolerance = GetControlBoxSize().Diagonal * 1e-6;

			// Corners and sides in loop order: V start (0 to 1), U end (1 to 2), V end (3 to 2,
			// run backwards), U start (0 to 3, run backwards).
			Point3D[] corners = { PointAt(du.t0, dv.t0), PointAt(du.t1, dv.t0), PointAt(du.t1, dv.t1), PointAt(du.t0, dv.t1) };
			Curve[] sides = { IsocurveU(dv.t0), IsocurveV(du.t1), IsocurveU(dv.t1), IsocurveV(du.t0) };
			int[,] ends = { { 0, 1 }, { 1, 2 }, { 3, 2 }, { 0, 3 } };
			bool[] senses = { true, true, false, false };

			List<Point3D> vertices = new List<Point3D>();
			int[] vertexOf = new int[4];
			for (int i = 0; i < 4; i++)
			{
				vertexOf[i] = vertices.FindIndex(p => Point3D.Distance(p, corners[i]) <= tolerance);
				if (vertexOf[i] < 0)
				{
					vertexOf[i] = vertices.Count;
					vertices.Add(corners[i]);
				}
			}

			bool closedU = IsClosedU, closedV = IsClosedV;
			List<Brep.Edge> edges = new List<Brep.Edge>();
			List<Brep.OrientedEdge> loop = new List<Brep.OrientedEdge>();
			int[] edgeOf = { -1, -1, -1, -1 };
			for (int s = 0; s < 4; s++)
			{
				if (sides[s].ControlBoundingBox().Diagonal <= tolerance)
					continue;
				int twin = s == 3 && closedU ? 1 : s == 2 && closedV ? 0 : -1;
				if (twin >= 0 && edgeOf[twin] >= 0)
				{
					edgeOf[s] = edgeOf[twin];
				}
				else
				{
					edgeOf[s] = edges.Count;
					edges.Add(new Brep.Edge(sides[s], vertexOf[ends[s, 0]], vertexOf[ends[s, 1]]));
				}
				loop.Add(new Brep.OrientedEdge(edgeOf[s], senses[s]));
			}

			Brep.Face face = new Brep.Face(GetAnalyticSurface(), new Brep.Loop(loop.ToArray()), true);
			face.SetParametric(new Surface[] { this });
			geo = new Brep(vertices.ToArray(), edges.ToArray(), new Brep.Face[] { face });
		}
	}
}
