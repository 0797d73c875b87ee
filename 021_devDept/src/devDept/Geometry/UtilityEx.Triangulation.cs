/*
 * Triangulates planar loops and point sets with Triangle.NET and converts the results into Eyeshot
 * vertex and index-triangle arrays or Mesh entities. The Point2D-loop overload can orient loops
 * and picks seed points for non-convex holes, then hands a Polygon to TriangulatePolygon, which
 * TriangulateLoops and TriangulateLoops3D also reach. The Region overload samples contours onto
 * the region plane and builds a quality, smoothed mesh. Overlap tests first check whether a vertex
 * of one mesh lies inside the other closed mesh, then test edges of each mesh against the
 * triangles of the other. The file also holds curve, angle and entity-copy helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using TriangleNet;
using TriangleNet.Geometry;
using TriangleNet.Meshing;
using TriangleNet.Smoothing;
using TriangleNet.Topology;
using Mesh = devDept.Eyeshot.Entities.Mesh;
using Point = devDept.Eyeshot.Entities.Point;
using Region = devDept.Eyeshot.Entities.Region;
using Polygon = TriangleNet.Geometry.Polygon;
using Vertex = TriangleNet.Geometry.Vertex;
using Triangle = TriangleNet.Topology.Triangle;

namespace devDept.Geometry
{
	/// <summary>
	/// Extended version of the Utility static methods class.
	/// </summary>
	public partial class UtilityEx : Utility
	{
		#region Triangulate

		/// <summary>
		/// Turns the outer loop counter-clockwise and the inner loops clockwise, reversing the
		/// lists in place where needed.
		/// </summary>
		internal static void CheckDir(IList<Point2D> outerLoop, IList<IList<Point2D>> innerLoops)
		{
			// A negative signed area means the loop runs clockwise, so the outer loop is reversed
			// to run counter-clockwise.
			if (SignedArea(outerLoop) < 0)
				ReverseInPlace(outerLoop);

			// With no hole list, only the outer loop is oriented.
			if (innerLoops == null)
				return;

			foreach (IList<Point2D> loop in innerLoops)
			{
				// Holes must end with negative area, so a counter-clockwise hole is reversed.
				if (SignedArea(loop) > 0)
					ReverseInPlace(loop);
			}
		}

		static double SignedArea(IList<Point2D> loop)
		{
			// Shoelace sum over every edge, wrapping the last point to the first. For the square
			// (0,0),(1,0),(1,1),(0,1) the terms are 0, 1, 1, 0, giving 2/2 = 1, positive for
			// counter-clockwise. A repeated closing point adds a zero term, so open and closed
			// loops give the same area.
			double area = 0;
			for (int i = 0; i < loop.Count; i++)
			{
				Point2D a = loop[i], b = loop[(i + 1) % loop.Count];
				area += a.X * b.Y - b.X * a.Y;
			}
			return area / 2;
		}

		static void ReverseInPlace(IList<Point2D> loop)
		{
			// Swaps from both ends toward the middle, so lists of zero or one point are left
			// unchanged.
			for (int i = 0, k = loop.Count - 1; i < k; i++, k--)
			{
				Point2D temp = loop[i];
				loop[i] = loop[k];
				loop[k] = temp;
			}
		}

		static void BoundingRect(IList<Point2D> points, out Point2D min, out Point2D max)
		{
			// Starts inverted, so an empty list returns min at double.MaxValue and max at
			// double.MinValue.
			min = new Point2D(double.MaxValue, double.MaxValue);
			max = new Point2D(double.MinValue, double.MinValue);
			foreach (Point2D p in points)
			{
				if (p.X < min.X) min.X = p.X;
				if (p.Y < min.Y) min.Y = p.Y;
				if (p.X > max.X) max.X = p.X;
				if (p.Y > max.Y) max.Y = p.Y;
			}
		}

		/// <summary>
		/// Coverts a 2D polygon (inn and outer loop) in a mesh
		/// </summary>
		/// <param name="outerLoop"></param>
		/// <param name="innerLoops"></param>
		/// <param name="checkDir"></param>
		/// <param name="vertices"></param>
		/// <param name="triangles"></param>
		/// <returns></returns>
		/// <exception cref="ArgumentException"></exception>
		public static bool Triangulate(IList<Point2D> outerLoop, IList<IList<Point2D>> innerLoops, bool checkDir, out Point2D[] vertices, out IndexTriangle[] triangles)
		{
			if (outerLoop == null) { throw new ArgumentException("outerLoop can not be null", "outerLoop"); }

			// Loops are closed, with the last point repeating the first, so a triangle needs four
			// points and only the first Count - 1 become vertices.
			if (outerLoop.Count < 4)
			{
				throw new ArgumentException("At least 4 points required for a valid outer loop.", "outerLoop");
			}

			// When checkDir is false, the caller's orientation is used as given, and CheckDir is
			// skipped even when the lists are read-only.
			if (checkDir)
			{
				CheckDir(outerLoop, innerLoops);
			}

			Vertex[] vert;
			int marker;

			Polygon inputGeometry = new Polygon();

			// outer loop
			vert = new Vertex[outerLoop.Count - 1];
			// Marker 0 tags the outer boundary, and each hole gets the next integer.
			marker = 0;

			for (int i = 0; i < outerLoop.Count - 1; i++)
			{
				Point2D point = outerLoop[i];
				vert[i] = new Vertex(point.X, point.Y);
			}

			// The outer contour is not a hole, and its convexity flag is computed on the closed
			// loop.
			inputGeometry.AddContour(vert, marker, false, IsPolygonConvex(outerLoop));

			if (innerLoops != null)
			{
				// A fixed seed gives the same sequence of candidate hole points on every call, so
				// equal input gives equal output.
				var rnd = new Random(5);

				foreach (IList<Point2D> ptlst in innerLoops)
				{
					vert = new Vertex[ptlst.Count - 1];

					for (int i = 0; i < ptlst.Count - 1; i++)
					{
						Point2D point = ptlst[i];
						vert[i] = new Vertex(point.X, point.Y);
					}

					marker++;

					// A convex hole is passed with hole and convex set to true and no explicit
					// seed point.
					if (IsPolygonConvex(ptlst))
					{
						inputGeometry.AddContour(vert, marker, true, true);
					}
					else
					{
						Point2D next, min, max;
						BoundingRect(ptlst, out min, out max);
						bool inside = false;

						// For a non-convex hole, random points in its bounding rectangle are tried
						// until one falls inside the loop.
						next = new Point2D(0, 0);

						int search = 0;

						// The condition is checked after each try, with search going from 0 to 8,
						// so the body runs at most nine times.
						do
						{
							next.X = min.X + rnd.NextDouble() * (max.X - min.X);
							next.Y = min.Y + rnd.NextDouble() * (max.Y - min.Y);
							inside = PointInPolygon(next, ptlst);

							if (inside)
							{
								break;
							}
						} while (search++ < 8);

						if (inside)
						{
							// The point found inside the hole is given to the library as the seed
							// that marks the hole region.
							inputGeometry.AddContour(vert, marker, new TriangleNet.Geometry.Point(next.X, next.Y));
						}
						else
						{
							// If none of the nine tries lands inside, the contour is still added
							// as a hole, with no seed and convex set to false.
							inputGeometry.AddContour(vert, marker, true, false);
						}
					}
				}
			}

			// Only the converted arrays and the success flag are used, and the Triangle.NET mesh
			// is dropped.
			var result = TriangulatePolygon(out vertices, out triangles, inputGeometry, out TriangleNet.Meshing.IMesh mesh);

			return result;
		}

		/// <summary>
		/// Converts a region in a mesh according to an input grid element size.
		/// </summary>
		/// <param name="region"></param>
		/// <param name="elementSize">The desired element size.</param>
		/// <param name="smoothingPasses">Number of passes of a smoothing filter applied to the result.</param>
		/// <returns></returns>
		public static Mesh Triangulate(Region region, double elementSize, int smoothingPasses = 10)
		{
			// Contour 0 is the outer boundary, sampled by elementSize along each segment so that
			// boundary spacing matches the requested element size.
			Point3D[] outerCrv = region.ContourList[0].GetPointsByLengthPerSegment(elementSize);

			Point3D[][] innerCrv = null;

			// Every contour after the first is treated as a hole.
			if (region.HasHoles)
			{
				int cnt = region.ContourList.Count;
				innerCrv = new Point3D[cnt - 1][];

				for (int i = 1; i < cnt; i++)
				{
					innerCrv[i - 1] = region.ContourList[i].GetPointsByLengthPerSegment(elementSize);
				}
			}

			Polygon polygon = new Polygon();

			Vertex[] vert;
			int marker;

			// outer loop
			vert = new Vertex[outerCrv.Length - 1];
			marker = 0;

			// Sampled contours repeat their first point at the end, so the last sample is skipped.
			// Each point is projected onto the region plane to get 2D coordinates.
			for (int i = 0; i < outerCrv.Length - 1; i++)
			{
				Point2D point = region.Plane.Project(outerCrv[i]);
				vert[i] = new Vertex(point.X, point.Y);
			}

			polygon.AddContour(vert, marker, false, IsPolygonConvex(outerCrv));

			if (innerCrv != null)
			{
				foreach (IList<Point3D> ptlst in innerCrv)
				{
					vert = new Vertex[ptlst.Count - 1];

					for (int i = 0; i < ptlst.Count - 1; i++)
					{
						Point2D point = region.Plane.Project(ptlst[i]);
						vert[i] = new Vertex(point.X, point.Y);
					}

					marker++;

					// Unlike the Point2D overload, holes here never get an explicit seed point.
					polygon.AddContour(vert, marker, true, IsPolygonConvex(ptlst));
				}
			}

			try
			{
				var constraints = new ConstraintOptions();
				var quality = new QualityOptions();

				// For elementSize 2, triArea = sqrt(3) * 4 / 4 ≈ 1.732, so MaximumArea ≈ 3.464.
				// Triangles are refined until none exceeds twice the equilateral area.
				double triArea = Math.Sqrt(3.0) * elementSize * elementSize / 4.0; // Equilateral triangle area
				quality.MaximumArea = 2.0 * triArea;

				var mesh = (TriangleNet.Mesh)polygon.Triangulate(constraints, quality);

				// The smoother is run before conversion, so the vertex positions read below are
				// the smoothed ones.
				var srl = new SimpleSmoother();
				srl.Smooth(mesh, smoothingPasses);

				int cnt2 = 0;
				Point3D[] v = new Point3D[mesh.Vertices.Count];

				// Each vertex is mapped back from plane coordinates to 3D with PointAt, the
				// inverse of the Project calls above.
				foreach (Vertex mv in mesh.Vertices)
				{
					v[cnt2++] = region.Plane.PointAt(mv.X, mv.Y);
				}

				cnt2 = 0;
				IndexTriangle[] triangles = new IndexTriangle[mesh.Triangles.Count];

				// P0..P2 are used as indices into v, which is filled in the enumeration order of
				// mesh.Vertices, so the two orders must agree.
				foreach (Triangle t in mesh.Triangles)
				{
					triangles[cnt2++] = new IndexTriangle(t.P0, t.P1, t.P2);
				}

				return new Mesh(v, triangles);
			}
			catch (Exception)
			{
				// Any failure while meshing, smoothing or converting is reported as a null Mesh,
				// not as an exception.
				return null;
			}
		}


		/// <summary>
		/// Converts a polygon (inner and outer loop) in a mesh.
		/// </summary>
		/// <param name="inputGeometry"></param>
		/// <param name="co"></param>
		/// <param name="qo"></param>
		/// <param name="smoother"></param>
		/// <param name="smoothingPasses"></param>
		/// <returns></returns>
		[CLSCompliant(false)]
		public static Mesh Triangulate(Polygon inputGeometry, ConstraintOptions co, QualityOptions qo, ISmoother smoother, int smoothingPasses)
		{
			try
			{
				// The caller supplies the polygon and all options, so markers, holes and quality
				// limits are wholly under the caller's control.
				var mesh = (TriangleNet.Mesh)inputGeometry.Triangulate(co, qo);

				// Smooth is called once per pass, and zero passes leaves the mesh as triangulated.
				for (int i = 0; i < smoothingPasses; i++)
				{
					smoother.Smooth(mesh);
				}

				int cnt = 0;
				Point3D[] v = new Point3D[mesh.Vertices.Count];

				foreach (Vertex mv in mesh.Vertices)
				{
					// Vertices are built from X and Y only, so the mesh lies in the XY plane.
					v[cnt++] = new Point3D(mv.X, mv.Y);
				}

				cnt = 0;
				IndexTriangle[] triangles = new IndexTriangle[mesh.Triangles.Count];

				foreach (Triangle t in mesh.Triangles)
				{
					triangles[cnt++] = new IndexTriangle(t.P0, t.P1, t.P2);
				}

				return new Mesh(v, triangles);
			}
			catch (Exception)
			{
				return null;
			}
		}


		/// <summary>
		/// Computes triangulation of a collection of 3D points.
		/// </summary>
		/// <param name="points"></param>
		/// <param name="nature"></param>
		/// <returns></returns>
		public static Mesh Triangulate(IList<Point3D> points, Mesh.natureType nature = Mesh.natureType.Plain)
		{
			Polygon inputGeometry = new Polygon();

			// Only points are added, with no contours, so the call below produces a triangulation
			// of the point set.
			inputGeometry.Points.Capacity = points.Count;

			foreach (Point3D pt in points)
			{
				// Casting to Point2D drops Z, so the points are triangulated in their XY
				// projection.
				inputGeometry.Points.Add(new TriangleNet.Geometry.Vertex(((Point2D)pt).X, ((Point2D)pt).Y));
			}

			try
			{
				var triangulation = inputGeometry.Triangulate();

				IndexTriangle[] triangles = new IndexTriangle[triangulation.Triangles.Count];
				int cntt = 0;

				// natureType values 5 to 7 get SmoothTriangle elements, and every other value gets
				// plain IndexTriangle.
				switch ((byte)nature)
				{
					case 5:
					case 6:
					case 7:
						foreach (Triangle t in triangulation.Triangles)
							triangles[cntt++] = new SmoothTriangle(t.P0, t.P1, t.P2);
						break;
					default:
						foreach (Triangle t in triangulation.Triangles)
							triangles[cntt++] = new IndexTriangle(t.P0, t.P1, t.P2);
						break;
				}


				// The Mesh keeps the original 3D points, so the triangle indices must follow the
				// input order of points.
				return new Mesh(points.ToArray(), triangles);
			}
			catch
			{
				// Any triangulation failure yields null.
				return null;
			}
		}


		#endregion


		#region Private methods


		static bool TriangulatePolygon(out Point2D[] vertices, out IndexTriangle[] triangles, Polygon inputGeometry, out TriangleNet.Meshing.IMesh mesh)
		{
			var co = new ConstraintOptions();
			co.SegmentSplitting = 2;
			// mesh is set before the try, so callers get null when triangulation throws.
			mesh = null;

			try
			{
				mesh = (TriangleNet.Mesh)inputGeometry.Triangulate(co);
				int cnt = 0;
				triangles = new IndexTriangle[mesh.Triangles.Count];

				foreach (Triangle t in mesh.Triangles)
				{
					triangles[cnt++] = new IndexTriangle(t.P0, t.P1, t.P2);
				}

				cnt = 0;
				vertices = new Point2D[mesh.Vertices.Count];

				// Only the first vertex is tested. When it is a ContourVertex, every vertex is
				// cast to that type.
				if (mesh.Vertices.First() is ContourVertex)
				{
					foreach (ContourVertex Vertex2D in mesh.Vertices)
					{
						// Weight is stored as Z of a Point3D placed in the Point2D array.
						vertices[cnt++] = new Point3D(Vertex2D.X, Vertex2D.Y, Vertex2D.Weight);
					}
				}
				else
				{
					foreach (TriangleNet.Geometry.Vertex Vertex2D in mesh.Vertices)
					{
						vertices[cnt++] = new Point2D(Vertex2D.X, Vertex2D.Y);
					}
				}

				return true;
			}
			catch
			{
				// On failure, including First() on a mesh with no vertices, both outputs become
				// empty arrays and the method returns false.
				vertices = new Point2D[] { };
				triangles = new IndexTriangle[] { };
				return false;
			}
		}

		/// <summary>
		/// Triangulates a polygon (inner and outer loops) in a mesh keeping the source indices of its vertices.
		/// </summary>
		/// <param name="outerLoop"></param>
		/// <param name="innerLoops"></param>
		/// <param name="checkDir"></param>
		/// <param name="vertices"></param>
		/// <param name="triangles"></param>
		/// <returns></returns>
		internal static bool TriangulateLoops(IList<HiddenLineVertex> outerLoop, IList<IList<HiddenLineVertex>> innerLoops, bool checkDir, out Point2D[] vertices, out IndexTriangle[] triangles)
		{
			List<Point2D> outer;
			Vertex[] vert;
			int marker, i;

			Polygon inputGeometry = new Polygon();

			// outer loop
			outer = new List<Point2D>();
			// ContourVertex carries each point's SourceIndex along with its coordinates through
			// triangulation.
			vert = new ContourVertex[outerLoop.Count - 1];
			marker = 0;

			for (i = 0; i < outerLoop.Count - 1; i++)
			{
				Point2D p = outerLoop[i].Position;
				outer.Add(p);
				vert[i] = new ContourVertex(p.X, p.Y, outerLoop[i].SourceIndex);
			}

			// The closing point is appended only to the list passed to IsPolygonConvex, matching
			// the closed loops other callers pass. vert still omits it.
			outer.Add(outerLoop[0].Position);
			inputGeometry.AddContour(vert, marker, false, IsPolygonConvex(outer));

			if (innerLoops != null)
			{
				foreach (IList<HiddenLineVertex> ptlst in innerLoops)
				{
					vert = new ContourVertex[ptlst.Count - 1];
					List<Point2D> inner = new List<Point2D>();

					for (i = 0; i < ptlst.Count - 1; i++)
					{
						Point2D p = ptlst[i].Position;
						inner.Add(p);
						vert[i] = new ContourVertex(p.X, p.Y, ptlst[i].SourceIndex);
					}

					inner.Add(ptlst[0].Position);

					marker++;

					inputGeometry.AddContour(vert, marker, true, IsPolygonConvex(inner));
				}
			}

			Point2D[] vertices2;
			IndexTriangle[] triangles2;
			// TriangulatePolygon fills triangles2 with positions in the mesh's vertex list. The
			// loop below overwrites each entry.
			var success = TriangulatePolygon(out vertices2, out triangles2, inputGeometry, out TriangleNet.Meshing.IMesh mesh);

			if (success)
			{
				var verts = mesh.Vertices.ToArray();
				int cnt = 0;

				foreach (var t in mesh.Triangles)
				{
					// Positions are replaced by the Index each ContourVertex carries, so the
					// triangles refer to that numbering, not to positions in vertices.
					int a = ((ContourVertex)verts[t.P0]).Index;
					int b = ((ContourVertex)verts[t.P1]).Index;
					int c = ((ContourVertex)verts[t.P2]).Index;

					triangles2[cnt++] = new IndexTriangle(a, b, c);
				}
			}

			vertices = vertices2;
			triangles = triangles2;

			return success;
		}


		internal static bool TriangulateLoops3D(IList<Point3D> outerLoop, IList<IList<Point3D>> innerLoops, bool checkDir, out Point2D[] vertices, out IndexTriangle[] triangles)
		{
			// The whole loop, closing point included, is copied, because Triangulate drops the
			// last point itself.
			Point2D[] polygon = new Point2D[outerLoop.Count];

			for (int i = 0; i < outerLoop.Count; i++)
			{
				// The cast to Point2D drops Z, so 3D loops are triangulated in their XY
				// projection.
				polygon[i] = new Point2D(((Point2D)outerLoop[i]).X, ((Point2D)outerLoop[i]).Y);
			}

			IList<IList<Point2D>> holes;

			// An empty hole list is passed as null, like a missing one.
			if ((innerLoops != null) && (innerLoops.Count > 0))
			{
				holes = new List<IList<Point2D>>();

				for (int i = 0; i < innerLoops.Count; i++)
				{
					holes.Add(new Point2D[innerLoops[i].Count]);

					for (int j = 0; j < innerLoops[i].Count; j++)
					{
						holes[i][j] = new Point2D(((Point2D)innerLoops[i][j]).X, ((Point2D)innerLoops[i][j]).Y);
					}
				}
			}
			else
			{
				holes = null;
			}

			// Orientation and all argument checks happen in the Point2D overload.
			return Triangulate(polygon, holes, checkDir, out vertices, out triangles);
		}

		/// <summary>
		/// Check if the bounding rectangles of 2 polygons overlap or touch each other.
		/// </summary>
		/// <param name="firstMin"></param>
		/// <param name="firstMax"></param>
		/// <param name="secondMin"></param>
		/// <param name="secondMax"></param>
		/// <returns>True or false</returns>
		public static bool DoOverlapOrTouch(Point2D firstMin, Point2D firstMax, Point2D secondMin, Point2D secondMax)
		{
			// The test compares centres and half-extents. For first (0,0)-(2,2) and second
			// (2,0)-(4,2), w = h = w2 = h2 = 1, centres are (1,1) and (3,1), dX = 2 <= 2 and dY =
			// 0 <= 2, so rectangles that share an edge count as touching.
			double w = (firstMax.X - firstMin.X) / 2;
			double h = (firstMax.Y - firstMin.Y) / 2;

			double fPosX = firstMin.X + w;
			double fPosY = firstMin.Y + h;

			double w2 = (secondMax.X - secondMin.X) / 2;
			double h2 = (secondMax.Y - secondMin.Y) / 2;

			double sPosX = secondMin.X + w2;
			double sPosY = secondMin.Y + h2;

			double dX = sPosX - fPosX;
			double dY = sPosY - fPosY;

			return (Math.Abs(dX) <= w + w2 && Math.Abs(dY) <= h + h2);
		}

		/// <summary>
		/// Check if the bounding rectangles of 2 meshes overlap or touch each other.
		/// </summary>
		/// <param name="first"></param>
		/// <param name="second"></param>
		/// <returns></returns>
		public static bool DoOverlapOrTouch(Mesh first, Mesh second)
		{
			return CheckMeshOverlap(first, second, true, out _);
		}

		/// <summary>
		/// Check if the bounding rectangles of 2 meshes overlap each other.
		/// </summary>
		/// <param name="first"></param>
		/// <param name="second"></param>
		/// <returns></returns>
		public static bool DoOverlap(Mesh first, Mesh second)
		{
			return CheckMeshOverlap(first, second, false, out _);
		}


		internal static bool CheckMeshOverlap(Mesh first, Mesh second, bool tolerant, out List<Point3D> interPts)
		{
			// Bounding boxes are refreshed first because BoxSize feeds the flatness tolerance
			// below.
			first.UpdateBoundingBox(null);
			second.UpdateBoundingBox(null);

			// The flatness tolerance is a millionth of each mesh's box diagonal.
			double firstHasThickess = first.BoxSize.Diagonal * 1e-6;
			double secondHasThickess = second.BoxSize.Diagonal * 1e-6;

			interPts = new List<Point3D>();

			// The vertex-inside test runs only when the containing mesh is closed and not flat or
			// linear. It ignores tolerant.
			if (!first.IsFlatOrLinear(firstHasThickess, out _) && first.IsClosed)
			{
				if (HasVertexInside(second, first, ref interPts))
				{
					return true;
				}
			}

			if (!second.IsFlatOrLinear(secondHasThickess, out _) && second.IsClosed)
			{
				if (HasVertexInside(first, second, ref interPts))
				{
					return true;
				}
			}

			// When neither containment test succeeds, the edge-versus-triangle test decides, and
			// tolerant is applied only there.
			return CheckTriangleOverlap(first.Vertices, second.Vertices, first.Triangles, second.Triangles, tolerant, ref interPts);
		}


		internal static bool HasVertexInside(Mesh a2D, Mesh aC, ref List<Point3D> interPts)
		{
			// Returns at the first contained vertex, so interPts gains at most one point.
			for (int i = 0; i < a2D.Vertices.Length; i++)
			{
				if (aC.IsPointInside(a2D.Vertices[i]))
				{
					interPts.Add(a2D.Vertices[i]);

					return true;
				}
			}

			return false;
		}


		internal static bool OverlapOrTouchTriangles(Point3D[] vert1, Point3D[] vert2, IndexTriangle[] tris1, IndexTriangle[] tris2)
		{
			List<Point3D> interPts = new List<Point3D>();
			// The found point is discarded, and only the boolean is returned.
			return CheckTriangleOverlap(vert1, vert2, tris1, tris2, true, ref interPts);
		}


		internal static bool OverlapTriangles(Point3D[] vert1, Point3D[] vert2, IndexTriangle[] tris1, IndexTriangle[] tris2)
		{
			List<Point3D> interPts = new List<Point3D>();
			return CheckTriangleOverlap(vert1, vert2, tris1, tris2, false, ref interPts);
		}


		internal static bool CheckTriangleOverlap(Point3D[] vert1, Point3D[] vert2, IndexTriangle[] tris1, IndexTriangle[] tris2, bool tolerant, ref List<Point3D> interPts)
		{
			Point3D interPt;

			// Each shared edge of the first mesh is tested once against every triangle of the
			// second, costing edges1 × tris2 intersection tests.
			IndexLine[] edges1 = GetEdgesWithoutDuplicates(tris1.ToList(), vert1.Length);
			Segment3D seg1;

			for (int i = 0; i < edges1.Length; i++)
			{
				seg1 = new Segment3D(vert1[edges1[i].V1], vert1[edges1[i].V2]);

				for (int j = 0; j < tris2.Length; j++)
				{
					// The fourth argument to IntersectWith is false. A hit returns at once with
					// that single point added to interPts.
					if (seg1.IntersectWith(vert2[tris2[j].V1], vert2[tris2[j].V2], vert2[tris2[j].V3], false, out interPt, out _, out _))
					{
						// In strict mode a hit is skipped when it lies at an end of the tested
						// edge or on any edge of the other triangle, within a millionth of that
						// edge's length.
						if (!tolerant)
						{
							Segment3D seg1a = new Segment3D(vert2[tris2[j].V1], vert2[tris2[j].V2]);
							Segment3D seg1b = new Segment3D(vert2[tris2[j].V2], vert2[tris2[j].V3]);
							Segment3D seg1c = new Segment3D(vert2[tris2[j].V3], vert2[tris2[j].V1]);

							// don't consider intersections with vertexes of other triangles
							if (Point3D.AreEqual(interPt, seg1.P0, seg1.Length * 1e-6) || Point3D.AreEqual(interPt, seg1.P1, seg1.Length * 1e-6)
								|| Point3D.AreEqual(interPt, seg1a.PointAt(seg1a.ClosestPointTo(interPt)), seg1a.Length * 1e-6)
								|| Point3D.AreEqual(interPt, seg1b.PointAt(seg1b.ClosestPointTo(interPt)), seg1b.Length * 1e-6)
								|| Point3D.AreEqual(interPt, seg1c.PointAt(seg1c.ClosestPointTo(interPt)), seg1c.Length * 1e-6))
							{
								continue;
							}
						}

						interPts.Add(interPt);
						return true;
					}
				}
			}

			// The reverse pass catches cases where only edges of the second mesh pierce triangles
			// of the first.
			IndexLine[] edges2 = GetEdgesWithoutDuplicates(tris2.ToList(), vert2.Length);
			Segment3D seg2;

			for (int i = 0; i < edges2.Length; i++)
			{
				seg2 = new Segment3D(vert2[edges2[i].V1], vert2[edges2[i].V2]);

				for (int j = 0; j < tris1.Length; j++)
				{
					if (seg2.IntersectWith(vert1[tris1[j].V1], vert1[tris1[j].V2], vert1[tris1[j].V3], false, out interPt, out _, out _))
					{
						// Same strict-mode filter as the first pass, with the roles of the meshes
						// swapped.
						if (!tolerant)
						{
							Segment3D seg2a = new Segment3D(vert1[tris1[j].V1], vert1[tris1[j].V2]);
							Segment3D seg2b = new Segment3D(vert1[tris1[j].V2], vert1[tris1[j].V3]);
							Segment3D seg2c = new Segment3D(vert1[tris1[j].V3], vert1[tris1[j].V1]);

							// don't consider intersections with vertexes of other triangles
							if (Point3D.AreEqual(interPt, seg2.P0, seg2.Length * 1e-6) || Point3D.AreEqual(interPt, seg2.P1, seg2.Length * 1e-6)
								|| Point3D.AreEqual(interPt, seg2a.PointAt(seg2a.ClosestPointTo(interPt)), seg2a.Length * 1e-6)
								|| Point3D.AreEqual(interPt, seg2b.PointAt(seg2b.ClosestPointTo(interPt)), seg2b.Length * 1e-6)
								|| Point3D.AreEqual(interPt, seg2c.PointAt(seg2c.ClosestPointTo(interPt)), seg2c.Length * 1e-6))
							{
								continue;
							}
						}

						interPts.Add(interPt);
						return true;
					}
				}
			}

			return false;
		}


		internal static InterPoint CreateIntersectionPoint(ICurve crv1, ICurve crv2, Point3D pt)
		{
			double par1;
			// The parameter of the closest point on each curve becomes that curve's parameter in
			// the InterPoint.
			crv1.ClosestPointTo(pt, out par1);

			double par2;
			crv2.ClosestPointTo(pt, out par2);

			return new InterPoint(pt.X, pt.Y, pt.Z,
				par1, 0,
				par2, 0);
		}


		/// <summary>
		/// Gets vertices for <see cref="ICurve"/> objects.
		/// </summary>
		/// <param name="contour"></param>
		/// <returns>If the curve is <see cref="LinearPath"/> returns its <see cref="LinearPath.Vertices"/>, otherwise returns <see cref="ICurve.StartPoint"/> and <see cref="ICurve.EndPoint"/>.</returns>
		public static Point3D[] GetSignificantPointsOnICurve(ICurve contour)
		{
			// A Point entity yields a single copy of its end point.
			if (contour is Point point)
			{
				return new[] { new Point3D(point.EndPoint.X, point.EndPoint.Y, point.EndPoint.Z) };
			}
			if (contour is LinearPath linearPath)
			{
				return ((Point3D[])linearPath.Vertices);
			}
			if (contour is CompositeCurve comCrv)
			{
				var vertices = new List<Point3D>();

				foreach (ICurve c in comCrv.CurveList)
				{
					// Each LinearPath adds all its vertices but its last, and any other curve adds
					// only its start point.
					if (c is LinearPath linearPath2)
					{
						vertices.AddRange(linearPath2.Vertices);
						vertices.RemoveAt(vertices.Count - 1);
					}
					else
					{
						vertices.Add(c.StartPoint);
					}
				}

				// The composite's end point is added once at the end. For a line A→B followed by a
				// path B,C,D, the list goes A, then A,B,C, then A,B,C,D.
				vertices.Add(contour.EndPoint);

				return vertices.ToArray();
			}

			// Any other curve gives just its start and end points.
			return new[] { contour.StartPoint, contour.EndPoint };
		}


		internal static float NormalizedParameter(double distTo, double firstDist, double secondDist)
		{
			float parameter = 0;
			// Example: distTo 15 between 10 and 20 gives (15 - 10) / 10 = 0.5. Equal distances
			// leave den at 0 and the parameter at 0.
			float den = (float)(secondDist - firstDist);

			if (den != 0)
			{
				parameter = (float)(distTo - firstDist) / den;
			}

			// The result is passed to LimitRange with bounds 0 and 1 before it is returned.
			LimitRange(0.0f, ref parameter, 1.0f);

			return parameter;
		}


		internal static double ComputeTangentAngle(Point3D[] pts, Point3D linePt0, Point3D startPt, Point3D linePt1, Vector3D vectDir)
		{
			// Despite the names, max tracks the smallest distance from linePt0 with maxIndex its
			// point, while maxNeg tracks the largest distance from startPt with maxNeg2 its point.
			double max = double.MaxValue;
			double maxNeg = 0;
			int maxIndex = 0;
			int maxNeg2 = 0;

			// pts must not be empty, since both indices stay 0 and pts[0] is read below.
			for (int i = 0; i < pts.Length; i++)
			{
				double dPos = Math.Abs(startPt.DistanceTo(pts[i]));
				double dNeg = Math.Abs(linePt0.DistanceTo(pts[i]));

				if (dNeg < max)
				{
					max = dNeg;
					maxIndex = i;
				}

				if (dPos > maxNeg)
				{
					maxNeg = dPos;
					maxNeg2 = i;
				}
			}

			// d2 is the larger of startPt's distances to those two points, which scales the offset
			// below to the size of the point set.
			double d2 = Math.Max(Math.Abs(startPt.DistanceTo(pts[maxIndex])), Math.Abs(startPt.DistanceTo(pts[maxNeg2])));

			// linePt1 is pushed along vectDir by three times d2. The angle is then taken between
			// the directions from linePt0 to that point and from linePt0 to linePt1.
			Point3D pTmp = linePt1 + vectDir * d2 * 3;
			Vector3D v2 = new Vector3D(linePt0, pTmp);
			Vector3D v1 = new Vector3D(linePt0, linePt1);

			v2.Normalize();
			v1.Normalize();

			return Math.Abs(Vector3D.AngleBetween(v2, v1));
		}


		internal static void CopyGeometryData(Entity src, Entity dst)
		{
			// Render and pick data are cloned from src only when dst has none, so existing dst
			// data is kept.
			if (dst.renderData == null)
			{
				dst.renderData = (Point3D)((Point2D)src.renderData).Clone();
				dst.pickData = (Point3D)((Point2D)src.pickData).Clone();
			}

			if (dst is Bar)
			{
				var srcBar = (Bar)src;
				var dstBar = (Bar)dst;

				if (srcBar.Vertices != null)
				{
					// The array is sized from src.Vertices but filled from src.renderVertices,
					// which must be at least that long. Each element is cloned, not shared.
					dstBar.renderVertices = new Point3D[srcBar.Vertices.Length];

					for (int i = 0; i < dstBar.renderVertices.Length; i++)
					{
						dstBar.renderVertices[i] = (Point3D)((Point2D)srcBar.renderVertices[i]).Clone();
					}
				}

				if (srcBar.Triangles != null)
				{
					dstBar.Triangles = new IndexTriangle[srcBar.Triangles.Length];

					for (int i = 0; i < dstBar.Triangles.Length; i++)
					{
						dstBar.Triangles[i] = (IndexTriangle)srcBar.Triangles[i].Clone();
					}
				}
			}
			else if (dst is Joint)
			{
				var srcJoint = (Joint)src;
				var dstJoint = (Joint)dst;

				if (srcJoint.Vertices != null)
				{
					dstJoint.renderVertices = new Point3D[srcJoint.Vertices.Length];

					for (int i = 0; i < dstJoint.renderVertices.Length; i++)
					{
						dstJoint.renderVertices[i] = (Point3D)((Point2D)srcJoint.renderVertices[i]).Clone();
					}
				}

				if (srcJoint.Triangles != null)
				{
					// Joint triangles are set through SetTriangles and then filled in place with
					// cloned triangles.
					dstJoint.SetTriangles(new IndexTriangle[srcJoint.Triangles.Length]);

					for (int i = 0; i < dstJoint.Triangles.Length; i++)
					{
						dstJoint.Triangles[i] = (IndexTriangle)srcJoint.Triangles[i].Clone();
					}
				}
			}
			else if (dst is Region)
			{
				var srcRegion = (Region)src;
				var dstRegion = (Region)dst;

				if (srcRegion.Vertices != null)
				{
					dstRegion.renderVertices = new Point3D[srcRegion.Vertices.Length];

					for (int i = 0; i < dstRegion.renderVertices.Length; i++)
					{
						dstRegion.renderVertices[i] = (Point3D)((Point2D)srcRegion.renderVertices[i]).Clone();
					}
				}

				if (srcRegion.Triangles != null)
				{
					dstRegion.Triangles = new IndexTriangle[srcRegion.Triangles.Length];

					for (int i = 0; i < dstRegion.Triangles.Length; i++)
					{
						dstRegion.Triangles[i] = (IndexTriangle)srcRegion.Triangles[i].Clone();
					}
				}
			}
			else if (dst is ICurve && (!(dst is LinearPath) && !(dst is Line)))
			{
				// For curves other than LinearPath and Line, only render vertices are copied, with
				// no triangles.
				var srcCurve = src;
				var dstCurve = dst;

				if (srcCurve.Vertices != null)
				{
					dstCurve.renderVertices = new Point3D[srcCurve.Vertices.Length];

					for (int i = 0; i < dstCurve.renderVertices.Length; i++)
					{
						dstCurve.renderVertices[i] = (Point3D)((Point2D)srcCurve.renderVertices[i]).Clone();
					}
				}
			}
		}

		#endregion
	}
}
