using devDept.Eyeshot;
using devDept.Geometry;

internal sealed class TriangulationMesh : MeshEditor
{
    public TriangulationMesh(Point3D[] points, IndexTriangle[] triangles)
        : base(points, triangles)
    {
    }

    /// <summary>
    /// Checks if the vertex forms a counterclockwise triangle with every edge of the polygon.
    /// Note, the polygon needs to be parallel with the x-y plane.
    /// </summary>
    /// <param name="vertexIndex">index of the vertex to test</param>
    /// <param name="edgeIndices">vertex indices of the polygon</param>
    /// <returns>true if all the triangles are counterclockwise</returns>
    public bool ContainsPoint(int vertexIndex, int[] edgeIndices)
    {
        // The cast keeps x and y only, so every test here works in the x-y plane.
        return ContainsPoint((Point2D)Vertices[vertexIndex], edgeIndices);
    }

    /// <summary>
    /// Checks if the point forms a counterclockwise triangle with every edge of the polygon.
    /// Note, the polygon needs to be parallel with the x-y plane.
    /// </summary>
    /// <param name="first">point to test</param>
    /// <param name="edgeIndices">vertex indices of the polygon</param>
    /// <returns>true if all the triangles are counterclockwise</returns>
    public bool ContainsPoint(Point2D first, int[] edgeIndices)
    {
        // An empty polygon returns false. A single index pairs with itself, gives zero area and
        // also returns false.
        if (edgeIndices.Length < 1)
            return false;
        for (int i = 0; i < edgeIndices.Length; i++)
        {
            int e1Index = edgeIndices[i];
            // The modulo joins the last index back to the first.
            int e2Index = edgeIndices[(i + 1) % edgeIndices.Length];

            // The test is strict: a point on an edge line gives zero area and returns false.
            if (!IsCounterClockwise(first, (Point2D)Vertices[e1Index], (Point2D)Vertices[e2Index]))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Checks if the quad formed by the two triangles sharing the specified edge is convex and counterclockwise.
    /// The faces need to be parallel with the x-y plane.
    /// </summary>
    /// <returns>true if the edge can be flipped</returns>
    public bool CanFlipEdge(int index1, int index2)
    {
        int indexMum;
        SharedEdge shared = GetEdge(index1, index2, out indexMum);
        int[] _;
        return CanFlipQuad(indexMum, shared, out _);
    }

    /// <summary>
    /// Checks if the quad formed by the two triangles sharing the specified edge is convex and counterclockwise.
    /// The faces need to be parallel with the x-y plane.
    /// </summary>
    /// <param name="shared">edge that is shared with the triangle</param>
    /// <param name="edgeIndices">indices representing the quad</param>
    /// <returns>true if the edge can be flipped</returns>
    public bool CanFlipQuad(int indexMum, SharedEdge shared, out int[] edgeIndices)
    {
        edgeIndices = null;
        // A negative Dad returns false and leaves edgeIndices null.
        if (shared.Dad < 0)
            return false;

        IndexTriangle wide = Triangles[shared.Mum];
        IndexTriangle narrow = Triangles[shared.Dad];
        edgeIndices = MeshEditor.Quad(wide, narrow, indexMum, shared.V2);

        // Both triangles of the other diagonal, 1–3, must turn counterclockwise, which holds only
        // for a strictly convex quad.
        return IsCounterClockwise(edgeIndices[1], edgeIndices[2], edgeIndices[3]) &&
               IsCounterClockwise(edgeIndices[3], edgeIndices[0], edgeIndices[1]);
    }

    /// <summary>
    /// Checks if the triangle is defined counterclockwise.
    /// Note, the triangle needs to be parallel with the x-y plane.
    /// </summary>
    /// <returns>true if counterclockwise</returns>
    public bool IsCounterClockwise(int i1, int i2, int i3)
    {
        return IsCounterClockwise((Point2D)Vertices[i1], (Point2D)Vertices[i2], (Point2D)Vertices[i3]);
    }

    /// <summary>
    /// Checks if the triangle is defined counterclockwise.
    /// Note, the triangle needs to be parallel with the x-y plane.
    /// </summary>
    /// <returns>true if counterclockwise</returns>
    public bool IsCounterClockwise(IndexTriangle t)
    {
        return IsCounterClockwise(t.V1, t.V2, t.V3);
    }

    public bool IsCounterClockwise(Point2D a, Point2D b, Point2D c)
    {
        // Collinear points give zero and count as not counterclockwise.
        return SignedArea(a, b, c) > 0;
    }

    public double SignedArea(Point2D a, Point2D b, Point2D c)
    {
        // Half the cross product of b−a and c−a. For a(0,0), b(1,0), c(0,1) this gives 0.5, which
        // is counterclockwise.
        return 0.5 * (-(b.X - a.X) * (a.Y - c.Y) + (b.Y - a.Y) * (a.X - c.X));
    }
}
