/*
 * Builds a 2D Delaunay triangulation from scattered points and optional boundary loops, then
 * outputs it as a mesh or as vertex and index arrays. Each point is mapped to integer coordinates
 * on a square grid. When there is a contour, ProcessContours ear-clips the outer loop and its
 * holes first. With no contour, TriangulateInternal starts from two triangles covering the square
 * box. ProcessTriangulation then inserts each unconnected vertex: it removes the triangles whose
 * circumcircle contains the vertex and joins the open edges to it. The vertices, triangles and
 * per-vertex adjacency lists are shared state, and every insertion updates all three.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ComponentModel;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Triangulation
{
	/// <summary>
	/// Runs as a WorkUnit: DoWork stores the mesh, and the public Triangulate overload returns
	/// plain arrays. Both end in TriangulateInternal, so the buffers must be filled by a
	/// constructor before either is called.
	/// </summary>
	[Obsolete("Delaunay class is deprecated, please use UtilityEx.Triangulate() method instead.")]
	public class Delaunay : WorkUnit
	{
		#region FIELDS
		/// <summary>
		/// Vertex buffer; its positions are the indices used by every triangle and by the adjacency
		/// list.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal List<TriangulationVertex> vertices;			// Vertices in the buffer
		protected LinkedList<DelaunayTriangle> triangles;			// Triangles in the buffer
		/// <summary>
		/// Entry i lists the nodes of the triangles list that use vertex i, so a triangle can be
		/// found from a vertex and unlinked in constant time. It must stay parallel to vertices,
		/// with one entry per vertex.
		/// </summary>
		protected List<LinkedList<LinkedListNode<DelaunayTriangle>>> adjacency; // adiacency relations by vertex
		/// <summary>
		/// Loop 0 is the outer contour and the rest are holes; PointInPolygon uses them to discard
		/// points that fall outside the region.
		/// </summary>
		protected IList<Point3D>[] loops;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private devDept.Eyeshot.Entities.Mesh resultMesh;			// Temporary mesh to be used by the worker thread
		protected Point3D brMin;							// Bounding box min point
		protected Size2D brRange;							// Bounding box size
		/// <summary>
		/// Grid coordinates run from 0 to 1048576 along each side of the square box that starts at
		/// brMin.
		/// </summary>
		protected int gridSize = 1024 * 1024;               // Size of grid for constrained triangulation

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Mesh.natureType outputType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string triangulatingText = @"Computing triangulation...";
		#endregion

		#region CONSTRUCTORS
		/// <summary>
		/// For subclasses: leaves the buffers empty, so the subclass must fill them, for example
		/// through ProcessContours.
		/// </summary>
		protected Delaunay()
		{
			this.OutputType = Mesh.natureType.Plain;
		}

		/// <summary>
		/// Same as the four-argument constructor with no scattered points and no internal loops.
		/// </summary>
		public Delaunay(IList<Point3D> outer, IList<IList<Point3D>> inners)
			: this(null, outer, inners, null)
		{
		}

		public Delaunay(IList<Point3D> points, IList<Point3D> outer, IList<IList<Point3D>> inners)
		{
			ProcessContours(points, outer, inners, null, true);
			OutputType = Mesh.natureType.Plain;
		}

		public Delaunay(IList<Point3D> points, IList<Point3D> outer, IList<IList<Point3D>> inners, IList<IList<Point3D>> internals)
		{
			ProcessContours(points, outer, inners, internals, true);
			OutputType = Mesh.natureType.Plain;
		}

		/// <summary>
		/// Loads only the vertices; triangles and adjacency stay null, so TriangulateInternal takes
		/// its first-step path and builds both.
		/// </summary>
		public Delaunay(IList<Point3D> points)
		{
			// Get the bounding box of the point set
			Point3D min, max;
			Utility.ComputeBoundingBox(points, out min, out max);
			initialize(min, max);

			// Load vertices
			this.vertices = new List<TriangulationVertex>(points.Count);
			for (int i = 0; i < points.Count; i++)
			{
				TriangulationVertex cv = new TriangulationVertex(points[i], this.brMin, this.brRange, this.gridSize);
				this.vertices.Add(cv);
			}

			OutputType = Mesh.natureType.Plain;
		}
		#endregion

		#region PROPERTIES
		public string TriangulatingText
		{
			get { return triangulatingText; }
			set { triangulatingText = value; }
		}

		public Mesh Result
		{
			get { return this.resultMesh; }
		}

		public Mesh.natureType OutputType
		{
			get { return outputType; }
			set { outputType = value; }
		}
		#endregion

		#region METHODS
		/// <summary>
		/// Turns the box from a to b into a square 5% larger with the same centre. Example:
		/// a=(0,0), b=(10,4) gives range 10x4, centre (5,2), side 10.5, brMin (-0.25,-3.25). The
		/// margin keeps input points away from the grid border, where the four corner vertices sit.
		/// </summary>
		private void initialize(Point3D a, Point3D b)
		{
			this.brRange = new Size2D(a, b);
			this.brMin = (Point3D)a.Clone();
			Point3D center = new Point3D((brMin.X + brRange.X / 2), (brMin.Y + brRange.Y / 2));
			double maxRange = 1.05 * brRange.Max;
			Point3D min = new Point3D(center.X - maxRange / 2, center.Y - maxRange / 2);
			brMin = min;
			brRange.X = brRange.Y = maxRange;
		}

		/// <summary>
		/// Result stays null when the triangulation is cancelled, because Triangulate then returns
		/// null.
		/// </summary>
		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			this.resultMesh = Triangulate(worker, doWorkEventArgs);
		}

		/// <summary>
		/// Fills the buffers in this order: ear-clipped contour vertices first, then internal-loop
		/// points, then scattered points. When loops are set, any point outside the region is
		/// skipped. Each added point gets an empty adjacency entry, so ProcessTriangulation will
		/// insert it. Only the ear-clipper's output vertices are stored.
		/// </summary>
		protected void ProcessContours(IList<Point3D> points, IList<Point3D> outer, IList<IList<Point3D>> inners, IList<IList<Point3D>> internals, bool checkDir)
		{
			if (outer == null && points == null)
				throw new ArgumentException(@"At least one parameter between points and outer must be filled in.");

			vertices = new List<TriangulationVertex>();
			adjacency = new List<LinkedList<LinkedListNode<DelaunayTriangle>>>();
			
			// Create the vertex list from the point arrays
			if (outer != null)
			{
				TriangulationVertex[] outerVertices = new TriangulationVertex[outer.Count];

				// Update bounding box for the grid
				Point3D min, max;
				Utility.ComputeBoundingBox(outer, out min, out max);
				initialize(min, max);

				// With checkDir set, the outer loop is made counter-clockwise and each hole
				// clockwise. The reversal works on a copy, so the caller's lists are not changed.
				if (checkDir && Utility.IsOrientedClockwise(outer))
				{
					Point3D[] pts = new Point3D[outer.Count];
					outer.CopyTo(pts, 0);
					Array.Reverse(pts);
					outer = pts;
				}

				// A slot for the outer loop plus one per hole; the holes are stored before any
				// reversal, which is enough for the even-odd inside test.
				this.loops = new IList<Point3D>[1 + (inners != null ? inners.Count : 0)];
				this.loops[0] = outer;

				this.vertices.Capacity += outer.Count;
				// SourceIndex numbers the contour points in one sequence: outer points 0..n-1,
				// then each hole continuing on from there.
				int vid = 0;
				for (int i = 0; i < outer.Count; i++)
				{
					TriangulationVertex cv = new TriangulationVertex(outer[i], this.brMin, this.brRange, this.gridSize);
					cv.SourceIndex = vid++;
					outerVertices[i] = cv;
				}

				List<TriangulationVertex[]> innerVertices = new List<TriangulationVertex[]>();
				if (inners != null)
				{
					for (int i = 0; i < inners.Count; i++)
					{
						IList<Point3D> pointsInner = inners[i];

						this.vertices.Capacity += pointsInner.Count;

						this.loops[i + 1] = pointsInner;

						// check that the loop is clockwise
						if (checkDir && !Utility.IsOrientedClockwise(pointsInner))
						{
							Point3D[] pts2 = new Point3D[pointsInner.Count];
							pointsInner.CopyTo(pts2, 0);
							Array.Reverse(pts2);
							pointsInner = pts2;
						}

						int innerPos = innerVertices.Count;
						innerVertices.Add(new TriangulationVertex[inners[i].Count]);

						for (int j = 0; j < pointsInner.Count; j++)
						{
							TriangulationVertex cv = new TriangulationVertex(pointsInner[j], this.brMin, this.brRange, this.gridSize);
							cv.SourceIndex = vid++;
							innerVertices[innerPos][j] = cv;
						}
					}
				}

				#region INITIAL TRIANGULATION - EAR-CLIPPING
				triangles = new LinkedList<DelaunayTriangle>();
				// Compute a first triangulation using ear clipping
				// The ear clipper takes the same vertices in its own vertex type (tag, point and grid position).
				Func<TriangulationVertex[], HiddenLineVertex[]> toEarClipping = loop => loop.Select(v => new HiddenLineVertex(v.SourceIndex, v.Position, v.ScreenX, v.ScreenY)).ToArray();
				// Hole arrays are passed in the order of inners.
				EarClipping ecTriangulator = new EarClipping(toEarClipping(outerVertices), innerVertices.Select(toEarClipping).ToArray(), false);

				Point2D[] ecVertices;
				IndexTriangle[] ecTriangles;
				ecTriangulator.Triangulate(out ecVertices, out ecTriangles);

				// Rebuild internal data structure
				foreach (Point2D v in ecVertices)
				{
					// The ear-clipper's vertex order becomes the buffer order, and the triangle
					// indices below refer to it.
					TriangulationVertex cv = new TriangulationVertex((Point3D)v, this.brMin, this.brRange, this.gridSize);
					vertices.Add(cv);
					adjacency.Add(new LinkedList<LinkedListNode<DelaunayTriangle>>());
				}
				// Each ear-clipped triangle is registered under its three vertices. Because these
				// vertices already have adjacency entries, ProcessTriangulation skips them and
				// does not insert them again.
				foreach (IndexTriangle t in ecTriangles)
				{
					DelaunayTriangle dt = new DelaunayTriangle(t.V1, t.V2, t.V3);
					LinkedListNode<DelaunayTriangle> n = triangles.AddLast(dt);
					adjacency[t.V1].AddLast(n);
					adjacency[t.V2].AddLast(n);
					adjacency[t.V3].AddLast(n);
				}
				#endregion
			}

			// Create vertices array for the constrained triangulation
			if (internals != null)
			{
				// With no outer contour the grid box comes from the scattered points, so points
				// must be non-null here.
				if (outer == null)
				{
					Point3D min, max;
					Utility.ComputeBoundingBox(points, out min, out max);
					initialize(min, max);
				}
				foreach (IList<Point3D> l in internals)
				{
					for (int i = 0; i < l.Count; i++)
					{
						Point3D v = l[i];
						// loops is null when there is no outer contour, and then every point is
						// kept.
						if (loops == null || PointInPolygon(v))
						{
							TriangulationVertex cv = new TriangulationVertex(v, this.brMin, this.brRange, this.gridSize);
							vertices.Add(cv);
							adjacency.Add(new LinkedList<LinkedListNode<DelaunayTriangle>>());
						}
					}
				}
			}
			if (points != null)
			{
				// The box is computed here only when nothing earlier has set it; otherwise points
				// outside the contour box would map outside the grid.
				if (outer == null && internals == null)
				{
				// Get the bounding box of the point set
				Point3D min, max;
				Utility.ComputeBoundingBox(points, out min, out max);
				initialize(min, max);
				}

				this.vertices.Capacity += points.Count;
				for (int i = 0; i < points.Count; i++)
				{
					Point3D v = points[i];
					if (loops == null || PointInPolygon(v))
					{
						TriangulationVertex cv = new TriangulationVertex(v, this.brMin, this.brRange, this.gridSize);
						vertices.Add(cv);
						adjacency.Add(new LinkedList<LinkedListNode<DelaunayTriangle>>());
					}
				}
			}
		}

		/// <summary>
		/// Blocking version with no worker. The output arrays follow buffer order and triangle-list
		/// order, and indices stay valid because the four helper corners are removed from the end
		/// of the buffer.
		/// </summary>
		public virtual void Triangulate(out Point3D[] ecVertices, out IndexTriangle[] ecTriangles)
		{
			TriangulateInternal(null, null);

			// Convert to output format
			ecVertices = new Point3D[vertices.Count];
			for (int i = 0; i < vertices.Count; i++)
				ecVertices[i] = (Point3D)vertices[i].Position;

			ecTriangles = new IndexTriangle[triangles.Count];
			int triangleNum = 0;
			if (triangles.First != null)
			{
				LinkedListNode<DelaunayTriangle> node = triangles.First;
				do
				{
					DelaunayTriangle t = node.Value;
					ecTriangles[triangleNum++] = new IndexTriangle(t.V1, t.V2, t.V3);
					node = node.Next;
				} while (node != null);
			}
		}

		protected virtual Mesh Triangulate(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			if (TriangulateInternal(worker, doWorkEventArgs))
			{
				return MakeMesh();
			}
			else
				return null;
		}

		/// <summary>
		/// Copies the buffers into a new mesh whose triangles use OutputType's triangle type.
		/// Colour output is refused unless the first vertex carries a colour.
		/// </summary>
		protected Mesh MakeMesh()
		{
			Mesh m = new Mesh();

			m.nature = this.OutputType;
			if (UtilityEx.CreateMeshPoint(OutputType, 0.0, 0.0, 0.0) is PointRGB && !(vertices[0].Position is PointRGB))
				throw new EyeshotException(@"TriangulationType.NodalPointRGBColor can be used in this method only with ConstrainedVertexRGB[]");
			
			m._vertices = new Point3D[vertices.Count];
			
			for (int i = 0; i < vertices.Count; i++)
				m._vertices[i] = (Point3D)vertices[i].Position;

			m.Triangles = new IndexTriangle[triangles.Count];
			int triangleNum = 0;
			if (triangles.First != null)
			{
				LinkedListNode<DelaunayTriangle> node = triangles.First;
				do
				{
					DelaunayTriangle t = node.Value;

					m.Triangles[triangleNum++] = UtilityEx.InstantiateTriangle(OutputType, t.V1, t.V2, t.V3);

					node = node.Next;
				} while (node != null);
			}
			return m;
		}

		/// <summary>
		/// Run the triangulation process
		/// </summary>
		protected bool TriangulateInternal(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			// Last point in the vertex buffer before the enlarged box
			int enlargedBoxStart = vertices.Count - 1;

			// enlargedBoxStart is the index of the last input vertex, so the four helper corners
			// take the next four indices. triangles is null only when no contour was ear-clipped;
			// the scattered points are then triangulated from scratch.
			bool firstStep = triangles == null;
			if (firstStep)
			{
				// Create the first triangle
				triangles = new LinkedList<DelaunayTriangle>();

				// Create 4 new vertices for the enlarged box containing the bounding box
				vertices.Add(new TriangulationVertex(0, 0, this.brMin, this.brRange, this.gridSize));
				// The corners lie at the grid extremes, so their two triangles cover the whole box
				// and every input point.
				vertices.Add(new TriangulationVertex(this.gridSize, 0, this.brMin, this.brRange, this.gridSize));
				vertices.Add(new TriangulationVertex(this.gridSize, this.gridSize, this.brMin, this.brRange, this.gridSize));
				vertices.Add(new TriangulationVertex(0, this.gridSize, this.brMin, this.brRange, this.gridSize));

				// Rebuilt so every vertex, the corners included, has an entry.
				adjacency = new List<LinkedList<LinkedListNode<DelaunayTriangle>>>();
				for (int k = 0; k < vertices.Count; k++)
					adjacency.Add(new LinkedList<LinkedListNode<DelaunayTriangle>>());

				LinkedListNode<DelaunayTriangle> lln, lln2;
				DelaunayTriangle newTriangle;
				newTriangle = new DelaunayTriangle(enlargedBoxStart + 1, enlargedBoxStart + 2, enlargedBoxStart + 3);
				lln = triangles.AddLast(newTriangle);
				adjacency[enlargedBoxStart + 1].AddLast(lln);
				adjacency[enlargedBoxStart + 2].AddLast(lln);
				adjacency[enlargedBoxStart + 3].AddLast(lln);
				newTriangle = new DelaunayTriangle(enlargedBoxStart + 1, enlargedBoxStart + 3, enlargedBoxStart + 4);
				lln2 = triangles.AddLast(newTriangle);
				adjacency[enlargedBoxStart + 1].AddLast(lln2);
				adjacency[enlargedBoxStart + 3].AddLast(lln2);
				adjacency[enlargedBoxStart + 4].AddLast(lln2);
			}

			// On the first step only the input vertices are inserted, not the corners. Otherwise
			// the whole buffer is scanned, and the already-connected contour vertices are skipped.
			if (ProcessTriangulation(0, firstStep ? enlargedBoxStart + 1 : vertices.Count, triangulatingText, true, worker, doWorkEventArgs))
			{
				if (firstStep)
				{
					// Delete all the triangles connected to the four points added to compute a triangle containing the bounding box
					LinkedListNode<DelaunayTriangle> currNode = triangles.First;
					do
					{
						DelaunayTriangle t = currNode.Value;
						LinkedListNode<DelaunayTriangle> next = currNode.Next;
						// Any triangle that touches a corner lies outside the input's hull, so it
						// is dropped before the corner vertices are removed.
						if (t.V1 > enlargedBoxStart || t.V2 > enlargedBoxStart || t.V3 > enlargedBoxStart)
						{
							triangles.Remove(currNode);
							adjacency[t.V1].Remove(currNode);
							adjacency[t.V2].Remove(currNode);
							adjacency[t.V3].Remove(currNode);
						}
						currNode = next;
					} while (currNode != null);

					// Remove vertices added to compute a triangle containing the bounding box
					vertices.RemoveRange(vertices.Count - 4, 4);
					adjacency.RemoveRange(adjacency.Count - 4, 4);
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Run the triangulation process
		/// </summary>
		protected bool ProcessTriangulation(int startFrom, int endAt, string title, bool checkInside, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			// Bowyer-Watson style insertion, one vertex at a time. A brute-force scan finds a
			// first triangle whose circumcircle holds the vertex. The search then spreads through
			// neighbouring triangles, removing each one whose circumcircle holds the vertex and
			// collecting the cavity's boundary edges. Triangles that would make the cavity
			// non-star-shaped are put back, and the remaining edges are fanned to the vertex. It
			// returns false as soon as progress reporting signals cancellation.
			int i;

			LinkedList<IndexLine> lines = new LinkedList <IndexLine>();
			for (i = startFrom; i < endAt; i++)
			{
				// Vertices already in a triangle, such as ear-clipped contour points, are skipped.
				if(adjacency[i].Count > 0)
					continue;

				TriangulationVertex v = vertices[i];
				long x = v.ScreenX;
				long y = v.ScreenY;

				// Check if this vertex is duplicated in memory
				if (isDuplicated(v, i))
					continue;

				// Find the triangle containing this vertex through brute-force
				lines.Clear();
				LinkedListNode<DelaunayTriangle> node = this.triangles.First;
				do
				{
					DelaunayTriangle t = node.Value;
					TriangulationVertex v1 = vertices[t.V1];
					TriangulationVertex v2 = vertices[t.V2];
					TriangulationVertex v3 = vertices[t.V3];
					if (pntInTriR(x, y, v1.ScreenX, v1.ScreenY, v2.ScreenX, v2.ScreenY, v3.ScreenX, v3.ScreenY))
					{
						searchSpannedTriangles(x, y, lines, node, 0, i);
						break;
					}
					node = node.Next;
				} while (node != null);

				// Reset the flag for every triangle
				foreach (DelaunayTriangle t in triangles)
					t.visited = false;

				// The visited flags are cleared before this step, so the next vertex's search
				// starts fresh.
				updateTriangles(x, y, lines);

				makeNewTriangles(i, lines, checkInside);

				if (!UpdateProgressAndCheckCancelled(i - startFrom, vertices.Count - startFrom, title, worker, doWorkEventArgs, false))
					return false;
			}
			
			UpdateProgressTo100(title, worker);

			return true; // Done
		}

		/// <summary>
		/// A quadratic scan: a vertex is skipped when any earlier vertex has the same integer grid
		/// coordinates, even if their exact positions differ.
		/// </summary>
		private bool isDuplicated(TriangulationVertex v, int index)
		{
			for (int j = 0; j < index; j++)
			{
				TriangulationVertex other = vertices[j];
				if (other.ScreenX == v.ScreenX && other.ScreenY == v.ScreenY)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Makes the cavity star-shaped around the point. A boundary edge's triangle is put back
		/// when the point lies to the right of the edge's direction, where the fan triangle would
		/// have negative area. It is also put back when it shares an edge with a triangle already
		/// restored. Restored triangles go back into triangles and adjacency, and their edges leave
		/// lines. The passes repeat until one restores nothing.
		/// </summary>
		private void updateTriangles(long x, long y, LinkedList<IndexLine> lines)
		{
			List<IndexLine> checkedLines = new List<IndexLine>();
			LinkedListNode<IndexLine> lineNode;
			bool again;
			do
			{
				LinkedListNode<IndexLine> node;
				again = false;
				node = lines.First;
				if (node == null)
					return;

				do
				{
					var l = (BoundaryEdge)node.Value;
					Segment2D segment = new Segment2D(new Point2D(vertices[l.V1].ScreenX, vertices[l.V1].ScreenY), new Point2D(vertices[l.V2].ScreenX, vertices[l.V2].ScreenY));
					Point2D p = new Point2D(x, y);
					double u = segment.Project(p);
					// v1 points from the point to its nearest point on the edge, and v2 along the
					// edge. With edge (0,0)->(1,0) and point (0.5,1), v1=(0,-1), v2=(1,0), and the
					// perp-dot is 1, so the point is on the left and the triangle stays removed.
					Vector2D v1 = Vector2D.Subtract(segment.PointAt(u), p);
					Vector2D v2 = Vector2D.Subtract(segment.P1, segment.P0);
					v1.Normalize();
					v2.Normalize();

					if (Vector2D.PerpDotProduct(v1, v2) < 0 || sharesEdge(l.Triangle, checkedLines))
					{
						again = true;
						DelaunayTriangle t = l.Triangle;
						checkedLines.Add(new IndexLine(t.V1, t.V2));
						checkedLines.Add(new IndexLine(t.V2, t.V3));
						checkedLines.Add(new IndexLine(t.V3, t.V1));
						LinkedListNode<DelaunayTriangle> n2 = triangles.AddLast(t);
						adjacency[l.Triangle.V1].AddLast(n2);
						adjacency[l.Triangle.V2].AddLast(n2);
						adjacency[l.Triangle.V3].AddLast(n2);
						l.Triangle.visited = false;
						lineNode = lines.Find(new IndexLine(l.Triangle.V1, l.Triangle.V2));
						if (lineNode != null)
						{
							lines.Remove(lineNode);
						}
						lineNode = lines.Find(new IndexLine(l.Triangle.V2, l.Triangle.V3));
						if (lineNode != null)
						{
							lines.Remove(lineNode);
						}
						lineNode = lines.Find(new IndexLine(l.Triangle.V3, l.Triangle.V1));
						if (lineNode != null)
						{
							lines.Remove(lineNode);
						}
					}
					node = node.Next;
				} while (node != null);
			} while (again);
		}

		/// <summary>
		/// True when a recorded edge is one of t's edges in reverse order, meaning t sits across
		/// that edge from a restored triangle.
		/// </summary>
		private bool sharesEdge(DelaunayTriangle t, List<IndexLine> lines)
		{
			foreach (IndexLine l in lines)
			{
				if (l.V1 == t.V2 && l.V2 == t.V1)
					return true;
				if (l.V1 == t.V3 && l.V2 == t.V2)
					return true;
				if (l.V1 == t.V1 && l.V2 == t.V3)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Joins each remaining boundary edge to vertex v. A triangle with zero or negative area is
		/// dropped, so degenerate or inverted fans never reach the buffers.
		/// </summary>
		private void makeNewTriangles(int v, LinkedList<IndexLine> lines, bool checkInside)
		{
			foreach (IndexLine l in lines)
			{
				DelaunayTriangle n = new DelaunayTriangle(l.V1, l.V2, v);

				if (triangleArea(n) > 0)
				{
					LinkedListNode<DelaunayTriangle> llnn = triangles.AddLast(n);
					adjacency[l.V1].AddLast(llnn);
					adjacency[l.V2].AddLast(llnn);
					adjacency[v].AddLast(llnn);
				}
			}
		}

		/// <summary>
		/// Twice the signed area in grid units, positive for counter-clockwise order. Example:
		/// (0,0),(1,0),(0,1) gives 0*(0-1)+1*(1-0)+0*(0-0)=1.
		/// </summary>
		private double triangleArea(IndexTriangle n)
		{
			double p0x = vertices[n.V1].ScreenX;
			double p0y = vertices[n.V1].ScreenY;
			double p1x = vertices[n.V2].ScreenX;
			double p1y = vertices[n.V2].ScreenY;
			double p2x = vertices[n.V3].ScreenX;
			double p2y = vertices[n.V3].ScreenY;
			return p0x * (p1y - p2y) + p1x * (p2y - p0y) + p2x * (p0y - p1y);
		}

		/// <summary>
		/// Marks the triangle as visited whatever the result, so a triangle that fails the
		/// circumcircle test is not tested again during this insertion.
		/// </summary>
		private void searchContainingTriangleNode(long x, long y, LinkedList<IndexLine> lines, LinkedListNode<DelaunayTriangle> node, int k, int v)
		{
			DelaunayTriangle t = node.Value;

			t.visited = true;

			TriangulationVertex v1 = vertices[t.V1];
			TriangulationVertex v2 = vertices[t.V2];
			TriangulationVertex v3 = vertices[t.V3];
			if (pntInTriR(x, y, v1.ScreenX, v1.ScreenY, v2.ScreenX, v2.ScreenY, v3.ScreenX, v3.ScreenY))
			{
				searchSpannedTriangles(x, y, lines, node, k, v);
			}
		}

		/// <summary>
		/// Looks for a triangle other than the current one that shares the edge from-v1: it must
		/// contain both from and v1 but not v2, the current triangle's third vertex. The adjacency
		/// of from is searched first, then that of v1. It returns null when the edge is on the
		/// hull.
		/// </summary>
		private DelaunayTriangle findTriangleWithCommonts(int from, int v1, int v2)
		{
			foreach (LinkedListNode<DelaunayTriangle> n in adjacency[from])
			{
				DelaunayTriangle t = n.Value;
				if (t.V1 == v1 || t.V2 == v1 || t.V3 == v1)
				{
					if (t.V1 != v2 && t.V2 != v2 && t.V3 != v2)
					{
						return t;
					}
				}
			}
			foreach (LinkedListNode<DelaunayTriangle> n in adjacency[v1])
			{
				DelaunayTriangle t = n.Value;
				if (t.V1 == from || t.V2 == from || t.V3 == from)
				{
					if (t.V1 != v2 && t.V2 != v2 && t.V3 != v2)
					{
						return t;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Removes one triangle whose circumcircle holds vertex v and records its edges. An edge
		/// whose reverse is already listed lies inside the cavity and is removed from the list; any
		/// other edge is added with this triangle attached. The search then recurses through the
		/// triangles around each of this triangle's vertices.
		/// </summary>
		private void searchSpannedTriangles(long x, long y, LinkedList<IndexLine> lines, LinkedListNode<DelaunayTriangle> node, int k, int v)
		{
			DelaunayTriangle t = node.Value;

			t.visited = true;

			// Check and partition this triangle
			IndexTriangle t1 = new IndexTriangle(t.V1, t.V2, v);
			IndexTriangle t2 = new IndexTriangle(t.V2, t.V3, v);
			IndexTriangle t3 = new IndexTriangle(t.V3, t.V1, v);
			IndexTriangle test = null;
			double area1 = triangleArea(t1);
			double area2 = triangleArea(t2);
			double area3 = triangleArea(t3);
			double area4 = 0;
			DelaunayTriangle third = null;

			// A zero sub-area means v lies on the line through that edge. The neighbour across the
			// edge is then removed as well, and its two halves split by v are tested. When several
			// areas are zero, only the last neighbour found is kept in third.
			if (area1 == 0)
			{
				third = this.findTriangleWithCommonts(t.V1, t.V2, t.V3);
				if (third != null)
				{
					int cVertex;
					if (third.V1 != t.V1 && third.V1 != t.V2)
						cVertex = third.V1;
					else if (third.V2 != t.V1 && third.V2 != t.V2)
						cVertex = third.V2;
					else
						cVertex = third.V3;

					t1 = new IndexTriangle(v, t.V1, cVertex);
					area1 = triangleArea(t1);
					test = new IndexTriangle(v, cVertex, t.V2);
					area4 = triangleArea(test);
				}
			}
			if (area2 == 0)
			{
				third = this.findTriangleWithCommonts(t.V2, t.V3, t.V1);
				if (third != null)
				{
					int cVertex;
					if (third.V1 != t.V2 && third.V1 != t.V3)
						cVertex = third.V1;
					else if (third.V2 != t.V2 && third.V2 != t.V3)
						cVertex = third.V2;
					else
						cVertex = third.V3;

					t2 = new IndexTriangle(v, t.V2, cVertex);
					area2 = triangleArea(t2);
					test = new IndexTriangle(v, cVertex, t.V3);
					area4 = triangleArea(test);
				}
			}
			if (area3 == 0)
			{
				third = this.findTriangleWithCommonts(t.V3, t.V1, t.V2);
				if (third != null)
				{
					int cVertex;
					if (third.V1 != t.V3 && third.V1 != t.V1)
						cVertex = third.V1;
					else if (third.V2 != t.V3 && third.V2 != t.V1)
						cVertex = third.V2;
					else
						cVertex = third.V3;

					t3 = new IndexTriangle(v, t.V3, cVertex);
					area3 = triangleArea(t3);
					test = new IndexTriangle(v, cVertex, t.V1);
					area4 = triangleArea(test);
				}
			}
			double s0 = Math.Sign(area1);
			double s1 = Math.Sign(area2);
			double s2 = Math.Sign(area3);
			double s3 = Math.Sign(area4);
			// Each sign is -1, 0 or 1. The triangle is kept only when the sum is -3 or -4, meaning
			// three or four signs are negative and the rest zero. With no neighbour s3 is 0, and
			// since the three sub-areas of a counter-clockwise triangle sum to a positive value,
			// the triangle is removed.
			if ((s0 + s1 + s2 + s3) >= -2)
			{
				LinkedListNode<IndexLine> lineNode;
				lineNode = lines.Find(new IndexLine(t.V2, t.V1));
				if (lineNode != null)
				{
					lines.Remove(lineNode);
				}
				else
				{
					lines.AddLast(new BoundaryEdge(t.V1, t.V2, t));
				}
				lineNode = lines.Find(new IndexLine(t.V3, t.V2));
				if (lineNode != null)
				{
					lines.Remove(lineNode);
				}
				else
				{
					lines.AddLast(new BoundaryEdge(t.V2, t.V3, t));
				}
				lineNode = lines.Find(new IndexLine(t.V1, t.V3));
				if (lineNode != null)
				{
					lines.Remove(lineNode);
				}
				else
				{
					lines.AddLast(new BoundaryEdge(t.V3, t.V1, t));
				}

				// Remove the triangle and its adjacency
				triangles.Remove(node);
				if (third != null)
				{
					lineNode = lines.Find(new IndexLine(third.V2, third.V1));
					if (lineNode != null)
					{
						lines.Remove(lineNode);
					}
					else
					{
						// The neighbour's edges carry the neighbour as their triangle, so restoring
						// an edge in updateTriangles brings back the neighbour.
						lines.AddLast(new BoundaryEdge(third.V1, third.V2, third));
					}
					lineNode = lines.Find(new IndexLine(third.V3, third.V2));
					if (lineNode != null)
					{
						lines.Remove(lineNode);
					}
					else
					{
						lines.AddLast(new BoundaryEdge(third.V2, third.V3, third));
					}
					lineNode = lines.Find(new IndexLine(third.V1, third.V3));
					if (lineNode != null)
					{
						lines.Remove(lineNode);
					}
					else
					{
						lines.AddLast(new BoundaryEdge(third.V3, third.V1, third));
					}
					// A linear search of the triangle list, since third's node is not at hand
					// here.
					LinkedListNode<DelaunayTriangle> nodeToRemove = triangles.Find(third);
					triangles.Remove(nodeToRemove);
					adjacency[third.V1].Remove(nodeToRemove);
					adjacency[third.V2].Remove(nodeToRemove);
					adjacency[third.V3].Remove(nodeToRemove);
				}
				adjacency[t.V1].Remove(node);
				adjacency[t.V2].Remove(node);
				adjacency[t.V3].Remove(node);

				// Check the remaining triangles which shared the vertices of the removed triangle
				if (adjacency[t.V1].Count > 0)
					searchSpannedTrianglesFromVertex(x, y, t.V1, lines, k + 1, v);
				if (adjacency[t.V2].Count > 0)
					searchSpannedTrianglesFromVertex(x, y, t.V2, lines, k + 1, v);
				if (adjacency[t.V3].Count > 0)
					searchSpannedTrianglesFromVertex(x, y, t.V3, lines, k + 1, v);
			}
		}

		/// <summary>
		/// Visits each unvisited triangle around vertex v and passes it on to the circumcircle
		/// test.
		/// </summary>
		private void searchSpannedTrianglesFromVertex(long x, long y, int v, LinkedList<IndexLine> lines, int k, int v2)
		{
			LinkedListNode<LinkedListNode<DelaunayTriangle>> node = this.adjacency[v].First;

			while (node != null)
			{
				if (!node.Value.Value.visited)
					searchContainingTriangleNode(x, y, lines, node.Value, k, v2);

				// Next triangle in the linked list
				node = node.Next;
			}
		}

		/// <summary>
		/// Check if a point is contained inside the polygon
		/// </summary>
		private bool PointInPolygon<T>(T p) where T : Point2D
		{
			// rayCast Algorithm
			bool result = false;

			// Even-odd rule across all loops: a point inside the outer loop and inside one hole
			// toggles twice and is rejected.
			for (int i = 0; i < loops.Length; ++i)
			{
				var loop = (IList<T>)loops[i];

				result ^= Utility.PointInPolygon(p, loop);
			}
			return result;
		}

		/// <summary>
		/// Checks whether a point is inside the circumcircle of a triangle
		/// </summary>
		private static bool pntInTriR(double Ax, double Ay, double Bx, double By, double Cx, double Cy, double Dx, double Dy)
		{
			// Coordinate differences
			double Bax = (Bx - Ax);
			// A is the tested point and B, C, D are the triangle's corners. Using |B|^2-|A|^2
			// instead of |B-A|^2 adds 2A.(B-A), a combination of the first two columns, so the
			// determinant is unchanged.
			double Cax = (Cx - Ax);
			double Dax = (Dx - Ax);
			double Bay = (By - Ay);
			double Cay = (Cy - Ay);
			double Day = (Dy - Ay);
			double Axx = (Ax * Ax);
			double Ayy = (Ay * Ay);
			double Bz = (Bx * Bx - Axx + (By * By - Ayy));
			double Cz = (Cx * Cx - Axx + (Cy * Cy - Ayy));
			double Dz = (Dx * Dx - Axx + (Dy * Dy - Ayy));

			// Determinant
			double Determinant = (Bax * (Cay * Dz - Day * Cz) - Bay * (Cax * Dz - Dax * Cz) + Bz * (Cax * Day - Dax * Cay));

			// For a triangle with positive triangleArea order, a positive value means the point is
			// strictly inside the circumcircle; a point on the circle gives zero and is not
			// counted.
			return Determinant > 0;
		}

		/// <summary>
		/// A cavity edge together with the removed triangle it came from, so updateTriangles can
		/// put that triangle back.
		/// </summary>
		private sealed class BoundaryEdge : IndexLine
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public DelaunayTriangle Triangle;

			public BoundaryEdge(int aV1, int aV2, DelaunayTriangle aT) : base(aV1, aV2)
			{
				Triangle = aT;
			}

			public override string ToString()
			{
				return GetType().Name + @" : " + base.ToString() + @" : " + Triangle.ToString();
			}
		}

		/// <summary>
		/// visited is set by the spread search and cleared after each insertion, and by
		/// updateTriangles when a triangle is restored.
		/// </summary>
		protected class DelaunayTriangle : IndexTriangle
		{
			public bool visited;			// Flag used to identify triangles already visited

			public DelaunayTriangle(int v1, int v2, int v3)
				: base(v1, v2, v3)
			{ }

			/// <summary>
			/// 0 gives V1, 1 gives V2, and any other index gives V3.
			/// </summary>
			public int this[int i]
			{
				get
				{
					switch (i)
					{
						case 0:
							return V1;
						case 1:
							return V2;
						default:
							return V3;
					}
				}
			}
		}
		#endregion
	}
}
