/*
 * Orientation tests on mesh vertices projected to 2D. Every test reduces to the sign of
 * SignedArea2. It backs point-in-convex-polygon checks and edge-flip checks.
 */
using devDept.Eyeshot;
using devDept.Geometry;

internal sealed class MeshGeometryTests : MeshEditor
{
	public MeshGeometryTests(Point3D[] vertices, IndexTriangle[] indexTriangles)
		: base(vertices, indexTriangles)
	{
	}

	public bool ContainsPointInPolygon(int idxA, int[] pctO)
	{
		return ContainsPointInPolygon((Point2D)Vertices[idxA], pctO);
	}

	/// <summary>
	/// True only when the point lies strictly left of every directed edge of the index loop,
	/// wrapping from the last index to the first. A point on an edge, or an empty loop, gives
	/// false.
	/// </summary>
	public bool ContainsPointInPolygon(Point2D pctA, int[] pctO)
	{
		if (pctO.Length < 1)
		{
			return false;
		}
		for (int i = 0; i < pctO.Length; i++)
		{
			int i2 = pctO[i];
			int idxB = pctO[(i + 1) % pctO.Length];
			if (!IsCounterClockwise(pctA, (Point2D)Vertices[i2], (Point2D)Vertices[idxB]))
			{
				return false;
			}
		}
		return true;
	}

	public bool IsEdgeFlippable(int idxA, int idxB)
	{
		int triLookup;
		SharedEdge edge = GetEdge(idxA, idxB, out triLookup);
		int[] destIndexs;
		return IsEdgeFlippable(triLookup, edge, out destIndexs);
	}

	/// <summary>
	/// A shared edge with a negative Dad has only one triangle and cannot flip. Otherwise both
	/// triangles that share destIndexs[1] and destIndexs[3] must be counter-clockwise.
	/// </summary>
	public bool IsEdgeFlippable(int idxA, SharedEdge se, out int[] destIndexs)
	{
		destIndexs = null;
		if (se.Dad < 0)
		{
			return false;
		}
		IndexTriangle indexTriangle = Triangles[se.Mum];
		IndexTriangle idxTriangle = Triangles[se.Dad];
		destIndexs = MeshEditor.Quad(indexTriangle, idxTriangle, idxA, se.V2);
		return IsCounterClockwise(destIndexs[1], destIndexs[2], destIndexs[3]) && IsCounterClockwise(destIndexs[3], destIndexs[0], destIndexs[1]);
	}

	public bool IsCounterClockwise(int idxA, int idxB, int idxC)
	{
		return IsCounterClockwise((Point2D)Vertices[idxA], (Point2D)Vertices[idxB], (Point2D)Vertices[idxC]);
	}

	public bool IsCounterClockwise(IndexTriangle idxTriangle)
	{
		return IsCounterClockwise(idxTriangle.V1, idxTriangle.V2, idxTriangle.V3);
	}

	public bool IsCounterClockwise(Point2D pctA, Point2D pctB, Point2D pctC)
	{
		return SignedArea2(pctA, pctB, pctC) > 0.0;
	}

	/// <summary>
	/// Half the 2D cross product of AB and AC. For A(0,0), B(1,0), C(0,1) it gives 0.5, which is
	/// positive for counter-clockwise order.
	/// </summary>
	public double SignedArea2(Point2D pctA, Point2D pctB, Point2D pctC)
	{
		return 0.5 * (0.0 - (pctB.X - pctA.X) * (pctA.Y - pctC.Y) + (pctB.Y - pctA.Y) * (pctA.X - pctC.X));
	}
}
