/*
 * Collects see-through triangles and quads as polygons, sorts them into binary space partitioning
 * trees and draws them in an order that depends on the camera. The Add methods turn points into
 * singly linked vertex chains that are closed by a copy of the first vertex. StorePolygon then
 * files each polygon in a plain-color list, an environment list, or both, depending on alpha and
 * material transparency. BuildTrees turns each list into a tree by repeatedly choosing a splitting
 * plane and partitioning; Partition cuts straddling polygons and relinks vertex chains in place,
 * so two polygons must never share one chain. Render picks a drawer delegate, Traverse asks a
 * FrontFacingTest at each node which half-space to draw first, and the Apply methods cache color,
 * alpha and environment so the render context's triangle batch is flushed only when one of them
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

internal sealed partial class BspRenderer
{
	/// <summary>
	/// A Branch node carries its coplanar polygon lists and two child nodes. FrontLeaf and BackLeaf
	/// close off an empty half-space and have a null Branches.
	/// </summary>
	public enum NodeKind
	{
		Branch = 0,
		FrontLeaf = 1,
		BackLeaf = 2
	}

	/// <summary>
	/// The values -1, 0 and 1 match the integer sides computed in ComputeIntersection. OnPlane
	/// means within tolerance of the plane, or no crossing where an edge is being tested.
	/// </summary>
	internal enum PlaneSide
	{
		Negative = -1,
		OnPlane = 0,
		Positive = 1
	}

	/// <summary>
	/// Tuning of the tree: how many candidate planes ChooseSplitPlane tries, and whether only the
	/// coplanar group facing the camera is drawn at a split node.
	/// </summary>
	internal static class BspSettings
	{
		internal static int MAX_CANDIDATES = 48;

		internal static bool frontFacingOnly = false;
	}

	/// <summary>
	/// This is where batches are flushed with DrawCurrentBuffer and restarted with
	/// GLBeginDrawTriangles whenever shader, color alpha or environment state changes.
	/// </summary>
	private RenderContextBase renderContext;
	/// <summary>
	/// The field is static, so the renderer constructed most recently sets the tolerance used by
	/// every instance and by the static helpers.
	/// </summary>
	private static float tolerance;

	/// <summary>
	/// The drawers pass this as the textureShader argument of ApplyShaderState, which only
	/// MaterialPolygon uses.
	/// </summary>
	internal shaderType shader;

	/// <summary>
	/// Called only when the effective front color's ARGB value differs from currentColor.
	/// </summary>
	public ColorSetter frontColorSetter;

	/// <summary>
	/// Receives the background RGB combined with the polygon's alpha whenever that alpha changes.
	/// </summary>
	public ColorSetter backColorSetter;

	/// <summary>
	/// Head and tail of the list of polygons whose own color is not fully opaque; Append adds at
	/// the tail, so insertion order is kept.
	/// </summary>
	private BspPolygon colorPolygonsHead;

	private BspPolygon colorPolygonsTail;

	/// <summary>
	/// Head and tail of the list of polygons whose rendered color is translucent or whose material
	/// is transparent; it holds EnvironmentPolygon and MaterialPolygon entries.
	/// </summary>
	private EnvironmentPolygon environmentPolygonsHead;

	private EnvironmentPolygon environmentPolygonsTail;

	private BackfaceSettings backfaceSettings;

	/// <summary>
	/// Caches the last color sent to frontColorSetter, so repeated colors cost no state change.
	/// </summary>
	internal Color currentColor;

	/// <summary>
	/// Caches the last alpha sent to backColorSetter; SetBackgroundColor resets it to the
	/// background's alpha.
	/// </summary>
	private byte currentAlpha;

	/// <summary>
	/// Caches the environment level last applied, so ApplyEnvironment flushes only on a real
	/// change.
	/// </summary>
	internal float currentEnvironmentLevel;

	private IEnvironment currentEnvironment;

	private Color backgroundColor;

	/// <summary>
	/// Its Environment value is kept in step with the environment level that ApplyEnvironment
	/// applies.
	/// </summary>
	private Material material = new Material(StringTable.lha(873984122));

	internal ShaderParameters shaderParameters;

	internal shaderType backShader;

	/// <summary>
	/// The tolerance is one ten-thousandth of size, with a floor of 1E-08. For example, size 1000
	/// gives 0.1, and size 0 gives the floor.
	/// </summary>
	public BspRenderer(RenderContextBase renderContext, double size)
	{
		this.renderContext = renderContext;
		tolerance = (float)(size * 0.0001);
		if (tolerance < 1E-08f)
		{
			tolerance = 1E-08f;
		}
	}

	/// <summary>
	/// Turns a signed plane distance into a side, using a dead band of ±tolerance. For example,
	/// with tolerance 0.1, a distance of -0.05 counts as OnPlane.
	/// </summary>
	private static PlaneSide GetSide(float distance)
	{
		PlaneSide result;
		if (distance < 0f - tolerance)
		{
			result = PlaneSide.Negative;
		}
		else if (distance > tolerance)
		{
			result = PlaneSide.Positive;
		}
		else
		{
			result = PlaneSide.OnPlane;
		}
		return result;
	}

	/// <summary>
	/// The difference must be strictly smaller than tolerance.
	/// </summary>
	private static bool AreClose(float a, float b)
	{
		return Math.Abs(a - b) < tolerance;
	}

	private static bool AreClose(Vertex a, Vertex b)
	{
		return AreClose(a.X, b.X) && AreClose(a.Y, b.Y) && AreClose(a.Z, b.Z);
	}

	/// <summary>
	/// Inserts at the head, so each output list of Partition comes out in reverse input order.
	/// </summary>
	private static void PushFront(ref BspPolygon polygon, ref BspPolygon list)
	{
		polygon.Next = list;
		list = polygon;
	}

	/// <summary>
	/// Consumes the polygon list and sorts each polygon into one of four lists. Polygons with a
	/// crossing edge on each side are cut in two. The other polygons are classified as a whole: the
	/// Negative side goes to front, the Positive side to back, and the rest to coplanarFront if the
	/// normal matches the plane's normal or to coplanarBack if it does not.
	/// </summary>
	private static void Partition(Plane plane, ref BspPolygon polygons, out BspPolygon front, out BspPolygon back, out BspPolygon coplanarFront, out BspPolygon coplanarBack)
	{
		BspPolygon polygon = polygons;
		back = (coplanarFront = (coplanarBack = (front = null)));
		while (polygon != null)
		{
			BspPolygon next = polygon.Next;
			// Detaches the polygon from the input chain before PushFront relinks it into an output
			// list.
			polygon.Next = null;
			Vertex secondIntersection = null;
			Vertex firstEdge = FindCrossingEdge(polygon.Vertices, plane, out var firstIntersection, out var firstSide);
			Vertex secondEdge;
			if (firstEdge != null)
			{
				// The search for the second edge resumes after the first edge, so the same edge is
				// not found twice.
				secondEdge = FindCrossingEdge(firstEdge.Next, plane, out secondIntersection, out var secondSide);
				// Two edges leaving the same side do not bound a crossing, so no split is made.
				if (secondEdge != null && firstSide == secondSide)
				{
					secondEdge = null;
				}
			}
			else
			{
				secondEdge = null;
			}
			if (firstEdge != null && secondEdge != null)
			{
				BspPolygon split = SplitPolygon(polygon, firstEdge, firstIntersection, secondEdge, secondIntersection);
				// After SplitPolygon, the original polygon keeps the start vertex of firstEdge and
				// therefore lies on firstSide. The new piece starts at secondEdge and lies on the
				// opposite side.
				if (firstSide == PlaneSide.Negative)
				{
					PushFront(ref polygon, ref front);
					PushFront(ref split, ref back);
				}
				else
				{
					PushFront(ref split, ref front);
					PushFront(ref polygon, ref back);
				}
			}
			else
			{
				// Reached when the polygon only touches the plane or yields no pair of opposite
				// crossings; ClassifyPolygon decides by vertex majority.
				PlaneSide side = ClassifyPolygon(polygon, plane);
				if (side == PlaneSide.Negative)
				{
					PushFront(ref polygon, ref front);
				}
				else if (side == PlaneSide.Positive)
				{
					PushFront(ref polygon, ref back);
				}
				else if (AreClose(polygon.Plane.NormalX, plane.NormalX) && AreClose(polygon.Plane.NormalY, plane.NormalY) && AreClose(polygon.Plane.NormalZ, plane.NormalZ))
				{
					PushFront(ref polygon, ref coplanarFront);
				}
				else
				{
					PushFront(ref polygon, ref coplanarBack);
				}
			}
			polygon = next;
		}
		// Clears the caller's reference because the input chain has been spread across the output
		// lists.
		polygons = null;
	}

	/// <summary>
	/// Walks the edges from vertices and returns the first edge whose start lies off the plane and
	/// whose end lies on it or across it. side is the start vertex's side. intersection is either a
	/// copy of the end vertex or the interpolated crossing point.
	/// </summary>
	private static Vertex FindCrossingEdge(Vertex vertices, Plane plane, out Vertex intersection, out PlaneSide side)
	{
		Vertex vertex = vertices;
		while (vertex.Next != null)
		{
			side = vertex.ComputeIntersection(vertex.Next, plane, out intersection);
			if (side != PlaneSide.OnPlane)
			{
				Point3D p = new Point3D(vertex.X, vertex.Y, vertex.Z);
				Vector3D v = new Vector3D(vertex.NormalX, vertex.NormalY, vertex.NormalZ);
				Point3D p2 = new Point3D(vertex.Next.X, vertex.Next.Y, vertex.Next.Z);
				Vector3D v2 = new Vector3D(vertex.Next.NormalX, vertex.Next.NormalY, vertex.Next.NormalZ);
				Point3D testPoint = new Point3D(intersection.X, intersection.Y, intersection.Z);
				// Interpolate leaves the normal at zero, so a normal is blended from the edge's
				// two end normals at the intersection point.
				Vector3D vector3D = devDept.Geometry.Utility.NormalInterpolation(p, v, p2, v2, testPoint);
				intersection.NormalX = (float)((Vector2D)vector3D).X;
				intersection.NormalY = (float)((Vector2D)vector3D).Y;
				intersection.NormalZ = (float)vector3D.Z;
				return vertex;
			}
			vertex = vertex.Next;
		}
		intersection = null;
		side = PlaneSide.OnPlane;
		return null;
	}

	/// <summary>
	/// Cuts one closed chain into two by relinking it in place. The original keeps the vertices
	/// before firstEdge.Next and after secondEdge, joined by copies of the two intersection points.
	/// The returned clone runs from secondEdge through the second point, the first point and the
	/// cut-out vertices, and closes with a copy of secondEdge. Separate copies of each point are
	/// made so that the two chains share no vertex objects.
	/// </summary>
	private static BspPolygon SplitPolygon(BspPolygon polygon, Vertex firstEdge, Vertex firstPoint, Vertex secondEdge, Vertex secondPoint)
	{
		Vertex firstPointCopy = firstPoint.Copy();
		Vertex secondPointCopy = secondPoint.Copy();
		Vertex firstPointCopy2 = firstPoint.Copy();
		Vertex secondPointCopy2 = secondPoint.Copy();
		Vertex secondEdgeCopy = secondEdge.Copy();
		Vertex oldNext = firstEdge.Next;
		// If the second point coincides with the vertex after secondEdge, the copy is dropped so
		// the original chain gets no duplicate corner.
		if (AreClose(secondPointCopy, secondEdge.Next))
		{
			firstPointCopy.Next = secondEdge.Next;
		}
		else
		{
			secondPointCopy.Next = secondEdge.Next;
			firstPointCopy.Next = secondPointCopy;
		}
		firstEdge.Next = firstPointCopy;
		secondPointCopy2.Next = firstPointCopy2;
		secondEdge.Next = secondPointCopy2;
		// When the two crossing edges are adjacent, the new piece is just the triangle made of
		// secondEdge, the second point and the first point.
		if (oldNext == secondEdge)
		{
			firstPointCopy2.Next = secondEdgeCopy;
		}
		else
		{
			// Likewise, the first point is skipped in the new piece when it coincides with the old
			// successor of firstEdge.
			if (AreClose(firstPointCopy2, oldNext))
			{
				secondPointCopy2.Next = oldNext;
			}
			else
			{
				firstPointCopy2.Next = oldNext;
			}
			Vertex vertex = oldNext;
			// Finds the last cut-out vertex before secondEdge so the new chain can close on
			// secondEdge's copy.
			while (vertex.Next != secondEdge)
			{
				vertex = vertex.Next;
			}
			vertex.Next = secondEdgeCopy;
		}
		// Clone keeps the color, plane, entity, selection and subtype data; only the vertex chain
		// is replaced.
		BspPolygon result = (BspPolygon)polygon.Clone();
		result.Vertices = secondEdge;
		return result;
	}

	/// <summary>
	/// Vertices on both sides lead to a majority vote. For example, distances -1, -1 and 2 give
	/// Negative, while one vertex on each side plus one on the plane gives OnPlane.
	/// </summary>
	private static PlaneSide ClassifyPolygon(BspPolygon polygon, Plane plane)
	{
		bool hasNegative = false;
		bool hasPositive = false;
		Vertex vertex;
		float distance;
		// The loop stops before the closing copy of the first vertex, so each corner is counted
		// once.
		for (vertex = polygon.Vertices; vertex.Next != null; vertex = vertex.Next)
		{
			distance = plane.NormalX * vertex.X + plane.NormalY * vertex.Y + plane.NormalZ * vertex.Z + plane.Distance;
			if (distance < 0f - tolerance)
			{
				hasNegative = true;
			}
			else if (distance > tolerance)
			{
				hasPositive = true;
			}
		}
		if (hasNegative && hasPositive)
		{
			int negativeCount = 0;
			int positiveCount = 0;
			for (vertex = polygon.Vertices; vertex.Next != null; vertex = vertex.Next)
			{
				distance = plane.NormalX * vertex.X + plane.NormalY * vertex.Y + plane.NormalZ * vertex.Z + plane.Distance;
				if (distance < 0f - tolerance)
				{
					negativeCount++;
				}
				else if (distance > tolerance)
				{
					positiveCount++;
				}
			}
			if (negativeCount > positiveCount)
			{
				return PlaneSide.Negative;
			}
			if (positiveCount > negativeCount)
			{
				return PlaneSide.Positive;
			}
			return PlaneSide.OnPlane;
		}
		if (hasNegative)
		{
			return PlaneSide.Negative;
		}
		if (hasPositive)
		{
			return PlaneSide.Positive;
		}
		return PlaneSide.OnPlane;
	}

	/// <summary>
	/// Every vertex gets the same normal d, and the plane passes through a with normal d.
	/// </summary>
	public void AddPolygon(Point3D a, Point3D b, Point3D c, Vector3D d, GfxAttributesColorAndMaterial e, Entity f, bool g)
	{
		Vertex a2 = new Vertex((float)((Point2D)a).X, (float)((Point2D)a).Y, (float)a.Z, (float)((Vector2D)d).X, (float)((Vector2D)d).Y, (float)d.Z);
		Vertex vertex = new Vertex((float)((Point2D)b).X, (float)((Point2D)b).Y, (float)b.Z, (float)((Vector2D)d).X, (float)((Vector2D)d).Y, (float)d.Z);
		Vertex a3 = new Vertex((float)((Point2D)c).X, (float)((Point2D)c).Y, (float)c.Z, (float)((Vector2D)d).X, (float)((Vector2D)d).Y, (float)d.Z);
		Plane b2 = new Plane(a, d);
		AddPolygon(a2, vertex, a3, e, b2, f, g);
	}

	public void AddPolygon(Point3D a, Point3D b, Point3D c, Vector3D d, PointF e, PointF f, PointF g, GfxAttributesColorAndMaterial i, Entity j, bool m)
	{
		TexturedVertex a2 = new TexturedVertex((float)((Point2D)a).X, (float)((Point2D)a).Y, (float)a.Z, (float)((Vector2D)d).X, (float)((Vector2D)d).Y, (float)d.Z, e);
		TexturedVertex texturedVertex = new TexturedVertex((float)((Point2D)b).X, (float)((Point2D)b).Y, (float)b.Z, (float)((Vector2D)d).X, (float)((Vector2D)d).Y, (float)d.Z, f);
		TexturedVertex a3 = new TexturedVertex((float)((Point2D)c).X, (float)((Point2D)c).Y, (float)c.Z, (float)((Vector2D)d).X, (float)((Vector2D)d).Y, (float)d.Z, g);
		Plane b2 = new Plane(a, d);
		AddPolygon(a2, texturedVertex, a3, i, b2, j, m);
	}

	/// <summary>
	/// Adds a four-corner polygon when d lies on a's plane for normal e. Otherwise it falls back to
	/// two triangles.
	/// </summary>
	public void AddQuad(Point3D a, Point3D b, Point3D c, Point3D d, Vector3D e, GfxAttributesColorAndMaterial f, Entity g, bool i)
	{
		// Compares the projections of a and d onto e. For example, with e = (0,0,1), a.Z = 0, d.Z
		// = 0.5 and tolerance 0.1, the gap of 0.5 exceeds the tolerance, so the quad is split.
		if (Math.Abs(Vector3D.Dot(a.AsVector, e) - Vector3D.Dot(d.AsVector, e)) > tolerance)
		{
			AddPolygon(a, b, c, e, f, g, i);
			// The second triangle gets its normal from the Vector3D built from its own three
			// points, because e may not fit it.
			AddPolygon(a, c, d, new Vector3D(a, c, d), f, g, i);
			return;
		}
		Plane b2 = new Plane(a, e);
		Vertex head = null;
		Vertex tail = null;
		Vertex a2 = new Vertex((float)((Point2D)a).X, (float)((Point2D)a).Y, (float)a.Z, (float)((Vector2D)e).X, (float)((Vector2D)e).Y, (float)e.Z);
		AppendVertex(ref head, ref tail, a2);
		AppendVertex(ref head, ref tail, new Vertex((float)((Point2D)b).X, (float)((Point2D)b).Y, (float)b.Z, (float)((Vector2D)e).X, (float)((Vector2D)e).Y, (float)e.Z));
		AppendVertex(ref head, ref tail, new Vertex((float)((Point2D)c).X, (float)((Point2D)c).Y, (float)c.Z, (float)((Vector2D)e).X, (float)((Vector2D)e).Y, (float)e.Z));
		AppendVertex(ref head, ref tail, new Vertex((float)((Point2D)d).X, (float)((Point2D)d).Y, (float)d.Z, (float)((Vector2D)e).X, (float)((Vector2D)e).Y, (float)e.Z));
		// A separate copy closes the chain; reusing a2 itself would turn the chain into a cycle,
		// and the loops rely on reaching a null Next.
		AppendVertex(ref head, ref tail, a2.Copy());
		StorePolygon(f, head, b2, g, i);
	}

	/// <summary>
	/// All other Add overloads end here. The chain is a, b, c plus a copy of a, which ends the
	/// chain; Copy keeps the TexturedVertex subtype and its texture coordinate.
	/// </summary>
	public void AddPolygon(Vertex a, Vertex b, Vertex c, GfxAttributesColorAndMaterial d, Plane e, Entity f, bool g)
	{
		Vertex head = null;
		Vertex tail = null;
		AppendVertex(ref head, ref tail, a);
		AppendVertex(ref head, ref tail, b);
		AppendVertex(ref head, ref tail, c);
		AppendVertex(ref head, ref tail, a.Copy());
		StorePolygon(d, head, e, f, g);
	}

	/// <summary>
	/// Each vertex takes its own normal and texture coordinate, while the plane normal comes from
	/// the three points.
	/// </summary>
	public void AddPolygon(Point3D a, Point3D b, Point3D c, Vector3D d, Vector3D e, Vector3D f, PointF g, PointF i, PointF j, GfxAttributesColorAndMaterial m, Entity n, bool p)
	{
		TexturedVertex a2 = new TexturedVertex((float)((Point2D)a).X, (float)((Point2D)a).Y, (float)a.Z, (float)((Vector2D)d).X, (float)((Vector2D)d).Y, (float)d.Z, g);
		TexturedVertex texturedVertex = new TexturedVertex((float)((Point2D)b).X, (float)((Point2D)b).Y, (float)b.Z, (float)((Vector2D)e).X, (float)((Vector2D)e).Y, (float)e.Z, i);
		TexturedVertex a3 = new TexturedVertex((float)((Point2D)c).X, (float)((Point2D)c).Y, (float)c.Z, (float)((Vector2D)f).X, (float)((Vector2D)f).Y, (float)f.Z, j);
		Plane b2 = new Plane(a, new Vector3D(a, b, c));
		AddPolygon(a2, texturedVertex, a3, m, b2, n, p);
	}

	public void AddPolygon(Point3D a, Point3D b, Point3D c, Vector3D d, Vector3D e, Vector3D f, GfxAttributesColorAndMaterial g, Entity i, bool j)
	{
		Vertex a2 = new Vertex((float)((Point2D)a).X, (float)((Point2D)a).Y, (float)a.Z, (float)((Vector2D)d).X, (float)((Vector2D)d).Y, (float)d.Z);
		Vertex vertex = new Vertex((float)((Point2D)b).X, (float)((Point2D)b).Y, (float)b.Z, (float)((Vector2D)e).X, (float)((Vector2D)e).Y, (float)e.Z);
		Vertex vertex2 = new Vertex((float)((Point2D)c).X, (float)((Point2D)c).Y, (float)c.Z, (float)((Vector2D)f).X, (float)((Vector2D)f).Y, (float)f.Z);
		Plane b2 = new Plane(a, new Vector3D(a, b, c));
		AddPolygon(a2, vertex, vertex2, g, b2, i, j);
	}

	/// <summary>
	/// Positions and per-vertex normals come from the PointNormalUv values, and the plane normal
	/// comes from the three points.
	/// </summary>
	public void AddPolygon(PointNormalUv a, PointNormalUv b, PointNormalUv c, GfxAttributesColorAndMaterial d, Entity e, bool f)
	{
		Vector3D v = new Vector3D(a, b, c);
		Vertex a2 = new Vertex(a);
		Vertex vertex = new Vertex(b);
		Vertex a3 = new Vertex(c);
		Plane b2 = new Plane(a, v);
		AddPolygon(a2, vertex, a3, d, b2, e, f);
	}

	/// <summary>
	/// Appends at the tail, keeping vertex order, which DrawTriangleFan needs for its fan.
	/// </summary>
	private void AppendVertex(ref Vertex head, ref Vertex tail, Vertex vertex)
	{
		if (head == null)
		{
			head = vertex;
		}
		else
		{
			tail.Next = vertex;
		}
		tail = vertex;
	}

	/// <summary>
	/// A polygon can go to both lists, to one, or to neither when its color, rendered color and
	/// material are all opaque.
	/// </summary>
	private void StorePolygon(GfxAttributesColorAndMaterial a, Vertex b, Plane c, Entity d, bool e)
	{
		bool addedToColorList = false;
		Color color = a.GetColor();
		if (color.A != byte.MaxValue)
		{
			Append(ref colorPolygonsHead, ref colorPolygonsTail, new BspPolygon(color, b, c, d, e));
			addedToColorList = true;
		}
		if (a.RenderedColor.A != byte.MaxValue || a.IsMaterialTransparent())
		{
			Vertex vertices;
			if (addedToColorList)
			{
				// Partition and SplitPolygon relink Next pointers in place, so the second list
				// gets its own chain instead of sharing the first one.
				vertices = CopyVertices(b);
			}
			else
			{
				vertices = b;
			}
			// A textured chain becomes a MaterialPolygon, which draws with the material's texture
			// and its diffuse color.
			if (b is TexturedVertex)
			{
				// Intensity is stored as a byte; for example, 0.5 gives 127 after truncation, and
				// drawing later divides by 255.
				Append(ref environmentPolygonsHead, ref environmentPolygonsTail, new MaterialPolygon(a.Material.Diffuse, vertices, c, (byte)(a.EnvironmentIntensity * byte.MaxValue), a.EnvironmentMap, d, e, a.Material));
			}
			else
			{
				Append(ref environmentPolygonsHead, ref environmentPolygonsTail, new EnvironmentPolygon(a.RenderedColor, vertices, c, (byte)(a.EnvironmentIntensity * byte.MaxValue), a.EnvironmentMap, d, e));
			}
		}
	}

	private Vertex CopyVertices(Vertex a)
	{
		Vertex head = a.Copy();
		Vertex tail = head;
		for (Vertex vertex = a.Next; vertex != null; vertex = vertex.Next)
		{
			tail.Next = vertex.Copy();
			tail = tail.Next;
		}
		return head;
	}

	/// <summary>
	/// Keeps insertion order through the tail reference; head is set only by the first append.
	/// </summary>
	private void Append<T>(ref T head, ref T tail, T polygon) where T : BspPolygon
	{
		if (head == null)
		{
			head = polygon;
		}
		else
		{
			tail.Next = polygon;
		}
		tail = polygon;
	}

	/// <summary>
	/// The first tree is built from the plain-color list and the second from the environment list;
	/// an empty list yields a null tree.
	/// </summary>
	public void BuildTrees(out BspNode a, out BspNode b)
	{
		a = BuildTree(colorPolygonsHead);
		b = BuildTree(environmentPolygonsHead);
	}

	/// <summary>
	/// Builds the tree without recursion, using an explicit stack of frames. The variable result
	/// carries the most recently finished subtree up to the frame that waits for it.
	/// </summary>
	public static BspNode BuildTree(BspPolygon a)
	{
		if (a == null)
		{
			return null;
		}
		BspNode result = null;
		Stack<BuildFrame> stack = new Stack<BuildFrame>();
		stack.Push(new BuildFrame
		{
			Polygon = a,
			State = 0
		});
		while (stack.Count != 0)
		{
			BuildFrame frame = stack.Pop();
			switch (frame.State)
			{
			// State 0 partitions the frame's polygons and creates the branch node. An empty
			// half-space gets a leaf at once; otherwise a child frame is pushed above this one.
			case 0:
				if (frame.Polygon == null)
				{
					result = null;
					break;
				}
				ChooseSplitPlane(frame.Polygon, out var plane);
				Partition(plane, ref frame.Polygon, out frame.Front, out frame.Back, out var coplanarFront, out var coplanarBack);
				frame.Node = new BspNode(NodeKind.Branch, coplanarFront, coplanarBack);
				if (frame.Front == null)
				{
					frame.Node.Branches.FrontChild = new BspNode(NodeKind.FrontLeaf, null, null);
				}
				if (frame.Back == null)
				{
					frame.Node.Branches.BackChild = new BspNode(NodeKind.BackLeaf, null, null);
				}
				// The front subtree is built first. The back subtree is only started directly from
				// here when there is no front subtree.
				if (frame.Front != null)
				{
					frame.State = 1;
					stack.Push(frame);
					stack.Push(new BuildFrame
					{
						Polygon = frame.Front,
						State = 0
					});
				}
				else if (frame.Back != null)
				{
					frame.State = 2;
					stack.Push(frame);
					stack.Push(new BuildFrame
					{
						Polygon = frame.Back,
						State = 0
					});
				}
				// If no child frame was pushed, this node is already complete and becomes the
				// result for the parent.
				result = frame.Node;
				break;
			// State 1 means the front subtree just finished. It is attached, and the back subtree
			// is started if there is one.
			case 1:
				frame.Node.Branches.FrontChild = result;
				result = frame.Node;
				if (frame.Back != null)
				{
					frame.State = 2;
					stack.Push(frame);
					stack.Push(new BuildFrame
					{
						Polygon = frame.Back,
						State = 0
					});
				}
				break;
			// State 2 attaches the finished back subtree, and the node then counts as complete.
			case 2:
				frame.Node.Branches.BackChild = result;
				result = frame.Node;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Stores the backface settings that Render's drawer choice reads, then renders from the
	/// camera's location and view direction.
	/// </summary>
	internal void Render(devDept.Eyeshot.Viewport a, BspNode b, FrontFacingTest c, IEnvironment d, Color e, BackfaceSettings f)
	{
		backfaceSettings = f;
		Point3D location = a.Camera.Location;
		Vector3D viewNormal = a.Camera.ViewNormal;
		Render(a.DisplayMode, b, location, viewNormal, c, d, e);
	}

	/// <summary>
	/// The drawer depends on two things: whether an environment is given, and whether the backface
	/// color method has the value 2, which selects the variants that also apply back alpha.
	/// </summary>
	private void Render(displayType display, BspNode b, Point3D c, Vector3D d, FrontFacingTest e, IEnvironment f, Color g)
	{
		PolygonDrawer drawer;
		if (f == null)
		{
			if (backfaceSettings.ColorMethod == (backfaceColorMethodType)2)
			{
				drawer = delegate(BspPolygon polygons, Color selectionColor)
				{
					BspPolygon polygon = polygons;
					while (polygon != null)
					{
						polygon.ApplyShaderState(renderContext, backShader, shader);
						ApplyColorAndBackAlpha(polygon.Color, polygon.IsSelected, selectionColor);
						polygon.DrawTriangleFan(renderContext);
						polygon = polygon.Next;
					}
				};
			}
			else
			{
				drawer = DrawColorPolygons;
			}
		}
		else if (backfaceSettings.ColorMethod == (backfaceColorMethodType)2)
		{
			drawer = DrawEnvironmentPolygonsWithBackAlpha;
		}
		else
		{
			drawer = DrawEnvironmentPolygons;
		}
		Traverse(b, c, d, e, g, drawer);
	}

	/// <summary>
	/// Walks the tree depth first. Whichever child the test selects is drawn first, then the node's
	/// two coplanar lists, then the other child. With IsFrontFacing, this draws the half-space that
	/// does not contain the camera before the one that does.
	/// </summary>
	private void Traverse(BspNode a, Point3D b, Vector3D c, FrontFacingTest d, Color e, PolygonDrawer f)
	{
		Stack<TraversalFrame> stack = new Stack<TraversalFrame>();
		stack.Push(new TraversalFrame
		{
			Node = a,
			State = 0
		});
		while (stack.Count != 0)
		{
			TraversalFrame frame = stack.Pop();
			switch (frame.State)
			{
			case 0:
				// A null root draws nothing, and leaf nodes carry no polygons, so both end here.
				if (a != null && frame.Node.Kind == NodeKind.Branch)
				{
					// The plane used for the test is taken from the first polygon in the node's
					// coplanar-front list.
					if (d(frame.Node.Branches.Front.Plane, b, c))
					{
						frame.State = 1;
						stack.Push(frame);
						stack.Push(new TraversalFrame
						{
							Node = frame.Node.Branches.FrontChild,
							State = 0
						});
					}
					else
					{
						frame.State = 2;
						stack.Push(frame);
						stack.Push(new TraversalFrame
						{
							Node = frame.Node.Branches.BackChild,
							State = 0
						});
					}
				}
				break;
			// The front subtree is done; this node's lists are drawn, then the back subtree.
			case 1:
				f(frame.Node.Branches.Front, e);
				if (!BspSettings.frontFacingOnly)
				{
					f(frame.Node.Branches.Back, e);
				}
				stack.Push(new TraversalFrame
				{
					Node = frame.Node.Branches.BackChild,
					State = 0
				});
				break;
			// The back subtree is done; this node's lists are drawn in mirrored order, then the
			// front subtree.
			case 2:
				f(frame.Node.Branches.Back, e);
				if (!BspSettings.frontFacingOnly)
				{
					f(frame.Node.Branches.Front, e);
				}
				stack.Push(new TraversalFrame
				{
					Node = frame.Node.Branches.FrontChild,
					State = 0
				});
				break;
			}
		}
	}

	internal Color GetBackgroundColor()
	{
		return backgroundColor;
	}

	/// <summary>
	/// Resetting currentAlpha means the next polygon whose alpha differs from the background
	/// triggers a back-color update.
	/// </summary>
	internal void SetBackgroundColor(Color a)
	{
		backgroundColor = a;
		currentAlpha = a.A;
	}

	/// <summary>
	/// The list must hold EnvironmentPolygon entries; a plain BspPolygon would make the cast throw
	/// InvalidCastException.
	/// </summary>
	private void DrawEnvironmentPolygons(BspPolygon a, Color b)
	{
		for (EnvironmentPolygon polygon = (EnvironmentPolygon)(object)a; polygon != null; polygon = (EnvironmentPolygon)polygon.Next)
		{
			polygon.ApplyShaderState(renderContext, backShader, shader);
			// The byte intensity is converted back to a level; for example, 127 gives about 0.498.
			ApplyEnvironment(polygon.Color, polygon.IsSelected, (float)(int)polygon.EnvironmentIntensity / 255f, polygon.Environment, b);
			polygon.DrawTriangleFan(renderContext);
		}
	}

	private void DrawColorPolygons(BspPolygon a, Color b)
	{
		for (BspPolygon polygon = a; polygon != null; polygon = polygon.Next)
		{
			polygon.ApplyShaderState(renderContext, backShader, shader);
			ApplyColor(polygon.Color, polygon.IsSelected, b);
			polygon.DrawTriangleFan(renderContext);
		}
	}

	private void DrawEnvironmentPolygonsWithBackAlpha(BspPolygon a, Color b)
	{
		for (EnvironmentPolygon polygon = (EnvironmentPolygon)(object)a; polygon != null; polygon = (EnvironmentPolygon)polygon.Next)
		{
			polygon.ApplyShaderState(renderContext, backShader, shader);
			ApplyEnvironmentAndBackAlpha(polygon.Color, polygon.IsSelected, (float)(int)polygon.EnvironmentIntensity / 255f, polygon.Environment, b);
			polygon.DrawTriangleFan(renderContext);
		}
	}

	/// <summary>
	/// Selected polygons get the selection color but keep the current back alpha.
	/// </summary>
	private void ApplyColorAndBackAlpha(Color a, bool b, Color c)
	{
		ApplyColor(a, b, c);
		if (!b)
		{
			ApplyBackAlpha(a);
		}
	}

	/// <summary>
	/// A change of alpha flushes the pending triangles before the back color changes, so earlier
	/// triangles keep their own alpha; then a new batch starts.
	/// </summary>
	private void ApplyBackAlpha(Color a)
	{
		if (a.A != currentAlpha)
		{
			renderContext.DrawCurrentBuffer();
			backColorSetter(Color.FromArgb(a.A, GetBackgroundColor().R, GetBackgroundColor().G, GetBackgroundColor().B));
			currentAlpha = a.A;
			renderContext.GLBeginDrawTriangles();
		}
	}

	/// <summary>
	/// A selected polygon keeps its own alpha with the selection color's RGB, so it stays
	/// translucent.
	/// </summary>
	private void ApplyColor(Color a, bool b, Color c)
	{
		Color color;
		if (b)
		{
			color = Color.FromArgb(a.A, c);
		}
		else
		{
			color = a;
		}
		if (color.ToArgb() != currentColor.ToArgb())
		{
			frontColorSetter(color);
			currentColor = color;
		}
	}

	/// <summary>
	/// Restarts triangle batching after the material change.
	/// </summary>
	internal void SetFrontMaterial(Color a, bool b)
	{
		renderContext.SetMaterialFrontAmbientAndDiffuse(a, b);
		renderContext.GLBeginDrawTriangles();
	}

	private void ApplyEnvironmentAndBackAlpha(Color a, bool b, float c, IEnvironment d, Color e)
	{
		ApplyEnvironment(a, b, c, d, e);
		if (!b)
		{
			ApplyBackAlpha(a);
		}
	}

	/// <summary>
	/// A selected polygon also gets environment level 0. The color is updated like in ApplyColor,
	/// while a change of level or environment flushes the batch and updates the render context, the
	/// material field and any current shader technique.
	/// </summary>
	private void ApplyEnvironment(Color a, bool b, float c, IEnvironment d, Color e)
	{
		Color color;
		float environmentLevel;
		if (b)
		{
			color = Color.FromArgb(a.A, e);
			environmentLevel = 0f;
		}
		else
		{
			color = a;
			environmentLevel = c;
		}
		if (color.ToArgb() != currentColor.ToArgb())
		{
			frontColorSetter(color);
			currentColor = color;
		}
		if (environmentLevel != currentEnvironmentLevel || d != currentEnvironment)
		{
			renderContext.DrawCurrentBuffer();
			renderContext.SetEnvironment(d, environmentLevel);
			material.Environment = environmentLevel;
			currentEnvironment = d;
			if (renderContext.CurrentShaderTechnique != null)
			{
				((IShader)renderContext.CurrentShaderTechnique).SetEnvironmentIntensity(environmentLevel);
			}
			currentEnvironmentLevel = environmentLevel;
			renderContext.GLBeginDrawTriangles();
		}
	}

	/// <summary>
	/// The test is true when the point lies on the plane's positive side, with no tolerance; the
	/// view vector is ignored.
	/// </summary>
	internal static bool IsFrontFacing(Plane a, Point3D b, Vector3D c)
	{
		return (float)((double)a.NormalX * ((Point2D)b).X + (double)a.NormalY * ((Point2D)b).Y + (double)a.NormalZ * b.Z + (double)a.Distance) > 0f;
	}

	/// <summary>
	/// The test is true when the view vector points along the plane normal; the point is ignored.
	/// It shares the FrontFacingTest signature so either test can be passed.
	/// </summary>
	internal static bool IsFrontFacingVector(Plane a, Point3D b, Vector3D c)
	{
		return ((Vector2D)c).X * (double)a.NormalX + ((Vector2D)c).Y * (double)a.NormalY + c.Z * (double)a.NormalZ > 0.0;
	}

	/// <summary>
	/// Only the first MAX_CANDIDATES polygons are tried as planes, but each is scored against the
	/// whole list by how many polygons it would cut. The earliest lowest score wins, and a score of
	/// zero ends the search.
	/// </summary>
	private static void ChooseSplitPlane(BspPolygon a, out Plane b)
	{
		int fewestSplits = int.MaxValue;
		BspPolygon best = a;
		BspPolygon candidate = a;
		for (int i = 0; candidate != null && i < BspSettings.MAX_CANDIDATES; candidate = candidate.Next, i++)
		{
			int splits = 0;
			for (BspPolygon other = a; other != null; other = other.Next)
			{
				if (other != candidate && IsSpanning(other, candidate.Plane))
				{
					splits++;
				}
			}
			if (splits < fewestSplits)
			{
				fewestSplits = splits;
				best = candidate;
			}
			if (splits == 0)
			{
				break;
			}
		}
		b = best.Plane;
	}

	/// <summary>
	/// Returns true as soon as vertices appear beyond tolerance on both sides; vertices on the
	/// plane do not count.
	/// </summary>
	private static bool IsSpanning(BspPolygon a, Plane b)
	{
		bool hasNegative = false;
		bool hasPositive = false;
		Vertex vertex = a.Vertices;
		while (vertex.Next != null)
		{
			PlaneSide side = GetSide(b.NormalX * vertex.X + b.NormalY * vertex.Y + b.NormalZ * vertex.Z + b.Distance);
			if (side == PlaneSide.Negative)
			{
				hasNegative = true;
			}
			else if (side == PlaneSide.Positive)
			{
				hasPositive = true;
			}
			if (hasNegative && hasPositive)
			{
				return true;
			}
			vertex = vertex.Next;
		}
		return false;
	}

	/// <summary>
	/// A polygon is a closed vertex chain with its plane, color and source entity. Next links it
	/// into the lists that Partition and the drawers walk.
	/// </summary>
	public class BspPolygon : ICloneable
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Color Color;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Entity Entity;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsSelected;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Vertex Vertices;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Plane Plane;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public BspPolygon Next;

		public BspPolygon(Color a, Vertex b, Plane c, Entity d, bool e)
		{
			Color = a;
			Entity = d;
			IsSelected = e;
			Vertices = b;
			Plane = c;
		}

		/// <summary>
		/// The clone shares the vertex chain; SplitPolygon replaces it right after cloning.
		/// </summary>
		public virtual object Clone()
		{
			return new BspPolygon(Color, Vertices, Plane, Entity, IsSelected);
		}

		/// <summary>
		/// Collects the corners without the closing copy and draws them as a fan around the first
		/// corner.
		/// </summary>
		public virtual void DrawTriangleFan(RenderContextBase a)
		{
			int cornerCount = 0;
			for (Vertex vertex = Vertices; vertex.Next != null; vertex = vertex.Next)
			{
				cornerCount++;
			}
			Point3D[] points = new Point3D[cornerCount];
			Vector3D[] normals = new Vector3D[cornerCount];
			Vertex vertex2 = Vertices;
			int corner = 0;
			while (corner < cornerCount)
			{
				points[corner] = new Point3D(vertex2.X, vertex2.Y, vertex2.Z);
				normals[corner] = new Vector3D(vertex2.NormalX, vertex2.NormalY, vertex2.NormalZ);
				vertex2 = vertex2.Next;
				corner++;
			}
			// A polygon with n corners gives n - 2 triangles; for example, four corners give the
			// triangles (0,1,2) and (0,2,3).
			for (int i = 1; i < cornerCount - 1; i++)
			{
				a.DrawTrianglesPartialWithMaterialColor(new Point3D[3]
				{
					points[0],
					points[i],
					points[i + 1]
				}, new Vector3D[3]
				{
					normals[0],
					normals[i],
					normals[i + 1]
				}, false);
			}
		}

		/// <summary>
		/// Switches to the color shader and unbinds any texture left by a MaterialPolygon. The
		/// pending triangles are flushed first, so they keep their old state.
		/// </summary>
		internal virtual void ApplyShaderState(RenderContextBase a, shaderType colorShader, shaderType textureShader)
		{
			if (a.CurrentShader != colorShader || a.CurrentMaterial.Texture != null)
			{
				a.DrawCurrentBuffer();
				if (a.CurrentShader != colorShader)
				{
					a.SetShader(colorShader, null, false);
				}
				a.CloseTexture(false);
				a.GLBeginDrawTriangles();
			}
		}
	}

	/// <summary>
	/// Adds the environment map and intensity that ApplyEnvironment applies per polygon.
	/// </summary>
	public class EnvironmentPolygon : BspPolygon
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal IEnvironment Environment;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte EnvironmentIntensity;

		public EnvironmentPolygon(Color a, Vertex b, Plane c, byte d, IEnvironment e, Entity f, bool g)
			: base(a, b, c, f, g)
		{
			EnvironmentIntensity = d;
			Environment = e;
		}

		public override object Clone()
		{
			return new EnvironmentPolygon(Color, Vertices, Plane, EnvironmentIntensity, Environment, Entity, IsSelected);
		}
	}

	/// <summary>
	/// Carries a texture coordinate that Copy keeps and that Interpolate blends, so split chains
	/// stay textured.
	/// </summary>
	public sealed class TexturedVertex : Vertex
	{
		public PointF TextureCoord;

		public TexturedVertex(float a, float b, float c, float d, float e, float f, PointF g)
			: base(a, b, c, d, e, f)
		{
			TextureCoord = g;
		}

		public override Vertex Copy()
		{
			return new TexturedVertex(X, Y, Z, NormalX, NormalY, NormalZ, TextureCoord);
		}

		/// <summary>
		/// Moves both position and texture coordinate by the same fraction a. For example, a = 0.25
		/// from texture coordinate (0,0) toward (1,0) gives (0.25,0). The normal is left at zero
		/// for FindCrossingEdge to fill in.
		/// </summary>
		protected override Vertex Interpolate(float a, Vertex b, float c, float d, float e)
		{
			TexturedVertex other = (TexturedVertex)b;
			float deltaU = other.TextureCoord.X - TextureCoord.X;
			float deltaV = other.TextureCoord.Y - TextureCoord.Y;
			return new TexturedVertex(X + a * c, Y + a * d, Z + a * e, 0f, 0f, 0f, new PointF(TextureCoord.X + a * deltaU, TextureCoord.Y + a * deltaV));
		}
	}

	/// <summary>
	/// Next is the successor in the polygon's vertex chain.
	/// </summary>
	public class Vertex
	{
		public float X;

		public float Y;

		public float Z;

		public float NormalX;

		public float NormalY;

		public float NormalZ;

		public Vertex Next;

		public Vertex(float a, float b, float c)
		{
			X = a;
			Y = b;
			Z = c;
		}

		public Vertex(float a, float b, float c, float d, float e, float f)
		{
			X = a;
			Y = b;
			Z = c;
			NormalX = d;
			NormalY = e;
			NormalZ = f;
		}

		public Vertex(PointNormalUv a)
		{
			X = (float)((Point2D)a).X;
			Y = (float)((Point2D)a).Y;
			Z = (float)((Point3D)a).Z;
			NormalX = (float)a.Nx;
			NormalY = (float)a.Ny;
			NormalZ = (float)a.Nz;
		}

		public override string ToString()
		{
			return string.Format(StringTable.lha(873984006), X, Y, Z);
		}

		/// <summary>
		/// The copy starts with a null Next, so it can be linked in a new place without dragging
		/// the old chain along.
		/// </summary>
		public virtual Vertex Copy()
		{
			return new Vertex(X, Y, Z, NormalX, NormalY, NormalZ);
		}

		/// <summary>
		/// Looks at the edge from this vertex to a. The result is OnPlane if this vertex lies on
		/// the plane or both ends lie on the same side. Otherwise it returns this vertex's side,
		/// with c set to a copy of a when a lies on the plane, or to the crossing point when the
		/// ends lie on opposite sides.
		/// </summary>
		internal PlaneSide ComputeIntersection(Vertex a, Plane b, out Vertex c)
		{
			float distance = b.NormalX * X + b.NormalY * Y + b.NormalZ * Z + b.Distance;
			int side;
			if (distance < 0f - tolerance)
			{
				side = -1;
			}
			else if (distance > tolerance)
			{
				side = 1;
			}
			else
			{
				c = null;
				return PlaneSide.OnPlane;
			}
			float otherDistance = b.NormalX * a.X + b.NormalY * a.Y + b.NormalZ * a.Z + b.Distance;
			int otherSide;
			if (otherDistance < 0f - tolerance)
			{
				otherSide = -1;
			}
			else if (otherDistance > tolerance)
			{
				otherSide = 1;
			}
			else
			{
				c = a.Copy();
				return (side != -1) ? PlaneSide.Positive : PlaneSide.Negative;
			}
			if (side != otherSide)
			{
				float dx = a.X - X;
				float dy = a.Y - Y;
				float dz = a.Z - Z;
				float denominator = b.NormalX * dx + b.NormalY * dy + b.NormalZ * dz;
				// The denominator equals the end distance minus the start distance, which is
				// nonzero because the two lie on opposite sides. For example, distances -2 and 2
				// give t = 2/4 = 0.5, the edge midpoint.
				float t = (0f - (b.NormalX * X + b.NormalY * Y + b.NormalZ * Z + b.Distance)) / denominator;
				c = Interpolate(t, a, dx, dy, dz);
				return (side != -1) ? PlaneSide.Positive : PlaneSide.Negative;
			}
			c = null;
			return PlaneSide.OnPlane;
		}

		/// <summary>
		/// Only the position is interpolated; the normal stays zero.
		/// </summary>
		protected virtual Vertex Interpolate(float a, Vertex b, float c, float d, float e)
		{
			return new Vertex(X + a * c, Y + a * d, Z + a * e);
		}
	}

	/// <summary>
	/// The plane equation is NormalX·x + NormalY·y + NormalZ·z + Distance = 0, and the sign of the
	/// left side gives the side of a point.
	/// </summary>
	public struct Plane
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public float NormalX;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public float NormalY;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public float NormalZ;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public float Distance;

		/// <summary>
		/// Distance is the negated projection of a on the normal. For example, normal (0,0,1)
		/// through (0,0,5) gives -5, so a point with z = 7 is at +2, on the positive side.
		/// </summary>
		public Plane(Point3D a, Vector3D b)
		{
			NormalX = (float)((Vector2D)b).X;
			NormalY = (float)((Vector2D)b).Y;
			NormalZ = (float)b.Z;
			Distance = -(NormalX * (float)((Point2D)a).X + NormalY * (float)((Point2D)a).Y + NormalZ * (float)a.Z);
		}
	}

	/// <summary>
	/// Branches is set only for Branch nodes.
	/// </summary>
	public sealed class BspNode
	{
		public NodeKind Kind;

		public BspChildren Branches;

		public BspNode(NodeKind a, BspPolygon b, BspPolygon c)
		{
			Kind = a;
			if (Kind == NodeKind.Branch)
			{
				Branches = new BspChildren(b, c);
			}
			else
			{
				Branches = null;
			}
		}
	}

	/// <summary>
	/// Used for polygons built from textured vertices, so every vertex in its chain must be a
	/// TexturedVertex.
	/// </summary>
	public sealed class MaterialPolygon : EnvironmentPolygon
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Material Material;

		public MaterialPolygon(Color a, Vertex b, Plane c, byte d, IEnvironment e, Entity f, bool g, Material i)
			: base(a, b, c, d, e, f, g)
		{
			Material = i;
		}

		public override object Clone()
		{
			return new MaterialPolygon(Color, Vertices, Plane, EnvironmentIntensity, Environment, Entity, IsSelected, Material);
		}

		/// <summary>
		/// Switches shader or texture only when either differs from the current one. A material
		/// with an alpha map first has the texture shader resolved by the render context, and the
		/// diffuse color is set from the polygon's color.
		/// </summary>
		internal override void ApplyShaderState(RenderContextBase a, shaderType colorShader, shaderType textureShader)
		{
			if (a.CurrentShader != textureShader || Material.Texture != a.CurrentMaterial.Texture)
			{
				a.DrawCurrentBuffer();
				if (Material.AlphaMapImage != null)
				{
					textureShader = a.ResolveAlphaMapShader(textureShader);
				}
				if (a.CurrentShader != textureShader)
				{
					a.SetShader(textureShader, null, false);
				}
				Material.SetTexture(a);
				a.SetMaterialFrontDiffuse(Color, false);
				a.UpdateConstantBufferPerObject();
				a.GLBeginDrawTriangles();
			}
		}

		public override void DrawTriangleFan(RenderContextBase a)
		{
			int cornerCount = 0;
			for (Vertex vertex = Vertices; vertex.Next != null; vertex = vertex.Next)
			{
				cornerCount++;
			}
			Point3D[] points = new Point3D[cornerCount];
			Vector3D[] normals = new Vector3D[cornerCount];
			PointF[] textureCoords = new PointF[cornerCount];
			// The cast to TexturedVertex holds because chains from the textured Add overloads and
			// their splits contain only TexturedVertex objects.
			TexturedVertex texturedVertex = (TexturedVertex)Vertices;
			int corner = 0;
			while (corner < cornerCount)
			{
				points[corner] = new Point3D(texturedVertex.X, texturedVertex.Y, texturedVertex.Z);
				normals[corner] = new Vector3D(texturedVertex.NormalX, texturedVertex.NormalY, texturedVertex.NormalZ);
				textureCoords[corner] = texturedVertex.TextureCoord;
				texturedVertex = (TexturedVertex)texturedVertex.Next;
				corner++;
			}
			for (int i = 1; i < cornerCount - 1; i++)
			{
				a.DrawTrianglesPartialWithTexture(new Point3D[3]
				{
					points[0],
					points[i],
					points[i + 1]
				}, new Vector3D[3]
				{
					normals[0],
					normals[i],
					normals[i + 1]
				}, new PointF[3]
				{
					textureCoords[0],
					textureCoords[i],
					textureCoords[i + 1]
				}, false);
			}
		}
	}

	/// <summary>
	/// Front and Back hold the polygons lying in the node's plane. FrontChild holds those on its
	/// negative side, as sent by Partition, and BackChild holds those on its positive side.
	/// </summary>
	public sealed class BspChildren
	{
		public BspPolygon Front;

		public BspPolygon Back;

		public BspNode FrontChild;

		public BspNode BackChild;

		public BspChildren(BspPolygon a, BspPolygon b)
		{
			Front = a;
			Back = b;
			FrontChild = null;
			BackChild = null;
		}
	}

	/// <summary>
	/// Draws one linked list of polygons; selected polygons take the selection color.
	/// </summary>
	private delegate void PolygonDrawer(BspPolygon polygons, Color selectionColor);

	public delegate void ColorSetter(Color color, bool apply = false);

	/// <summary>
	/// Decides for a node plane whether the FrontChild subtree is drawn before the BackChild one.
	/// </summary>
	internal delegate bool FrontFacingTest(Plane plane, Point3D oriPoint, Vector3D viewNormal);

	/// <summary>
	/// Keeps the state of one pending node during BuildTree: its polygons, their partitioned
	/// halves, the node created and the next step to run.
	/// </summary>
	private struct BuildFrame
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public BspPolygon Polygon;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public BspPolygon Front;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public BspPolygon Back;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public BspNode Node;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int State;
	}

	/// <summary>
	/// Keeps the state of one pending node during Traverse; State 1 or 2 records which child was
	/// visited first.
	/// </summary>
	private struct TraversalFrame
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public BspNode Node;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int State;
	}
}
