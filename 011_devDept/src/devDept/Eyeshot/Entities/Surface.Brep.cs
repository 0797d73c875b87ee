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
					vertices.Add(new Brep.Vertex(corners[i].X, corners[i].Y, corners[i].Z));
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

		/// <summary>
		/// The surface as a solid of one face. A surface never trimmed is bounded by its domain (see
		/// <see cref="BuildAnalyticSurface"/>); a trimmed one gets a loop for each trimming contour,
		/// each piece running along the 3D edge its trim carries or, when it carries none, along the
		/// trim lifted onto the surface. Pieces shrunk to a point are left out, and a piece that runs
		/// over an edge already made (a seam) uses that edge the other way.
		/// </summary>
		public Brep ConvertToBrep()
		{
			if (trimming == null)
			{
				BuildAnalyticSurface();
				return geo;
			}

			double tolerance = GetControlBoxSize().Diagonal * 1e-6;
			List<Point3D> vertices = new List<Point3D>();
			List<Brep.Edge> edges = new List<Brep.Edge>();
			List<Brep.Loop> loops = new List<Brep.Loop>();
			foreach (ICurve contour in Trimming.ContourList)
			{
				List<Brep.OrientedEdge> loop = new List<Brep.OrientedEdge>();
				foreach (ICurve trim in contour.GetIndividualCurves())
				{
					ICurve edge = trim is TrimCurve tc && tc.Edge != null ? tc.Edge : LiftCurve(trim, tolerance * 1e3);
					if (Point3D.Distance(edge.StartPoint, edge.EndPoint) <= tolerance && Point3D.Distance(edge.StartPoint, edge.PointAt(edge.Domain.Mid)) <= tolerance)
						continue;
					int start = VertexIndex(vertices, edge.StartPoint, tolerance);
					int end = VertexIndex(vertices, edge.EndPoint, tolerance);
					Point3D mid = edge.PointAt(edge.Domain.Mid);
					int twin = edges.FindIndex(e => (e.StartPointIndex == end && e.EndPointIndex == start) && Point3D.Distance(e.Curve.PointAt(e.Curve.Domain.Mid), mid) <= tolerance);
					if (twin >= 0)
					{
						loop.Add(new Brep.OrientedEdge(twin, false));
					}
					else
					{
						loop.Add(new Brep.OrientedEdge(edges.Count, true));
						edges.Add(new Brep.Edge(edge, start, end));
					}
				}
				if (loop.Count > 0)
					loops.Add(new Brep.Loop(loop.ToArray()));
			}

			Brep.Face face = new Brep.Face(GetAnalyticSurface(), loops.ToArray(), true);
			face.SetParametric(new Surface[] { this });
			return new Brep(vertices.ToArray(), edges.ToArray(), new Brep.Face[] { face });
		}

		/// <summary>The index of the vertex within tolerance of point, added when there is none.</summary>
		private static int VertexIndex(List<Point3D> vertices, Point3D point, double tolerance)
		{
			int index = vertices.FindIndex(p => Point3D.Distance(p, point) <= tolerance);
			if (index >= 0)
				return index;
			vertices.Add(new Brep.Vertex(point.X, point.Y, point.Z));
			return vertices.Count - 1;
		}

		/// <summary>
		/// Unless the surface is regenerated and compiled, the cached box is used; otherwise its
		/// control points, whose hull holds the surface, give the estimate.
		/// </summary>
		public override Point3D[] EstimateBoundingBox(BlockKeyedCollection blocks, LayerKeyedCollection layers)
		{
			if (RegenMode != regenType.RegenAndCompile)
				return new Point3D[] { BoxMin, BoxMax };

			List<Point3D> points = new List<Point3D>(ControlPoints.Length);
			foreach (Point4D cp in ControlPoints)
				points.Add(cp.Euclid);
			return points.ToArray();
		}
	}
}
