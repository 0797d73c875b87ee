internal static class TriangleTopology
{
    public static bool HasVertex(this devDept.Geometry.IndexTriangle triangle, int vertex)
    {
        return triangle.V1 == vertex || triangle.V2 == vertex || triangle.V3 == vertex;
    }

    /// <summary>
    /// If V1 and V2 both match, V3 is returned without being checked.
    /// </summary>
    public static int OtherVertex(this devDept.Geometry.IndexTriangle triangle, int first, int second)
    {
        if (triangle.V1 != first && triangle.V1 != second)
        {
            return triangle.V1;
        }

        if (triangle.V2 != first && triangle.V2 != second)
        {
            return triangle.V2;
        }

        return triangle.V3;
    }

    /// <summary>
    /// Returns the other two in the cyclic order V1, V2, V3 so the pair keeps the winding: removing
    /// V2 gives (V3, V1). An absent vertex gives (V1, V2).
    /// </summary>
    public static (int, int) RemainingVertices(this devDept.Geometry.IndexTriangle triangle, int vertex)
    {
        if (triangle.V1 != vertex)
        {
            if (triangle.V2 != vertex)
            {
                return (triangle.V1, triangle.V2);
            }

            return (triangle.V3, triangle.V1);
        }

        return (triangle.V2, triangle.V3);
    }

    /// <summary>
    /// Finds the first vertex of triangle that other lacks and returns the two after it in cyclic
    /// order; for triangles sharing one edge that is the shared edge in triangle's winding. If all
    /// three are shared the result is (V1, V2).
    /// </summary>
    public static (int, int) UnsharedVertices(this devDept.Geometry.IndexTriangle triangle, devDept.Geometry.IndexTriangle other)
    {
        if (triangle.V1 != other.V1 && triangle.V1 != other.V2 && triangle.V1 != other.V3)
        {
            return (triangle.V2, triangle.V3);
        }

        if (triangle.V2 != other.V1 && triangle.V2 != other.V2 && triangle.V2 != other.V3)
        {
            return (triangle.V3, triangle.V1);
        }

        return (triangle.V1, triangle.V2);
    }

    /// <summary>
    /// Successor in cyclic order: V1 gives V2, V2 gives V3, V3 gives V1; an absent vertex gives V1.
    /// </summary>
    public static int AdjacentVertex(this devDept.Geometry.IndexTriangle triangle, int vertex)
    {
        if (triangle.V1 != vertex)
        {
            if (triangle.V2 != vertex)
            {
                return triangle.V1;
            }

            return triangle.V3;
        }

        return triangle.V2;
    }

    /// <summary>
    /// Predecessor in cyclic order: V1 gives V3, V2 gives V1, V3 gives V2; an absent vertex gives
    /// V2.
    /// </summary>
    public static int OtherAdjacentVertex(this devDept.Geometry.IndexTriangle triangle, int vertex)
    {
        if (triangle.V1 != vertex)
        {
            if (triangle.V2 != vertex)
            {
                return triangle.V2;
            }

            return triangle.V1;
        }

        return triangle.V3;
    }

    /// <summary>
    /// Every occurrence is replaced, so a triangle already holding newVertex ends up with a
    /// repeated index.
    /// </summary>
    public static void ReplaceVertex(this devDept.Geometry.IndexTriangle triangle, int oldVertex, int newVertex)
    {
        if (triangle.V1 == oldVertex)
        {
            triangle.V1 = newVertex;
        }

        if (triangle.V2 == oldVertex)
        {
            triangle.V2 = newVertex;
        }

        if (triangle.V3 == oldVertex)
        {
            triangle.V3 = newVertex;
        }
    }

    /// <summary>
    /// Only one end changes, Mum checked first; false when neither end matches.
    /// </summary>
    public static bool ReplaceVertex(this devDept.Geometry.SharedEdge edge, int oldVertex, int newVertex)
    {
        if (edge.Mum == oldVertex)
        {
            edge.Mum = newVertex;
        }
        else if (edge.Dad == oldVertex)
        {
            edge.Dad = newVertex;
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Compares indices only; distinct indices at coincident or collinear positions still pass.
    /// </summary>
    public static bool IsNonDegenerate(this devDept.Geometry.IndexTriangle triangle)
    {
        return triangle.V1 != triangle.V2 && triangle.V1 != triangle.V3 && triangle.V2 != triangle.V3;
    }
}
