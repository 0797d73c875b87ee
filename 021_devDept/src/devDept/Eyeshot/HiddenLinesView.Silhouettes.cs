using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	public partial class HiddenLinesView
	{
		/// <summary>
		/// Builds the hidden-lines data of a mesh given as polygons (one group of vertex indices per
		/// face: the outer loop, then the holes). The screen vertices hold the vertices as they are
		/// (x, y, z), to be projected in place by the hidden-lines pass; no face is hidden yet. The
		/// outlines are <paramref name="edges"/> or, when null and the mesh is open, the border edges
		/// of the polygons, each with the face it bounds (-1 for none). <paramref name="offset"/> is
		/// 0 at every caller and not read here.
		/// </summary>
		internal static SilhoWireData CreateSilhoWireData<T>(Entity entity, Stack<BlockReference> parents, IList<T> vertices, IList<IndexGroups> polygons, IList<IndexLine> edges, bool closed, double offset) where T : Point3D
		{
			HiddenLineWireData data = new HiddenLineWireData(entity, parents);
			data.ScreenVertices = new double[vertices.Count, 3];
			for (int i = 0; i < vertices.Count; i++)
			{
				data.ScreenVertices[i, 0] = vertices[i].X;
				data.ScreenVertices[i, 1] = vertices[i].Y;
				data.ScreenVertices[i, 2] = vertices[i].Z;
			}

			data.Faces = new SpatialRows[polygons.Count];
			// edge (low, high) -> the faces whose outer loop runs along it
			Dictionary<long, List<int>> edgeFaces = new Dictionary<long, List<int>>();
			long n = vertices.Count;
			for (int f = 0; f < polygons.Count; f++)
			{
				data.Faces[f] = new SpatialRows(polygons[f].Groups);
				int[] loop = polygons[f].Groups[0];
				for (int k = 0; k < loop.Length; k++)
				{
					long key = EdgeKey(n, loop[k], loop[(k + 1) % loop.Length]);
					if (!edgeFaces.TryGetValue(key, out List<int> faces))
						edgeFaces.Add(key, faces = new List<int>(2));
					faces.Add(f);
				}
			}

			List<EdgeLoop> outlines = new List<EdgeLoop>();
			if (edges != null)
			{
				foreach (IndexLine e in edges)
					outlines.Add(new EdgeLoop(e.V1, e.V2, edgeFaces.TryGetValue(EdgeKey(n, e.V1, e.V2), out List<int> faces) ? faces[0] : -1));
			}
			else if (!closed)
			{
				foreach (KeyValuePair<long, List<int>> pair in edgeFaces)
				{
					if (pair.Value.Count == 1)
						outlines.Add(new EdgeLoop((int)(pair.Key / n), (int)(pair.Key % n), pair.Value[0]));
				}
			}
			data.Outlines = outlines.ToArray();

			data.HiddenFlags = new bool[polygons.Count];
			data.PlaneFlags = new bool[polygons.Count];
			data.Depths = new double[polygons.Count];
			return data;
		}

		/// <summary>
		/// <see cref="CreateSilhoWireData{T}"/> for a triangle mesh.
		/// </summary>
		internal static SilhoWireData CreateSilhoWireData(Entity entity, Stack<BlockReference> parents, Point3D[] vertices, IndexTriangle[] triangles, IndexLine[] edges, bool closed, double offset)
		{
			IndexGroups[] polygons = new IndexGroups[triangles.Length];
			for (int i = 0; i < triangles.Length; i++)
				polygons[i] = new IndexGroups(triangles[i]);

			return CreateSilhoWireData(entity, parents, vertices, polygons, edges, closed, offset);
		}

		/// <summary>
		/// <see cref="CreateSilhoWireData{T}"/> for a triangle mesh given as flat arrays (x, y, z per
		/// vertex, three vertex indices per triangle).
		/// </summary>
		internal static SilhoWireData CreateSilhoWireData(Entity entity, Stack<BlockReference> parents, float[] points, int[] triangles, IndexLine[] edges, bool closed, double offset)
		{
			ToMesh(points, triangles, out Point3D[] vertices, out IndexTriangle[] tris);
			return CreateSilhoWireData(entity, parents, vertices, tris, edges, closed, offset);
		}

		/// <summary>
		/// Draws the silhouette of the entity's triangles as the camera of <paramref name="data"/>
		/// sees them: the edges between a triangle facing the viewer and one facing away, and the
		/// border edges (used by one triangle only) unless <see cref="DrawSilhouettesParams.SkipBorderEdges"/>.
		/// Meshes draw their own triangles, Breps the tessellation of their faces.
		/// </summary>
		internal static void DrawSilhouetteEdges(Entity entity, DrawSilhouettesParams data)
		{
			Point3D[] vertices;
			IndexTriangle[] triangles;
			if (entity is Mesh mesh)
			{
				vertices = mesh.Vertices;
				triangles = mesh.Triangles;
			}
			else if (entity is Brep brep)
			{
				FastMesh fastMesh = brep.GetHiddenLinesFastMesh(true);
				ToMesh(fastMesh.PointArray, fastMesh.TriangleArray, out vertices, out triangles);
			}
			else
				return;

			Camera camera = data.Viewport?.Camera;
			if (vertices == null || triangles == null || triangles.Length == 0 || camera == null)
				return;

			// The camera is brought into the entity's frame, which the block references move.
			bool perspective = camera.ProjectionMode == projectionType.Perspective;
			Point3D eye = camera.Location;
			Vector3D toViewer = -camera.ViewNormal;
			if (data.Transformation != null)
			{
				Transformation back = (Transformation)data.Transformation.Clone();
				back.Invert();
				eye = back * eye;
				toViewer = back * toViewer;
			}

			bool[] front = new bool[triangles.Length];
			for (int i = 0; i < triangles.Length; i++)
			{
				Point3D a = vertices[triangles[i].V1], b = vertices[triangles[i].V2], c = vertices[triangles[i].V3];
				double nx = (b.Y - a.Y) * (c.Z - a.Z) - (b.Z - a.Z) * (c.Y - a.Y);
				double ny = (b.Z - a.Z) * (c.X - a.X) - (b.X - a.X) * (c.Z - a.Z);
				double nz = (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
				double dx = perspective ? eye.X - a.X : toViewer.X;
				double dy = perspective ? eye.Y - a.Y : toViewer.Y;
				double dz = perspective ? eye.Z - a.Z : toViewer.Z;
				front[i] = nx * dx + ny * dy + nz * dz > 0;
			}

			Utility.GetEdgesWithoutDuplicates(triangles, vertices.Length, out LinkedList<SharedEdge>[] edges);
			List<Point3D> lines = new List<Point3D>();
			for (int i = 0; i < edges.Length; i++)
			{
				foreach (SharedEdge e in edges[i])
				{
					bool border = e.Dad == -1;
					if (border ? !data.SkipBorderEdges : front[e.Mum] != front[e.Dad])
					{
						lines.Add(vertices[i]);
						lines.Add(vertices[e.V2]);
					}
				}
			}

			if (lines.Count > 0)
				data.RenderContext.DrawLines(lines.ToArray());
		}

		private static void ToMesh(float[] points, int[] triangles, out Point3D[] vertices, out IndexTriangle[] tris)
		{
			vertices = new Point3D[points.Length / 3];
			for (int i = 0; i < vertices.Length; i++)
				vertices[i] = new Point3D(points[3 * i], points[3 * i + 1], points[3 * i + 2]);

			tris = new IndexTriangle[triangles.Length / 3];
			for (int i = 0; i < tris.Length; i++)
				tris[i] = new IndexTriangle(triangles[3 * i], triangles[3 * i + 1], triangles[3 * i + 2]);
		}
	}
}
