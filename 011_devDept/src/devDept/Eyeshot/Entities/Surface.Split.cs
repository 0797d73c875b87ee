using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// The NURBS form of the surface, set by <see cref="EnsureNurbs"/>. Every kind of surface
		/// here keeps its NURBS control net, so that form is the surface itself.
		/// </summary>
		[NonSerialized]
		internal Surface nurbsSurface;

		/// <summary>Corners of the control box last stored on the surface.</summary>
		[NonSerialized]
		internal Point3D localMin, localMax;

		/// <summary>Sets <see cref="nurbsSurface"/>.</summary>
		internal void EnsureNurbs()
		{
			nurbsSurface = this;
		}

		/// <summary>
		/// Brings a 3D curve into the (u, v) plane of the surface: its points, evenly spaced and
		/// doubled (8 to 1024) until the surface points of the (u, v) chord midpoints lie within
		/// 1e-3 of the control box diagonal from the curve, are inverted onto the surface and
		/// joined by a (u, v) polyline of degree 1. False when a point of the curve lies farther
		/// than that from the surface, or when the curve crosses the seam of a closed direction;
		/// true and null when the curve shrinks to a point of the (u, v) plane.
		/// </summary>
		public bool DropCurve(ICurve curve, out Curve uvCurve)
		{
			uvCurve = null;
			double tol = GetControlBoxSize().Diagonal * 1e-3;
			Interval domain = curve.Domain;
			Interval du = DomainU, dv = DomainV;
			bool closedU = IsClosedU, closedV = IsClosedV;
			List<Point3D> uv = null;
			for (int n = 8; n <= 1024; n *= 2)
			{
				uv = new List<Point3D>(n + 1);
				bool within = true;
				for (int i = 0; i <= n; i++)
				{
					if (!PointInversion(curve.PointAt(domain.ParameterAt((double)i / n)), tol, out double u, out double v))
						return false;
					Point3D q = new Point3D(u, v, 0);
					if (i > 0)
					{
						Point3D last = uv[i - 1];
						if (closedU && Math.Abs(q.X - last.X) > du.Length / 2 || closedV && Math.Abs(q.Y - last.Y) > dv.Length / 2)
							return false;
						if (within)
						{
							Point3D mid = curve.PointAt(domain.ParameterAt((i - 0.5) / n));
							within = Point3D.Distance(PointAt((q.X + last.X) / 2, (q.Y + last.Y) / 2), mid) <= tol;
						}
					}
					uv.Add(q);
				}
				if (within)
					break;
			}

			double length = 0;
			for (int i = 1; i < uv.Count; i++)
				length += uv[i].DistanceTo(uv[i - 1]);
			if (length > 1e-12 * Math.Max(du.Length, dv.Length))
				uvCurve = new Curve(1, uv);
			return true;
		}

		/// <summary>
		/// Rebuilds the 3D edge of the piece pieceIndex of the trimming loop contourIndex from the
		/// surface: the piece's (u, v) curve lifted onto the surface within tolerance
		/// (<see cref="LiftCurve"/>), keeping the edge index.
		/// </summary>
		internal void RebuildEdge(int contourIndex, int pieceIndex, double tolerance)
		{
			TrimCurve trim = (TrimCurve)Trimming.ContourList[contourIndex].GetIndividualCurves()[pieceIndex];
			ICurve edge = LiftCurve(trim, tolerance);
			if (trim.Edge != null)
			{
				edge.EdgeIndex = trim.Edge.EdgeIndex;
				edge.FromBooleanIntersection = trim.Edge.FromBooleanIntersection;
			}
			trim.Edge = edge;
		}

		/// <summary>
		/// Splits the trimmed domain by (u, v) curves. The trimming pieces and the curves are
		/// followed as polylines (64 chords each), cut where they cross or where a curve end
		/// touches another, and the faces of that planar graph are walked with the face on the
		/// left. Kept are the faces inside the trimming that run along some curve in its own sense
		/// (the pieces on the left of the curves), each with the loops of other parts of the graph
		/// lying in it as holes. The first piece becomes this surface's trimming, the others are
		/// added to pieces as copies. Pieces of loops are the trimming pieces and curves cut to
		/// size, keeping their edge data. The flag of the caller is not needed by this split. False
		/// when no piece is found.
		/// </summary>
		internal bool SplitByCurves(List<ICurve> curves, bool flag, List<Surface> pieces)
		{
			const int n = 64;
			Interval du = DomainU, dv = DomainV;
			double tol = 1e-5 * Math.Max(du.Length, dv.Length);
			Region original = Trimming;

			List<ICurve> sources = new List<ICurve>();
			foreach (ICurve contour in original.ContourList)
				sources.AddRange(contour.GetIndividualCurves());
			int firstCut = sources.Count;
			foreach (ICurve curve in curves)
				sources.AddRange(curve.GetIndividualCurves());

			// Polylines, and the places (polyline position k + f) where each is cut.
			Point2D[][] poly = new Point2D[sources.Count][];
			List<double>[] cuts = new List<double>[sources.Count];
			for (int s = 0; s < sources.Count; s++)
			{
				Interval d = sources[s].Domain;
				poly[s] = new Point2D[n + 1];
				for (int k = 0; k <= n; k++)
				{
					Point3D p = sources[s].PointAt(d.ParameterAt((double)k / n));
					poly[s][k] = new Point2D(p.X, p.Y);
				}
				cuts[s] = new List<double> { 0, n };
			}

			for (int a = 0; a < sources.Count; a++)
			{
				for (int b = a + 1; b < sources.Count; b++)
				{
					if (a < firstCut && b < firstCut)
						continue;
					for (int i = 0; i < n; i++)
						for (int j = 0; j < n; j++)
							if (Crossing(poly[a][i], poly[a][i + 1], poly[b][j], poly[b][j + 1], tol, out double fa, out double fb))
							{
								cuts[a].Add(i + fa);
								cuts[b].Add(j + fb);
							}
				}
			}

			// Graph: nodes welded within tol, edges between consecutive cuts of a polyline.
			List<Point2D> nodes = new List<Point2D>();
			List<GraphEdge> edges = new List<GraphEdge>();
			for (int s = 0; s < sources.Count; s++)
			{
				cuts[s].Sort();
				for (int c = 0; c + 1 < cuts[s].Count; c++)
				{
					double c0 = cuts[s][c], c1 = cuts[s][c + 1];
					if (c1 - c0 < 1e-9)
						continue;
					List<Point2D> points = new List<Point2D> { At(poly[s], c0) };
					for (int k = (int)Math.Floor(c0) + 1; k < c1; k++)
						points.Add(poly[s][k]);
					points.Add(At(poly[s], c1));
					int from = Node(nodes, points[0], tol), to = Node(nodes, points[points.Count - 1], tol);
					if (from == to && points.Count < 3)
						continue;
					Interval d = sources[s].Domain;
					edges.Add(new GraphEdge { Source = s, From = from, To = to, Points = points, T0 = d.ParameterAt(c0 / n), T1 = d.ParameterAt(c1 / n) });
				}
			}

			// Half-edge h is edge h / 2, forward when even. Outgoing half-edges by angle at each node.
			List<int>[] around = new List<int>[nodes.Count];
			for (int i = 0; i < nodes.Count; i++)
				around[i] = new List<int>();
			for (int e = 0; e < edges.Count; e++)
			{
				around[edges[e].From].Add(2 * e);
				around[edges[e].To].Add(2 * e + 1);
			}
			for (int i = 0; i < nodes.Count; i++)
				around[i].Sort((x, y) => Angle(edges, x).CompareTo(Angle(edges, y)));

			bool[] used = new bool[2 * edges.Count];
			List<List<int>> faces = new List<List<int>>(), outlines = new List<List<int>>();
			List<Point2D[]> facePolygons = new List<Point2D[]>(), outlinePolygons = new List<Point2D[]>();
			for (int h0 = 0; h0 < used.Length; h0++)
			{
				if (used[h0])
					continue;
				List<int> cycle = new List<int>();
				for (int h = h0; !used[h]; )
				{
					used[h] = true;
					cycle.Add(h);
					int end = HalfEnd(edges, h);
					List<int> list = around[end];
					int twin = list.IndexOf(h ^ 1);
					h = list[(twin - 1 + list.Count) % list.Count];
				}
				// Edges walked both ways in one cycle hang into the face: they bound nothing.
				HashSet<int> walked = new HashSet<int>(cycle);
				cycle.RemoveAll(h => walked.Contains(h ^ 1));
				if (cycle.Count == 0)
					continue;
				List<Point2D> polygon = new List<Point2D>();
				foreach (int h in cycle)
					polygon.AddRange(HalfPoints(edges, h));
				double area = 0;
				for (int i = 0; i < polygon.Count; i++)
				{
					Point2D p = polygon[i], q = polygon[(i + 1) % polygon.Count];
					area += p.X * q.Y - q.X * p.Y;
				}
				if (area > 0)
				{
					faces.Add(cycle);
					facePolygons.Add(polygon.ToArray());
				}
				else
				{
					outlines.Add(cycle);
					outlinePolygons.Add(polygon.ToArray());
				}
			}

			List<Surface> result = new List<Surface>();
			for (int f = 0; f < faces.Count; f++)
			{
				if (!original.IsPointInside(InsidePoint(facePolygons[f], tol)))
					continue;
				List<List<int>> cycles = new List<List<int>> { faces[f] };
				for (int o = 0; o < outlines.Count; o++)
				{
					Point2D probe = outlinePolygons[o][0];
					if (!Inside(facePolygons[f], probe) || OnPolygon(facePolygons[f], probe, tol))
						continue;
					// The hole belongs to the smallest face holding it.
					bool inSmaller = false;
					for (int g = 0; g < faces.Count && !inSmaller; g++)
						inSmaller = g != f && Inside(facePolygons[g], probe) && !OnPolygon(facePolygons[g], probe, tol) && Inside(facePolygons[f], facePolygons[g][0]) && !OnPolygon(facePolygons[f], facePolygons[g][0], tol);
					if (!inSmaller)
						cycles.Add(outlines[o]);
				}
				// A piece on the left of a curve runs along it in its sense, on its outer loop or on a hole.
				bool alongCurve = false;
				foreach (List<int> cycle in cycles)
					foreach (int h in cycle)
						alongCurve |= edges[h / 2].Source >= firstCut && h % 2 == 0;
				if (!alongCurve)
					continue;
				List<ICurve> loops = new List<ICurve>(cycles.Count);
				foreach (List<int> cycle in cycles)
					loops.Add(Loop(sources, edges, cycle));
				Surface piece = result.Count == 0 ? this : (Surface)Clone();
				foreach (ICurve loop in loops)
					foreach (ICurve trim in loop.GetIndividualCurves())
						((TrimCurve)trim).OwnerSurface = piece;
				piece.Trimming = new Region(loops, Plane.XY);
				result.Add(piece);
			}

			for (int i = 1; i < result.Count; i++)
				pieces.Add(result[i]);
			return result.Count > 0;
		}

		/// <summary>A piece of a polyline of the split graph, from one node to another.</summary>
		private sealed class GraphEdge
		{
			public int Source, From, To;
			public List<Point2D> Points;
			public double T0, T1;
		}

		/// <summary>True when segments ab and cd cross or touch (within tol), with the positions along each.</summary>
		private static bool Crossing(Point2D a, Point2D b, Point2D c, Point2D d, double tol, out double fa, out double fc)
		{
			fa = fc = 0;
			double rx = b.X - a.X, ry = b.Y - a.Y, sx = d.X - c.X, sy = d.Y - c.Y;
			double den = rx * sy - ry * sx;
			double lr = Math.Sqrt(rx * rx + ry * ry), ls = Math.Sqrt(sx * sx + sy * sy);
			if (lr < 1e-300 || ls < 1e-300)
				return false;
			if (Math.Abs(den) > 1e-12 * lr * ls)
			{
				fa = ((c.X - a.X) * sy - (c.Y - a.Y) * sx) / den;
				fc = ((c.X - a.X) * ry - (c.Y - a.Y) * rx) / den;
				double ea = tol / lr, ec = tol / ls;
				if (fa < -ea || fa > 1 + ea || fc < -ec || fc > 1 + ec)
					return false;
				fa = Math.Min(1, Math.Max(0, fa));
				fc = Math.Min(1, Math.Max(0, fc));
				return true;
			}
			return false;
		}

		private static Point2D At(Point2D[] poly, double c)
		{
			int k = Math.Min((int)Math.Floor(c), poly.Length - 2);
			double f = c - k;
			return new Point2D(poly[k].X + (poly[k + 1].X - poly[k].X) * f, poly[k].Y + (poly[k + 1].Y - poly[k].Y) * f);
		}

		private static int Node(List<Point2D> nodes, Point2D p, double tol)
		{
			for (int i = 0; i < nodes.Count; i++)
				if (Math.Abs(nodes[i].X - p.X) <= tol && Math.Abs(nodes[i].Y - p.Y) <= tol)
					return i;
			nodes.Add(p);
			return nodes.Count - 1;
		}

		private static int HalfEnd(List<GraphEdge> edges, int h)
		{
			return h % 2 == 0 ? edges[h / 2].To : edges[h / 2].From;
		}

		private static List<Point2D> HalfPoints(List<GraphEdge> edges, int h)
		{
			List<Point2D> points = new List<Point2D>(edges[h / 2].Points);
			if (h % 2 == 1)
				points.Reverse();
			points.RemoveAt(points.Count - 1);
			return points;
		}

		/// <summary>Direction angle of the first chord of a half-edge.</summary>
		private static double Angle(List<GraphEdge> edges, int h)
		{
			List<Point2D> points = edges[h / 2].Points;
			Point2D p = h % 2 == 0 ? points[0] : points[points.Count - 1];
			Point2D q = h % 2 == 0 ? points[1] : points[points.Count - 2];
			return Math.Atan2(q.Y - p.Y, q.X - p.X);
		}

		/// <summary>A point just left of the middle of the longest chord of a loop running anticlockwise.</summary>
		private static Point3D InsidePoint(Point2D[] polygon, double tol)
		{
			int best = 0;
			double longest = -1;
			for (int i = 0; i < polygon.Length; i++)
			{
				Point2D p = polygon[i], q = polygon[(i + 1) % polygon.Length];
				double l = Math.Sqrt((q.X - p.X) * (q.X - p.X) + (q.Y - p.Y) * (q.Y - p.Y));
				if (l > longest)
				{
					longest = l;
					best = i;
				}
			}
			Point2D a = polygon[best], b = polygon[(best + 1) % polygon.Length];
			double offset = Math.Min(100 * tol, longest / 4) / longest;
			return new Point3D((a.X + b.X) / 2 - (b.Y - a.Y) * offset, (a.Y + b.Y) / 2 + (b.X - a.X) * offset, 0);
		}

		private static bool Inside(Point2D[] polygon, Point2D p)
		{
			bool inside = false;
			for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
				if ((polygon[i].Y > p.Y) != (polygon[j].Y > p.Y) &&
					p.X < (polygon[j].X - polygon[i].X) * (p.Y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) + polygon[i].X)
					inside = !inside;
			return inside;
		}

		private static bool OnPolygon(Point2D[] polygon, Point2D p, double tol)
		{
			foreach (Point2D q in polygon)
				if (Math.Abs(q.X - p.X) <= tol && Math.Abs(q.Y - p.Y) <= tol)
					return true;
			return false;
		}

		/// <summary>
		/// The loop of a cycle of half-edges: runs of one source make one piece, the source cut
		/// to that run (turned round when walked backwards) with its edge cut to match.
		/// </summary>
		private ICurve Loop(List<ICurve> sources, List<GraphEdge> edges, List<int> cycle)
		{
			// Start at a change of source so that no run is cut in two.
			int start = 0;
			for (int i = 0; i < cycle.Count; i++)
			{
				int prev = cycle[(i - 1 + cycle.Count) % cycle.Count];
				if (!Continues(edges, prev, cycle[i]))
				{
					start = i;
					break;
				}
			}

			List<ICurve> loop = new List<ICurve>();
			for (int i = 0; i < cycle.Count; )
			{
				int h = cycle[(start + i) % cycle.Count];
				GraphEdge first = edges[h / 2];
				double t0 = h % 2 == 0 ? first.T0 : first.T1, t1 = h % 2 == 0 ? first.T1 : first.T0;
				int j = i + 1;
				while (j < cycle.Count && Continues(edges, cycle[(start + j - 1) % cycle.Count], cycle[(start + j) % cycle.Count]))
				{
					GraphEdge next = edges[cycle[(start + j) % cycle.Count] / 2];
					t1 = cycle[(start + j) % cycle.Count] % 2 == 0 ? next.T1 : next.T0;
					j++;
				}
				loop.Add(Piece(sources[first.Source], Math.Min(t0, t1), Math.Max(t0, t1), t0 > t1));
				i = j;
			}
			return loop.Count == 1 ? loop[0] : new CompositeCurve(loop);
		}

		private static bool Continues(List<GraphEdge> edges, int a, int b)
		{
			GraphEdge ea = edges[a / 2], eb = edges[b / 2];
			if (ea.Source != eb.Source || a % 2 != b % 2)
				return false;
			return a % 2 == 0 ? ea.T1 == eb.T0 : ea.T0 == eb.T1;
		}

		/// <summary>The part [t0, t1] of a (u, v) curve as a trim of this surface, with its edge cut to match.</summary>
		private TrimCurve Piece(ICurve source, double t0, double t1, bool reversed)
		{
			Interval d = source.Domain;
			ICurve sub = source;
			if (!(Math.Abs(t0 - d.t0) <= 1e-12 * d.Length && Math.Abs(t1 - d.t1) <= 1e-12 * d.Length) && !source.SubCurve(t0, t1, out sub))
				sub = source;
			Curve nurbs = sub as Curve ?? sub.GetNurbsForm();
			TrimCurve from = source as TrimCurve;
			ICurve edge = null;
			if (from != null && from.Edge != null)
			{
				Point3D a = PointAt(sub.StartPoint.X, sub.StartPoint.Y), b = PointAt(sub.EndPoint.X, sub.EndPoint.Y);
				from.Edge.ClosestPointTo(a, out double e0);
				from.Edge.ClosestPointTo(b, out double e1);
				if (from.Edge.SubCurve(Math.Min(e0, e1), Math.Max(e0, e1), out edge))
				{
					if (e0 > e1)
						edge.Reverse();
					edge.EdgeIndex = from.Edge.EdgeIndex;
					edge.FromBooleanIntersection = from.Edge.FromBooleanIntersection;
				}
				else
					edge = null;
			}
			TrimCurve piece = ((Curve)nurbs.Clone()).CreateTrimCurve(null);
			piece.Edge = edge ?? LiftCurve(piece, GetControlBoxSize().Diagonal * 1e-5);
			piece.EdgeIndex = source.EdgeIndex;
			piece.FromBooleanIntersection = source.FromBooleanIntersection;
			if (from != null)
			{
				piece.Index = from.Index;
				piece.ContourInfo = from.ContourInfo;
				piece.BoundingFaces = from.BoundingFaces;
				piece.isAuxiliary = from.isAuxiliary;
			}
			if (reversed)
				piece.Reverse();
			return piece;
		}
	}
}
