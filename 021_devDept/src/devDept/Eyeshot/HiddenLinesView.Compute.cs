using System;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Work unit that computes the hidden-line view of the entities of a workspace as seen from a
	/// viewport: the visible parts of mesh edges, mesh silhouettes and curve wires, as 2D paths in
	/// the view plane (x along the camera right axis, y along its up axis).
	/// </summary>
	public partial class HiddenLinesView : WorkUnit
	{
		/// <summary>
		/// A computed 2D curve and the entity it comes from.
		/// </summary>
		public abstract class HdlCurve
		{
			protected HdlCurve(Entity entity)
			{
				Entity = entity;
			}

			/// <summary>
			/// Gets the entity the curve comes from.
			/// </summary>
			public Entity Entity { get; private set; }
		}

		/// <summary>
		/// A computed polyline in the view plane.
		/// </summary>
		public class HdlLinearPath : HdlCurve
		{
			public HdlLinearPath(Point2D[] vertices, Entity entity) : base(entity)
			{
				Vertices = vertices;
			}

			/// <summary>
			/// Gets the polyline vertices.
			/// </summary>
			public Point2D[] Vertices { get; private set; }
		}

		/// <summary>
		/// A mesh edge that remembers which solid edge (trim curve) it lies on, -1 for none.
		/// </summary>
		public class ClassifiedEdge : IndexLine
		{
			/// <summary>
			/// Index of the solid edge the mesh edge lies on, -1 when it lies on none.
			/// </summary>
			internal int EdgeIndex;

			public ClassifiedEdge(int v1, int v2, int edgeIndex) : base(v1, v2)
			{
				EdgeIndex = edgeIndex;
			}
		}

		private static readonly HdlCurve[] none = new HdlCurve[0];

		/// <summary>
		/// Builds ahead of a hidden-lines draw the silhouette edges each mesh otherwise makes on its
		/// first silhouette draw, for <paramref name="entities"/> and the entities of the blocks
		/// (from <see cref="PreProcessSilhouettesParams.Blocks"/>) their block references show.
		/// </summary>
		internal static void PreProcessSilhouettesForDraw(IList<Entity> entities, PreProcessSilhouettesParams data)
		{
			foreach (Entity ent in entities)
			{
				if (ent is BlockReference br)
				{
					if (data.Blocks != null && data.Blocks.TryGetValue(br.BlockName, out Block block))
						PreProcessSilhouettesForDraw(block.Entities, data);
				}
				else if (ent is Mesh mesh && !mesh.LightWeight && mesh.silhouetteEdges == null)
					mesh.silhouetteEdges = Utility.GetEdgesWithoutDuplicates(mesh.Triangles, mesh.Vertices.Length);
			}
		}

		public HiddenLinesView(HiddenLinesViewSettings settings)
		{
			HdlViewSettings = settings;
			Edges = Silhouettes = Wires = none;
			HiddenEdges = HiddenSilhouettes = HiddenWires = none;
		}

		/// <summary>
		/// Gets the settings the view is computed with.
		/// </summary>
		public HiddenLinesViewSettings HdlViewSettings { get; private set; }

		/// <summary>Gets the visible parts of the mesh edges.</summary>
		public HdlCurve[] Edges { get; private set; }

		/// <summary>Gets the visible parts of the mesh silhouettes.</summary>
		public HdlCurve[] Silhouettes { get; private set; }

		/// <summary>Gets the visible parts of the curves.</summary>
		public HdlCurve[] Wires { get; private set; }

		/// <summary>Gets the hidden parts of the mesh edges, when the settings keep them.</summary>
		public HdlCurve[] HiddenEdges { get; private set; }

		/// <summary>Gets the hidden parts of the mesh silhouettes, when the settings keep them.</summary>
		public HdlCurve[] HiddenSilhouettes { get; private set; }

		/// <summary>Gets the hidden parts of the curves, when the settings keep them.</summary>
		public HdlCurve[] HiddenWires { get; private set; }

		/// <summary>A 3D segment to test and the entity and kind it belongs to.</summary>
		private struct Segment
		{
			public Point3D P0, P1;
			public Entity Entity;
			public HiddenLinesViewSettings.lineType Kind;
		}

		/// <summary>Camera frame: the projection is orthographic or perspective through Eye.</summary>
		private sealed class Projector
		{
			public double Ex, Ey, Ez;       // camera location
			public double Xx, Xy, Xz;       // right axis
			public double Yx, Yy, Yz;       // up axis
			public double Zx, Zy, Zz;       // back axis, toward the viewer
			public double OffX, OffY;       // target in view coordinates
			public double Distance;
			public bool Perspective;

			/// <summary>Distance of the point in front of the camera.</summary>
			public double Depth(double x, double y, double z)
			{
				return -((x - Ex) * Zx + (y - Ey) * Zy + (z - Ez) * Zz);
			}

			public void Project(Point3D p, out double u, out double v, out double w)
			{
				double dx = p.X - Ex, dy = p.Y - Ey, dz = p.Z - Ez;
				u = dx * Xx + dy * Xy + dz * Xz;
				v = dx * Yx + dy * Yy + dz * Yz;
				w = -(dx * Zx + dy * Zy + dz * Zz);
				if (Perspective && w > 0)
				{
					u *= Distance / w;
					v *= Distance / w;
				}
				u += OffX;
				v += OffY;
			}

			/// <summary>Unit direction from the point toward the viewer.</summary>
			public void TowardViewer(double x, double y, double z, out double dx, out double dy, out double dz)
			{
				if (Perspective)
				{
					dx = Ex - x; dy = Ey - y; dz = Ez - z;
					double len = Math.Sqrt(dx * dx + dy * dy + dz * dz);
					if (len > 0) { dx /= len; dy /= len; dz /= len; }
				}
				else
				{
					dx = Zx; dy = Zy; dz = Zz;
				}
			}
		}

		/// <summary>A mesh triangle, projected, that can hide lines.</summary>
		private struct Occluder
		{
			public Point3D A, B, C;
			public double[] U, V;   // projected corners
			public double MinU, MaxU, MinV, MaxV;
		}

		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			HiddenLinesViewSettings settings = HdlViewSettings;
			Projector proj = CreateProjector(settings.Viewport.Camera);

			List<Occluder> occluders = new List<Occluder>();
			List<Segment> segments = new List<Segment>();
			double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue;
			double maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;

			// An exploded view hides no line.
			bool hides = !(settings is HiddenLinesViewSettingsEx ex && ex.hdlViewMode == hiddenLinesViewType.ExplodedLines);

			foreach (Entity ent in settings.Entities)
			{
				if (ent == null || !ent.Visible)
					continue;

				// A transparent mesh hides nothing unless the settings ignore transparency.
				if (ent is Mesh mesh)
					CollectMesh(mesh, proj, hides && (settings.IgnoreTransparency || mesh.Color.A == 255) ? occluders : new List<Occluder>(), segments);
				else if (ent is ICurve)
					CollectCurve(ent, segments);
			}

			foreach (Segment s in segments)
			{
				Grow(s.P0, ref minX, ref minY, ref minZ, ref maxX, ref maxY, ref maxZ);
				Grow(s.P1, ref minX, ref minY, ref minZ, ref maxX, ref maxY, ref maxZ);
			}
			foreach (Occluder o in occluders)
			{
				Grow(o.A, ref minX, ref minY, ref minZ, ref maxX, ref maxY, ref maxZ);
				Grow(o.B, ref minX, ref minY, ref minZ, ref maxX, ref maxY, ref maxZ);
				Grow(o.C, ref minX, ref minY, ref minZ, ref maxX, ref maxY, ref maxZ);
			}

			double diagonal = segments.Count == 0 ? 1 : Math.Sqrt((maxX - minX) * (maxX - minX) + (maxY - minY) * (maxY - minY) + (maxZ - minZ) * (maxZ - minZ));
			double tolerance = Math.Max(diagonal, 1e-9) * 1e-7;

			OccluderGrid grid = new OccluderGrid(occluders);

			List<HdlCurve>[] visible = { new List<HdlCurve>(), new List<HdlCurve>(), new List<HdlCurve>() };
			List<HdlCurve>[] hidden = { new List<HdlCurve>(), new List<HdlCurve>(), new List<HdlCurve>() };

			for (int i = 0; i < segments.Count; i++)
			{
				if ((i & 63) == 0 && !UpdateProgressAndCheckCancelled(i, segments.Count, "Computing hidden lines", worker, doWorkEventArgs))
					return;

				ClassifySegment(segments[i], proj, grid, tolerance, visible[(int)segments[i].Kind], settings.KeepHiddenSegments ? hidden[(int)segments[i].Kind] : null);
			}

			Edges = visible[(int)HiddenLinesViewSettings.lineType.Edge].ToArray();
			Silhouettes = visible[(int)HiddenLinesViewSettings.lineType.Silho].ToArray();
			Wires = visible[(int)HiddenLinesViewSettings.lineType.Wire].ToArray();
			HiddenEdges = hidden[(int)HiddenLinesViewSettings.lineType.Edge].ToArray();
			HiddenSilhouettes = hidden[(int)HiddenLinesViewSettings.lineType.Silho].ToArray();
			HiddenWires = hidden[(int)HiddenLinesViewSettings.lineType.Wire].ToArray();
		}

		private static void Grow(Point3D p, ref double minX, ref double minY, ref double minZ, ref double maxX, ref double maxY, ref double maxZ)
		{
			minX = Math.Min(minX, p.X); maxX = Math.Max(maxX, p.X);
			minY = Math.Min(minY, p.Y); maxY = Math.Max(maxY, p.Y);
			minZ = Math.Min(minZ, p.Z); maxZ = Math.Max(maxZ, p.Z);
		}

		private static Projector CreateProjector(Camera camera)
		{
			camera.GetFrame(out Point3D origin, out Vector3D x, out Vector3D y, out Vector3D z);
			Projector p = new Projector
			{
				Ex = origin.X, Ey = origin.Y, Ez = origin.Z,
				Xx = x.X, Xy = x.Y, Xz = x.Z,
				Yx = y.X, Yy = y.Y, Yz = y.Z,
				Zx = z.X, Zy = z.Y, Zz = z.Z,
				Distance = camera.Distance,
				Perspective = camera.ProjectionMode == projectionType.Perspective
			};
			// View coordinates are measured from the world origin, so that in a plan view they read
			// as the world x and y.
			Point3D t = camera.Target;
			p.OffX = t.X * x.X + t.Y * x.Y + t.Z * x.Z;
			p.OffY = t.X * y.X + t.Y * y.Y + t.Z * y.Z;
			return p;
		}

		/// <summary>
		/// Adds the mesh triangles as occluders, its edges (or its free edges when it has none) and
		/// the silhouette: the edges between a triangle facing the viewer and one facing away.
		/// </summary>
		private static void CollectMesh(Mesh mesh, Projector proj, List<Occluder> occluders, List<Segment> segments)
		{
			Point3D[] vertices = mesh.Vertices;
			IndexTriangle[] triangles = mesh.Triangles;
			if (vertices == null || triangles == null)
				return;

			// edge (low, high) -> front-facing count, back-facing count
			Dictionary<long, int[]> edgeFacing = new Dictionary<long, int[]>();
			long n = vertices.Length;

			foreach (IndexTriangle tri in triangles)
			{
				Point3D a = vertices[tri.V1], b = vertices[tri.V2], c = vertices[tri.V3];

				Occluder o = new Occluder { A = a, B = b, C = c, U = new double[3], V = new double[3] };
				proj.Project(a, out o.U[0], out o.V[0], out _);
				proj.Project(b, out o.U[1], out o.V[1], out _);
				proj.Project(c, out o.U[2], out o.V[2], out _);
				o.MinU = Math.Min(o.U[0], Math.Min(o.U[1], o.U[2]));
				o.MaxU = Math.Max(o.U[0], Math.Max(o.U[1], o.U[2]));
				o.MinV = Math.Min(o.V[0], Math.Min(o.V[1], o.V[2]));
				o.MaxV = Math.Max(o.V[0], Math.Max(o.V[1], o.V[2]));
				occluders.Add(o);

				double nx = (b.Y - a.Y) * (c.Z - a.Z) - (b.Z - a.Z) * (c.Y - a.Y);
				double ny = (b.Z - a.Z) * (c.X - a.X) - (b.X - a.X) * (c.Z - a.Z);
				double nz = (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
				proj.TowardViewer(a.X, a.Y, a.Z, out double dx, out double dy, out double dz);
				// 0: faces the viewer; 1: faces away or is seen edge-on (its outline is where a
				// facing triangle ends).
				double facing = (nx * dx + ny * dy + nz * dz) / Math.Max(Math.Sqrt(nx * nx + ny * ny + nz * nz), double.Epsilon);
				int side = facing > 1e-9 ? 0 : 1;

				CountFacing(edgeFacing, n, tri.V1, tri.V2, side);
				CountFacing(edgeFacing, n, tri.V2, tri.V3, side);
				CountFacing(edgeFacing, n, tri.V3, tri.V1, side);
			}

			HashSet<long> meshEdges = new HashSet<long>();
			IndexLine[] edges = mesh.Edges;
			if (edges != null && edges.Length > 0)
			{
				foreach (IndexLine e in edges)
				{
					meshEdges.Add(EdgeKey(n, e.V1, e.V2));
					segments.Add(new Segment { P0 = vertices[e.V1], P1 = vertices[e.V2], Entity = mesh, Kind = HiddenLinesViewSettings.lineType.Edge });
				}
			}
			else
			{
				foreach (KeyValuePair<long, int[]> pair in edgeFacing)
				{
					if (pair.Value[0] + pair.Value[1] == 1)
					{
						meshEdges.Add(pair.Key);
						segments.Add(new Segment { P0 = vertices[pair.Key / n], P1 = vertices[pair.Key % n], Entity = mesh, Kind = HiddenLinesViewSettings.lineType.Edge });
					}
				}
			}

			foreach (KeyValuePair<long, int[]> pair in edgeFacing)
			{
				if (pair.Value[0] > 0 && pair.Value[1] > 0 && !meshEdges.Contains(pair.Key))
					segments.Add(new Segment { P0 = vertices[pair.Key / n], P1 = vertices[pair.Key % n], Entity = mesh, Kind = HiddenLinesViewSettings.lineType.Silho });
			}
		}

		private static long EdgeKey(long n, int i, int j)
		{
			return i < j ? i * n + j : j * n + i;
		}

		private static void CountFacing(Dictionary<long, int[]> edgeFacing, long n, int i, int j, int side)
		{
			long key = EdgeKey(n, i, j);
			if (!edgeFacing.TryGetValue(key, out int[] count))
			{
				count = new int[2];
				edgeFacing.Add(key, count);
			}
			count[side]++;
		}

		/// <summary>
		/// Adds the curve as wire segments, along its tessellation (or sampled when it has none).
		/// </summary>
		private static void CollectCurve(Entity entity, List<Segment> segments)
		{
			Point3D[] points = entity.Vertices;
			if (points == null || points.Length < 2)
			{
				ICurve curve = (ICurve)entity;
				const int samples = 32;
				points = new Point3D[samples + 1];
				for (int i = 0; i <= samples; i++)
					points[i] = curve.PointAt(curve.Domain.ParameterAt((double)i / samples));
			}

			for (int i = 0; i < points.Length - 1; i++)
				segments.Add(new Segment { P0 = points[i], P1 = points[i + 1], Entity = entity, Kind = HiddenLinesViewSettings.lineType.Wire });
		}

		/// <summary>
		/// Splits the projected segment where it crosses the outlines of the triangles in front of
		/// it, tests the middle of each piece and adds the runs of visible (and hidden) pieces.
		/// </summary>
		private static void ClassifySegment(Segment s, Projector proj, OccluderGrid grid, double tolerance, List<HdlCurve> visible, List<HdlCurve> hidden)
		{
			proj.Project(s.P0, out double u0, out double v0, out double w0);
			proj.Project(s.P1, out double u1, out double v1, out double w1);

			// A segment seen end-on draws nothing.
			if (Math.Abs(u1 - u0) + Math.Abs(v1 - v0) <= tolerance)
				return;

			List<int> candidates = grid.Query(Math.Min(u0, u1), Math.Max(u0, u1), Math.Min(v0, v1), Math.Max(v0, v1));

			List<double> cuts = new List<double> { 0, 1 };
			foreach (int index in candidates)
			{
				Occluder o = grid.Occluders[index];
				for (int k = 0; k < 3; k++)
				{
					int k1 = (k + 1) % 3;
					if (CrossAt(u0, v0, u1, v1, o.U[k], o.V[k], o.U[k1], o.V[k1], out double t))
						cuts.Add(t);
				}
			}
			cuts.Sort();

			double runStart = 0;
			bool runVisible = true;
			bool first = true;
			double last = 0;

			for (int i = 0; i < cuts.Count - 1; i++)
			{
				double t0 = cuts[i], t1 = cuts[i + 1];
				if (t1 - t0 < 1e-9)
					continue;

				double tm = (t0 + t1) * 0.5;
				bool isVisible = IsVisible(s, proj, grid, u0 + (u1 - u0) * tm, v0 + (v1 - v0) * tm, tm, w0, w1, tolerance);
				if (first)
				{
					runStart = t0;
					runVisible = isVisible;
					first = false;
				}
				else if (isVisible != runVisible)
				{
					AddRun(s, u0, v0, u1, v1, runStart, t0, runVisible ? visible : hidden);
					runStart = t0;
					runVisible = isVisible;
				}
				last = t1;
			}

			if (!first)
				AddRun(s, u0, v0, u1, v1, runStart, last, runVisible ? visible : hidden);
		}

		private static void AddRun(Segment s, double u0, double v0, double u1, double v1, double t0, double t1, List<HdlCurve> output)
		{
			if (output == null)
				return;

			Point2D a = new Point2D(u0 + (u1 - u0) * t0, v0 + (v1 - v0) * t0);
			Point2D b = new Point2D(u0 + (u1 - u0) * t1, v0 + (v1 - v0) * t1);
			output.Add(new HdlLinearPath(new Point2D[] { a, b }, s.Entity));
		}

		/// <summary>
		/// Parameter on the first segment where it properly crosses the second one.
		/// </summary>
		private static bool CrossAt(double ax, double ay, double bx, double by, double cx, double cy, double dx, double dy, out double t)
		{
			t = 0;
			double rx = bx - ax, ry = by - ay, sx = dx - cx, sy = dy - cy;
			double denom = rx * sy - ry * sx;
			if (Math.Abs(denom) < 1e-15)
				return false;

			double qx = cx - ax, qy = cy - ay;
			t = (qx * sy - qy * sx) / denom;
			double w = (qx * ry - qy * rx) / denom;
			return t > 0 && t < 1 && w >= 0 && w <= 1;
		}

		/// <summary>
		/// Tells whether the point at screen parameter t of the segment is seen: no triangle lies
		/// between it and the viewer.
		/// </summary>
		private static bool IsVisible(Segment s, Projector proj, OccluderGrid grid, double u, double v, double t, double w0, double w1, double tolerance)
		{
			// Screen parameter to segment parameter: in perspective 1/depth runs linearly on screen.
			double param = t;
			if (proj.Perspective && w0 > 0 && w1 > 0)
				param = t * w0 / ((1 - t) * w1 + t * w0);

			double px = s.P0.X + (s.P1.X - s.P0.X) * param;
			double py = s.P0.Y + (s.P1.Y - s.P0.Y) * param;
			double pz = s.P0.Z + (s.P1.Z - s.P0.Z) * param;
			proj.TowardViewer(px, py, pz, out double dx, out double dy, out double dz);

			List<int> cell = grid.CellAt(u, v);
			if (cell == null)
				return true;

			foreach (int index in cell)
			{
				Occluder o = grid.Occluders[index];
				if (u < o.MinU || u > o.MaxU || v < o.MinV || v > o.MaxV)
					continue;

				double hit = RayTriangle(px, py, pz, dx, dy, dz, o.A, o.B, o.C);
				if (hit > tolerance)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Distance along the ray to the triangle, or -1 when the ray misses it.
		/// </summary>
		private static double RayTriangle(double ox, double oy, double oz, double dx, double dy, double dz, Point3D a, Point3D b, Point3D c)
		{
			double e1x = b.X - a.X, e1y = b.Y - a.Y, e1z = b.Z - a.Z;
			double e2x = c.X - a.X, e2y = c.Y - a.Y, e2z = c.Z - a.Z;
			double px = dy * e2z - dz * e2y, py = dz * e2x - dx * e2z, pz = dx * e2y - dy * e2x;
			double det = e1x * px + e1y * py + e1z * pz;
			if (Math.Abs(det) < 1e-18)
				return -1;

			double inv = 1 / det;
			double tx = ox - a.X, ty = oy - a.Y, tz = oz - a.Z;
			double u = (tx * px + ty * py + tz * pz) * inv;
			if (u < 0 || u > 1)
				return -1;

			double qx = ty * e1z - tz * e1y, qy = tz * e1x - tx * e1z, qz = tx * e1y - ty * e1x;
			double v = (dx * qx + dy * qy + dz * qz) * inv;
			if (v < 0 || u + v > 1)
				return -1;

			return (e2x * qx + e2y * qy + e2z * qz) * inv;
		}

		/// <summary>
		/// Sorts faces between the two sides of a split of a screen box: <paramref name="first"/>
		/// gets the faces whose screen box overlaps the box [minX, maxX] x [minY, maxY],
		/// <paramref name="second"/> those that reach past its maximum x or y, into the next part.
		/// A face that does both goes to both. The face box comes from its outer loop, whose
		/// vertex indices address the rows of <paramref name="screenVertices"/> (x, y, depth).
		/// </summary>
		internal static void SplitIndices(double minX, double maxX, double minY, double maxY, SpatialRows[] faces, double[,] screenVertices, IList<int> indices, out List<int> first, out List<int> second)
		{
			first = new List<int>();
			second = new List<int>();
			if (indices == null)
				return;

			foreach (int index in indices)
			{
				double fMinX = double.MaxValue, fMaxX = double.MinValue, fMinY = double.MaxValue, fMaxY = double.MinValue;
				foreach (int v in faces[index].Rows[0])
				{
					double x = screenVertices[v, 0], y = screenVertices[v, 1];
					if (x < fMinX) fMinX = x;
					if (x > fMaxX) fMaxX = x;
					if (y < fMinY) fMinY = y;
					if (y > fMaxY) fMaxY = y;
				}

				if (fMaxX >= minX && fMinX <= maxX && fMaxY >= minY && fMinY <= maxY)
					first.Add(index);

				if (fMaxX > maxX || fMaxY > maxY)
					second.Add(index);
			}
		}

		/// <summary>
		/// Uniform grid over the projected triangles, to find those that may cover a screen box.
		/// </summary>
		private sealed class OccluderGrid
		{
			public readonly List<Occluder> Occluders;
			private readonly List<int>[] cells;
			private readonly int size;
			private readonly double minU, minV, cellU, cellV;

			public OccluderGrid(List<Occluder> occluders)
			{
				Occluders = occluders;
				size = Math.Max(1, Math.Min(256, (int)Math.Sqrt(occluders.Count)));
				cells = new List<int>[size * size];

				double maxU = double.MinValue, maxV = double.MinValue;
				minU = double.MaxValue;
				minV = double.MaxValue;
				foreach (Occluder o in occluders)
				{
					minU = Math.Min(minU, o.MinU); maxU = Math.Max(maxU, o.MaxU);
					minV = Math.Min(minV, o.MinV); maxV = Math.Max(maxV, o.MaxV);
				}
				cellU = occluders.Count == 0 ? 1 : Math.Max((maxU - minU) / size, 1e-12);
				cellV = occluders.Count == 0 ? 1 : Math.Max((maxV - minV) / size, 1e-12);

				for (int i = 0; i < occluders.Count; i++)
				{
					Occluder o = occluders[i];
					GetRange(o.MinU, o.MaxU, o.MinV, o.MaxV, out int i0, out int i1, out int j0, out int j1);
					for (int j = j0; j <= j1; j++)
						for (int k = i0; k <= i1; k++)
						{
							List<int> cell = cells[j * size + k];
							if (cell == null)
								cells[j * size + k] = cell = new List<int>();
							cell.Add(i);
						}
				}
			}

			private void GetRange(double u0, double u1, double v0, double v1, out int i0, out int i1, out int j0, out int j1)
			{
				i0 = Clamp((int)Math.Floor((u0 - minU) / cellU));
				i1 = Clamp((int)Math.Floor((u1 - minU) / cellU));
				j0 = Clamp((int)Math.Floor((v0 - minV) / cellV));
				j1 = Clamp((int)Math.Floor((v1 - minV) / cellV));
			}

			private int Clamp(int i)
			{
				return i < 0 ? 0 : i >= size ? size - 1 : i;
			}

			/// <summary>Triangles listed in the cell that holds the screen point, or null.</summary>
			public List<int> CellAt(double u, double v)
			{
				if (Occluders.Count == 0)
					return null;

				GetRange(u, u, v, v, out int i, out _, out int j, out _);
				return cells[j * size + i];
			}

			/// <summary>Triangles whose projected box overlaps the given box.</summary>
			public List<int> Query(double u0, double u1, double v0, double v1)
			{
				List<int> result = new List<int>();
				if (Occluders.Count == 0)
					return result;

				HashSet<int> seen = new HashSet<int>();
				GetRange(u0, u1, v0, v1, out int i0, out int i1, out int j0, out int j1);
				for (int j = j0; j <= j1; j++)
					for (int k = i0; k <= i1; k++)
					{
						List<int> cell = cells[j * size + k];
						if (cell == null)
							continue;
						foreach (int index in cell)
						{
							Occluder o = Occluders[index];
							if (o.MaxU < u0 || o.MinU > u1 || o.MaxV < v0 || o.MinV > v1)
								continue;
							if (seen.Add(index))
								result.Add(index);
						}
					}
				return result;
			}
		}
	}
}
