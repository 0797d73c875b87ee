using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

/// <summary>Represents a triangle.</summary>
internal sealed class Triangle4 : UnimplementedValueProvider
{
    /// <summary>Constructor.</summary>
    public Triangle4()
    {
        // All three nodes start as 0.
        Nodes = new uint[3];
    }

    /// <summary>Constructor.</summary>
    /// <param name="a">Node used for all three vertices.</param>
    public Triangle4(uint a)
    {
        // The degenerate triangle this produces fails HasDistinctNodes.
        Nodes = new uint[3] { a, a, a };
    }

    /// <summary>Constructor.</summary>
    /// <param name="a">Vertex 0.</param>
    /// <param name="b">Vertex 1.</param>
    /// <param name="c">Vertex 2.</param>
    public Triangle4(uint a, uint b, uint c)
    {
        Nodes = new uint[3] { a, b, c };
    }

    /// <summary>Constructor.</summary>
    /// <param name="a">Original edge.</param>
    /// <param name="b">Index to third vertex.</param>
    public Triangle4(Segment2 a, uint b)
    {
        Nodes = new uint[3];
        // The edge nodes become local nodes 0 and 1, and the third node becomes local node 2.
        VectorKernels.CopyPair(0u, a.GetIndices(), 0, Nodes);
        Nodes[2] = b;
    }

    /// <summary>Constructor.</summary>
    /// <param name="a">Index to start in node vector.</param>
    /// <param name="b">Node vector.</param>
    public Triangle4(uint a, PixelGrid b)
    {
        Nodes = new uint[3];
        // Three node values are read from position a of the vector.
        VectorKernels.CopyStrided(a, b, 0u, Nodes, 3u);
    }

    /// <summary>One third.</summary>
    private static double OneThird = 1.0 / 3.0;

    /// <summary>Returns the amount of boundaries.</summary>
    /// <returns>Amount of boundaries.</returns>
    public override uint GetVertexCount()
    {
        return Convert.ToUInt32(TriangleSizes.NBR_BOUNDARIES);
    }

    /// <summary>Returns the amount of sides.</summary>
    /// <returns>Amount of sides.</returns>
    public override uint GetSideTotal()
    {
        return Convert.ToUInt32(TriangleSizes.NBR_BOUNDARIES);
    }

    /// <summary>Returns the amount of boundaries for the triangle.</summary>
    /// <returns>Amount of boundaries.</returns>
    public uint CountSides()
    {
        return Convert.ToUInt32(TriangleSizes.NBR_BOUNDARIES);
    }

    /// <summary>Returns the amount of boundaries
    /// for the given triangle.</summary>
    /// <param name="a">The triangle itself.</param>
    /// <returns>Amount of boundaries.</returns>
    public uint CountSides(uint a)
    {
        return Convert.ToUInt32(TriangleSizes.NBR_BOUNDARIES);
    }

    /// <summary>Returns the amount of boundaries
    /// for the default triangle.</summary>
    /// <returns>Amount of boundaries.</returns>
    public static uint ShortSideCount()
    {
        return Convert.ToUInt16(TriangleSizes.NBR_BOUNDARIES);
    }

    /// <summary>Returns the triangle if it is equal
    /// to any triangle in the hash set.</summary>
    /// <param name="a">The triangles in a hash set.</param>
    /// <returns>The triangle if it is found,
    /// otherwise, returns null.</returns>
    public Triangle4 FindSharedTriangle(HashSet<Triangle4> a)
    {
        foreach (Triangle4 item in a)
        {
            // This matches when the given triangle's nodes all occur in this one, so the first
            // such item in enumeration order is returned.
            if (this.FindSharedTriangle(item) != null)
                return item;
        }

        return null;
    }
    
    /// <summary>Returns the triangle if it is equal
    /// to the given triangle.</summary>
    /// <param name="a">The triangle to check.</param>
    /// <returns>The triangle if it is found,
    /// otherwise, returns null.</returns>
    public Triangle4 FindSharedTriangle(Triangle4 a)
    {
        // Each node of a is looked up among this triangle's nodes, ignoring order. Repeated nodes
        // are not counted, so (1,1,2) matches (1,2,3).
        for (uint i = 0; i < Nodes.Length; ++i)
        {
            uint j = 0;
            for (; j < Nodes.Length; ++j)
            {
                if (a.GetIndices()[i] == Nodes[j])
                    break;
            }

            if (j == Nodes.Length)
                return null;
        }

        // The argument is returned, not this instance.
        return a;
    }

    /// <summary>Returns the node from a given index.</summary>
    /// <param name="a">Local node index.</param>
    /// <returns>Node value.</returns>
    public uint NodeAt(uint a)
    {
        // The value a must be 0 to 2.
        return Nodes[a];
    }

    /// <summary>Returns the local node index from a given node.</summary>
    /// <param name="a">Node value.</param>
    /// <returns>Local node index.</returns>
    public uint IndexOfNode(uint a)
    {
        // The result is uint.MaxValue when the node is absent.
        return IndexOfNode(a, 0u, Nodes);
    }

    /// <summary>Checks if the given node is contained
    /// in the triangle.</summary>
    /// <param name="a">Node to check.</param>
    /// <returns>True if it contains it, otherwise returns false.</returns>
    public bool ContainsNode(uint a)
    {
        return ContainsNode(a, 0u, Nodes);
    }

    /// <summary>Returns an edge from a given index.</summary>
    /// <param name="a">Local index of edge.</param>
    /// <returns>New edge.</returns>
    public Segment2 GetEdge(uint a)
    {
        Segment2 b = new Segment2();
        CopyEdgeNodes(a, 0u, Nodes, 0u, b.GetIndices());
        return b;
    }

    /// <summary>Returns the local index of the node
    /// opposite to the given edge.</summary>
    /// <param name="a">Current edge.</param>
    /// <returns>Boundary the edge belongs to.</returns>
    public uint OppositeNode(Segment2 a)
    {
        // The result is uint.MaxValue if the edge is not part of this triangle or has equal nodes.
        return OppositeNode(a.NodeAt(0u), a.NodeAt(1u), 0u, Nodes);
    }

    /// <summary>Fills an edge from the given boundary index.</summary>
    /// <param name="a">Current boundary index.</param>
    /// <param name="b">Edge to fill.</param>
    public void SetEdge(uint a, Segment2 b)
    {
        CopyEdgeNodes(a, 0u, Nodes, 0u, b.GetIndices());
    }

    /// <summary>Swaps the first and the last node.</summary>
    public void SwapFirstLast()
    {
        // Exchanging nodes 0 and 2 reverses the orientation.
        ArrayFiller.Swap(0u, 2u, Nodes);
    }

    /// <summary>Rotates the nodes by one.</summary>
    public void RotateNodes()
    {
        // Two swaps give a cyclic shift that keeps the orientation. For example, (a,b,c) becomes
        // (b,a,c) and then (b,c,a).
        ArrayFiller.Swap(0u, 1u, Nodes);
        ArrayFiller.Swap(1u, 2u, Nodes);
    }

    /// <summary>Checks if the three nodes are distinct.</summary>
    /// <returns>True if all nodes differ, otherwise returns false.</returns>
    public bool HasDistinctNodes()
    {
        return Triangle4.HasDistinctNodes(0u, Nodes);
    }

    /// <summary>Returns the normal vector.</summary>
    /// <param name="a">3d surface of mesh.</param>
    /// <param name="b">Normal vector to fill.</param>
    public void ComputeGradient(Geometry2 a, ref double[] b)
    {
        Triangle4.ComputeGradient(a, 0u, Nodes, ref b);
    }

    /// <summary>Returns the normalized normal vector.</summary>
    /// <param name="a">3d surface of mesh.</param>
    /// <param name="b">Vector to fill.</param>
    public void ComputeUnitGradient(Geometry2 a, ref double[] b)
    {
        Triangle4.ComputeUnitGradient(a, 0u, Nodes, ref b);
    }

    /// <summary>Returns the normalized normal vector.</summary>
    /// <param name="a">3d surface of mesh.</param>
    /// <param name="b">Vector to fill.</param>
    public void ComputeUnitGradient(Matrix2 a, ref double[] b)
    {
        Triangle4.ComputeUnitGradient(a, 0u, Nodes, ref b);
    }

    /// <summary>Returns the longest edge of the triangle.</summary>
    /// <param name="a">3d surface of mesh.</param>
    /// <param name="b">Edge index.</param>
    /// <param name="c">Edge length.</param>
    public void FindMaxDistance(Geometry2 a, ref uint b, ref double c)
    {
        Triangle4.FindMaxCotangent(a, 0u, Nodes, ref b, ref c);
        // The helper yields a squared length, so the square root turns it into a length.
        c = Math.Sqrt(c);
    }

    /// <summary>Returns the longest edge length.</summary>
    /// <param name="a">3d surface of mesh.</param>
    /// <returns>Distance.</returns>
    public double FindMaxDistance(Geometry2 a)
    {
        uint i = 0;
        double b = 0.0;
        FindMaxDistance(a, ref i, ref b);
        return b;
    }

    /// <summary>Returns two times the area of the triangle.</summary>
    /// <param name="a">3d surface of mesh.</param>
    /// <returns>Two times the area.</returns>
    public double ComputeArea(Geometry2 a)
    {
        return Triangle4.ComputeArea(a, 0u, Nodes);
    }

    /// <summary>Gets the perimeter of a triangle.</summary>
    /// <param name="a">Mesh to use.</param>
    /// <returns>Perimeter distance.</returns>
    public double TotalEdgeLength(Geometry2 a)
    {
        return Triangle4.TotalEdgeLength(a, 0u, Nodes);
    }

    /// <summary>Returns the smallest squared height of the triangle.</summary>
    /// <param name="a">Mesh to use.</param>
    /// <returns>Smallest squared height.</returns>
    public double MinCornerValue(Geometry2 a)
    {
        return Triangle4.MinCornerValue(a, 0u, Nodes);
    }

    /// <summary>Gets the equilateral amount of a triangle to a given mesh.</summary>
    /// <param name="a">Mesh to use.</param>
    /// <returns>Equilateral amount.</returns>
    public override double ComputeQuality(Geometry2 a)
    {
        return Triangle4.ComputeQuality(a, 0u, Nodes);
    }

    /// <summary>Checks if the given point lies inside the triangle.</summary>
    /// <param name="a">Mesh to get coordinates from.</param>
    /// <param name="b">Point to check.</param>
    /// <param name="c">Barycentric coordinates to fill.</param>
    /// <param name="d">Tolerance.</param>
    /// <param name="e">True to use the plain barycentric check.</param>
    /// <returns>True if the point is inside.</returns>
    public bool IsPointInside(Geometry2 a, double[] b, double[] c, double d, bool e)
    {
        return Triangle4.IsPointInside(a, 0u, Nodes, b, c, d, e);
    }

    /// <summary>Gets the circumcircle of the triangle.</summary>
    /// <param name="a">Mesh to use.</param>
    /// <param name="b">The squared radius.</param>
    /// <param name="c">Center to fill.</param>
    public void ComputeCircumradius(Geometry2 a, ref double b, double[] c)
    {
        Triangle4.ComputeCircumradius(a, 0u, Nodes, ref b, c);
    }

    /// <summary>Gets the centroid.</summary>
    /// <remarks>The amount of axis changes between
    /// 1D, 2D, and 3D meshes.
    /// </remarks>
    /// <param name="a">3d surface of mesh.</param>
    /// <param name="b">Centroid to fill.</param>
    public void AverageValues(Matrix2 a, double[] b)
    {
        Triangle4.AverageValues(a, 0u, Nodes, b);
    }

    /// <summary>Gets the centroid.</summary>
    /// <remarks>The amount of axis changes between
    /// 1D, 2D, and 3D meshes.
    /// </remarks>
    /// <param name="a">3d surface of mesh.</param>
    /// <param name="b">Centroid to fill.</param>
    public void AverageValues(Geometry2 a, double[] b)
    {
        Triangle4.AverageValues(a, 0u, Nodes, b);
    }

    /// <summary>Intersects the line through the given edge
    /// with the plane of the triangle.</summary>
    /// <param name="a">Mesh to use.</param>
    /// <param name="b">Edge to use.</param>
    /// <param name="c">Intersection point.</param>
    /// <param name="d">Parameter t value.</param>
    /// <returns>False if the edge is parallel to the triangle.</returns>
    public bool ClosestPointDistance(Geometry2 a, Segment2 b, double[] c, ref double d)
    {
        double[] temp = ArrayOps.ExtractSeries(a.ToOffset(b.NodeAt(0u)), (IDoubleVector)a, 3u);
        double[] temp2 = ArrayOps.ExtractSeries(a.ToOffset(b.NodeAt(1u)), (IDoubleVector)a, 3u);
        return Triangle4.ClosestPointDistance(a, 0u, Nodes, temp, temp2, ref c, ref d);
    }

    /// <summary>Intersects the line through two points
    /// with the plane of the triangle.</summary>
    /// <param name="a">Mesh to use.</param>
    /// <param name="b">Point a.</param>
    /// <param name="c">Point b.</param>
    /// <param name="d">Intersection point.</param>
    /// <param name="e">Parameter t value.</param>
    /// <returns>False if the line is parallel to the triangle.</returns>
    public bool ClosestPointDistance(Geometry2 a, double[] b, double[] c, double[] d, ref double e)
    {
        return Triangle4.ClosestPointDistance(a, 0u, Nodes, b, c, ref d, ref e);
    }

    /// <summary>Checks if the given edge cuts the triangle.</summary>
    /// <param name="a">Mesh to use.</param>
    /// <param name="b">Edge to use.</param>
    /// <param name="c">Tolerance.</param>
    /// <param name="d">True if the tolerance is scaled by the edge length.</param>
    /// <returns>True on successful boundary cut.</returns>
    public bool ClipToSegment(Geometry2 a, Segment2 b, double c, bool d)
    {
        return Triangle4.ClipToSegment(a, 0u, Nodes, b, c, d);
    }

    /// <summary>Checks if the triangle
    /// is degenerate by index.</summary>
    /// <remarks>A triangle is degenerate if any
    /// vertex is the same as one of the two
    /// others.</remarks>
    /// <param name="a">Triangle index of nodes.</param>
    /// <param name="b">Node vector.</param>
    /// <returns>True on successful triangle check,
    /// false if the triangle is
    /// degenerate.</returns>
    public static bool HasDistinctNodes(uint a, uint[] b)
    {
        // Node numbers are compared by value, not by position.
        return b[a] != b[ a + 1 ] &&
               b[a] != b[ a + 2 ] &&
               b[ a + 1 ] != b[ a + 2 ];
    }

    /// <summary>Checks if the triangle
    /// is degenerate by index.</summary>
    /// <remarks>A triangle is degenerate if any
    /// vertex is the same as one of the two
    /// others.</remarks>
    /// <param name="a">Triangle index of nodes.</param>
    /// <param name="b">Node vector.</param>
    /// <returns>True on successful triangle check,
    /// false if the triangle is
    /// degenerate.</returns>
    public static bool HasDistinctNodes(uint a, PixelGrid b)
    {
        return b.GetValueAt(a) != b.GetValueAt(a + 1) &&
               b.GetValueAt(a) != b.GetValueAt(a + 2) &&
               b.GetValueAt(a + 1) != b.GetValueAt(a + 2);
    }

    /// <summary>Gets local node index from global.</summary>
    /// <param name="a">Node in node vector.</param>
    /// <param name="b">Index of triangle nodes to start from.</param>
    /// <param name="c">Vector array.</param>
    /// <returns>Local node index.</returns>
    public static uint IndexOfNode(uint a, uint b, uint[] c)
    {
        // uint.MaxValue marks a node that is not in the triangle. On duplicate nodes the lowest
        // local index wins.
        uint val = uint.MaxValue;
        if (a == c[b])
            val = 0;
        else
        {
            if (a == c[ b + 1 ])
                val = 1;
            else
            {
                if (a == c[ b + 2 ])
                    val = 2;
            }
        }

        return val;
    }

    /// <summary>Checks if a node is part of a given index triangle.</summary>
    /// <param name="a">Node.</param>
    /// <param name="b">Index to start in node vector.</param>
    /// <param name="c">The node vector.</param>
    /// <returns>True if it is part of it, otherwise, returns false.</returns>
    public static bool ContainsNode(uint a, uint b, uint[] c)
    {
        return a == c[b] ||
               a == c[ b + 1 ] ||
               a == c[ b + 2 ];
    }
    
    /// <summary>Returns the local index of the node
    /// opposite to the given edge.</summary>
    /// <param name="a">Edge to use.</param>
    /// <param name="b">Node vector index.</param>
    /// <param name="c">Node vector.</param>
    /// <returns>Local node index.</returns>
    public static uint OppositeNode(Segment2 a, uint b, uint[] c)
    {
        return OppositeNode(a.NodeAt(0u), a.NodeAt(1u), b, c);
    }

    /// <summary>Returns the local index of the node
    /// opposite to the edge (a, b).</summary>
    /// <param name="a">Node a.</param>
    /// <param name="b">Node b.</param>
    /// <param name="c">Node vector index.</param>
    /// <param name="d">Node vector.</param>
    /// <returns>Boundary index.</returns>
    public static uint OppositeNode(uint a, uint b, uint c, uint[] d)
    {
        uint i = IndexOfNode(a, c, d);
        uint j = IndexOfNode(b, c, d);
        uint val = uint.MaxValue;
        if (a != b && i != uint.MaxValue &&
            j != uint.MaxValue)
            val = 3 - i - j;

        return val;
    }

    /// <summary>Fills a vector with the two nodes of a boundary.</summary>
    /// <param name="a">Boundary index.</param>
    /// <param name="b">Index to start in node vector.</param>
    /// <param name="c">Node vector.</param>
    /// <param name="d">Index to start in target vector.</param>
    /// <param name="e">Target vector.</param>
    /// <returns>Index.</returns>
    public static uint CopyEdgeNodes(uint a, uint b, PixelGrid c, uint d, uint[] e)
    {
        // Boundary a is the edge opposite local node a: boundary 0 is nodes (1,2), 1 is (2,0) and
        // 2 is (0,1). The trailing 1 lets arr[a + 1] wrap for a = 2, so a must be 0, 1 or 2. The
        // returned value is d advanced by two, ready for the next edge.
        uint[] arr = new uint[]{ 1, 2, 0, 1 };
        e[d] = c[b + arr[a]];
        ++d;
        e[d] = c[b + arr[a + 1]];
        ++d;
        return d;
    }

    /// <summary>Fills a vector with the two nodes of a boundary.</summary>
    /// <param name="a">Boundary index.</param>
    /// <param name="b">Index to start in node vector.</param>
    /// <param name="c">Node vector.</param>
    /// <param name="d">Index to start in target vector.</param>
    /// <param name="e">Target vector.</param>
    /// <returns>Index.</returns>
    public static uint CopyEdgeNodes(uint a, uint b, uint[] c, uint d, uint[] e)
    {
        // Same boundary layout as the PixelGrid overload: boundary a is the edge opposite local
        // node a. The value a must be 0 to 2 because arr has four entries.
        uint[] arr = new uint[]{ 1, 2, 0, 1 };
        e[d] = c[b + arr[a]];
        ++d;
        e[d] = c[b + arr[a + 1]];
        ++d;
        return d;
    }

    /// <summary>Does the same as CopyEdgeNodes(uint, uint, PixelGrid, uint, uint[]).</summary>
    public static uint CopyEdgeNodesFrom(uint a, uint b, PixelGrid c, uint d, uint[] e)
    {
        return CopyEdgeNodes(a, b, c, d, e);
    }

    /// <summary>Does the same as CopyEdgeNodes(uint, uint, uint[], uint, uint[]).</summary>
    public static uint CopyEdgeNodesFrom(uint a, uint b, uint[] c, uint d, uint[] e)
    {
        return CopyEdgeNodes(a, b, c, d, e);
    }

    /// <summary>Gets the normal vector.</summary>
    /// <param name="a">3d surface of mesh.</param>
    /// <param name="b">Node index of node vector.</param>
    /// <param name="c">Node vector.</param>
    /// <param name="d">Normal vector.</param>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static void ComputeGradient(Matrix2 a, uint b, uint[] c, ref double[] d)
    {
        uint i, j, k;
        i = a.ColumnOffset(c[ b ]);
        j = a.ColumnOffset(c[ b + 1 ]);
        k = a.ColumnOffset(c[ b + 2 ]);
        double[] vectA = new double[3];
        double[] vectB = new double[3];
        VectorKernels.DiffTriple(i, a, k, a, 0u, vectA);
        VectorKernels.DiffTriple(j, a, k, a, 0u, vectB);
        VectorKernels.DiffTriple(j, a, i, a, 0u, d);
        double au = VectorMath.SquaredNorm(vectA);
        double distb = VectorMath.SquaredNorm(vectB);
        // (i-k)x(j-k) and (i-k)x(j-i) are equal algebraically, so both branches give the same
        // normal, direction and length. The comparison only picks which pair of difference vectors
        // feeds the cross product, which changes rounding and nothing else.
        if (VectorMath.SquaredNorm(d) > Math.Min(au, distb))
            VectorKernels.CrossProduct(0u, vectA, 0u, vectB, 0u, d);
        else
        {
            // vectB is reused as the output buffer here, and d is then pointed at it. The caller's
            // array is replaced, which is why d is passed by ref.
            VectorKernels.CrossProduct(0u, vectA, 0u, d, 0u, vectB);
            d = vectB;
        }
    }

    /// <summary>Gets the normal vector.</summary>
    /// <param name="a">3d surface of mesh.</param>
    /// <param name="b">Node index of node vector.</param>
    /// <param name="c">Node vector.</param>
    /// <param name="d">Normal vector.</param>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static void ComputeGradient(Geometry2 a, uint b, uint[] c, ref double[] d)
    {
        uint i, j, k;
        i = a.ToOffset(c[ b ]);
        j = a.ToOffset(c[ b + 1 ]);
        k = a.ToOffset(c[ b + 2 ]);
        double[] vectA = new double[3];
        double[] vectB = new double[3];
        VectorKernels.DiffTriple(i, a, k, a, 0u, vectA);
        VectorKernels.DiffTriple(j, a, k, a, 0u, vectB);
        VectorKernels.DiffTriple(j, a, i, a, 0u, d);
        double au = VectorMath.SquaredNorm(vectA);
        double distb = VectorMath.SquaredNorm(vectB);
        // Same choice as the Matrix2 overload: both cross products equal twice the area times the
        // unit normal, and only the rounding differs.
        if (VectorMath.SquaredNorm(d) > Math.Min(au, distb))
            VectorKernels.CrossProduct(0u, vectA, 0u, vectB, 0u, d);
        else
        {
            VectorKernels.CrossProduct(0u, vectA, 0u, d, 0u, vectB);
            d = vectB;
        }
    }

    /// <summary>Gets the normalized normal vector.</summary>
    /// <param name="a">3d surface of mesh.</param>
    /// <param name="b">Node index of node vector.</param>
    /// <param name="c">Node vector.</param>
    /// <param name="d">Normal vector.</param>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static void ComputeUnitGradient(Geometry2 a, uint b, uint[] c, ref double[] d)
    {
        Triangle4.ComputeGradient(a, b, c, ref d);
        VectorMath.Normalize(d);
    }

    /// <summary>Gets the normalized normal vector.</summary>
    /// <param name="a">3d surface of mesh.</param>
    /// <param name="b">Node index of node vector.</param>
    /// <param name="c">Node vector.</param>
    /// <param name="d">Normal vector.</param>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static void ComputeUnitGradient(Matrix2 a, uint b, uint[] c, ref double[] d)
    {
        Triangle4.ComputeGradient(a, b, c, ref d);
        VectorMath.Normalize(d);
    }

    /// <summary>Gets the squared lengths of the edges.</summary>
    /// <param name="a">3d surface of mesh.</param>
    /// <param name="b">Node index of node vector.</param>
    /// <param name="c">Node vector.</param>
    /// <param name="d">Distance a.</param>
    /// <param name="e">Distance b.</param>
    /// <param name="f">Distance c.</param>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static void ComputeCotangents(Geometry2 a, uint b, uint[] c, ref double d, ref double e, ref double f)
    {
        uint i, j, k;
        i = a.ToOffset(c[ b ]);
        j = a.ToOffset(c[ b + 1 ]);
        k = a.ToOffset(c[ b + 2 ]);
        // Squared length d is for edge (j,k), opposite local node 0. The same layout applies to e
        // and f.
        d = VectorKernels.DistSquaredBlock(j, a, k, a, a.GetRows());
        e = VectorKernels.DistSquaredBlock(k, a, i, a, a.GetRows());
        f = VectorKernels.DistSquaredBlock(i, a, j, a, a.GetRows());
    }

    /// <summary>Gets the squared length of the
    /// longest edge and gives the index.</summary>
    /// <param name="a">3d surface of mesh.</param>
    /// <param name="b">Node index of node vector.</param>
    /// <param name="c">Node vector.</param>
    /// <param name="d">Edge index.</param>
    /// <param name="e">Squared distance.</param>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static void FindMaxCotangent(Geometry2 a, uint b, uint[] c, ref uint d, ref double e)
    {
        double dA, dB, dC;
        dA = 0.0;
        dB = 0.0;
        dC = 0.0;
        Triangle4.ComputeCotangents(a, b, c, ref dA, ref dB, ref dC);

        // Ties keep the lower index.
        d = 0;
        e = dA;
        if (dB > e)
        {
            e = dB;
            d = 1;
        }

        if (dC > e)
        {
            e = dC;
            d = 2;
        }
    }

    /// <summary>Returns the perimeter of the triangle.</summary>
    /// <param name="a">3d surface of mesh.</param>
    /// <param name="b">Node index of node vector.</param>
    /// <param name="c">Node vector.</param>
    /// <returns>Perimeter distance.</returns>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static double TotalEdgeLength(Geometry2 a, uint b, uint[] c)
    {
        double i, j, k;
        i = 0.0;
        j = 0.0;
        k = 0.0;
        Triangle4.ComputeCotangents(a, b, c, ref i, ref j, ref k);
        // Each squared edge length is rooted before summing.
        return Math.Sqrt(i) + Math.Sqrt(j) + Math.Sqrt(k);
    }

    /// <summary>Sets a given matrix to edge vectors for a given index triangle.</summary>
    /// <param name="a">3d surface of mesh.</param>
    /// <param name="b">Node index of node vector.</param>
    /// <param name="c">Node vector.</param>
    /// <param name="d">Matrix to set.</param>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static void FillEdgeMatrix(Geometry2 a, uint b, PixelGrid c, Matrix2 d)
    {
        uint i, j, k;
        i = a.ToOffset(c.GetValueAt(b));
        j = a.ToOffset(c.GetValueAt(b + 1));
        k = a.ToOffset(c.GetValueAt(b + 2));
        VectorKernels.DiffBlock(i, a, k, a, d.ColumnOffset(0u), d, d.RowCount());
        VectorKernels.DiffBlock(j, a, k, a, d.ColumnOffset(1u), d, d.RowCount());
    }

    /// <summary>Sets a given matrix to edge vectors for a given index triangle.</summary>
    /// <param name="a">3d surface of mesh.</param>
    /// <param name="b">Node index of node vector.</param>
    /// <param name="c">Node vector.</param>
    /// <param name="d">Matrix to set.</param>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static void FillEdgeMatrix(Geometry2 a, uint b, uint[] c, Matrix2 d)
    {
        uint i, j, k;
        i = a.ToOffset(c[ b ]);
        j = a.ToOffset(c[ b + 1 ]);
        k = a.ToOffset(c[ b + 2 ]);
        VectorKernels.DiffBlock(i, a, k, a, d.ColumnOffset(0u), d, d.RowCount());
        VectorKernels.DiffBlock(j, a, k, a, d.ColumnOffset(1u), d, d.RowCount());
    }

    /// <summary>Returns two times the signed area for
    /// the given matrix, matrix has to be 2x2.</summary>
    /// <param name="a">2 Edge matrix.</param>
    /// <returns>Two times the area.</returns>
    public static double ComputeTriangleArea2D(Matrix2 a)
    {
        uint i, j;
        double val;
        double az, bz;
        i = a.ColumnOffset(0u);
        j = a.ColumnOffset(1u);
        az = VectorMath.SquaredNormPair(i, a);
        bz = VectorMath.SquaredNormPair(j, a);
        // Both expressions expand to the same 2x2 determinant, x_i*y_j - y_i*x_j. The second one
        // is written with the difference j - i, so the comparison only affects rounding. The sign
        // follows node order, so the result is signed.
        if (VectorKernels.DistSquaredPair(j, a, i, a) >= Math.Min(az, bz))
            val = a[i] * a[j + 1] - a[i + 1] * a[j];
        else
            val = a[i] * (a[j + 1] - a[i + 1]) -
                  a[i + 1] * ( a[j] - a[i] );
        return val;
    }

    /// <summary>Returns two times the area
    /// for given matrix, matrix has to be 3x2.</summary>
    /// <param name="a">2 edge matrix.</param>
    /// <returns>Two times the area.</returns>
    public static double ComputeTriangleArea3D( Matrix2 a )
    {
        uint i, j;
        double val;
        i = a.ColumnOffset(0u);
        j = a.ColumnOffset(1u);
        double[] vectA = new double[3];
        VectorKernels.DiffTriple(j, a, i, a, 0u, vectA);
        double az = VectorMath.SquaredNormTriple(i, a);
        double bz = VectorMath.SquaredNormTriple(j, a);
        // Both branches square the same cross product, because i x (j - i) = i x j. The square
        // root below turns the squared value into twice the area, which is never negative in 3D.
        if (VectorMath.SquaredNormTriple(0, vectA) >= Math.Min(az, bz))
            val = VectorKernels.SquaredCross3(i, a, j, a);
        else
            val = VectorKernels.SquaredCross3(i, a, 0, vectA);
        return Math.Sqrt(val);
    }

    /// <summary>Gets a matrix and
    /// returns two times the area.
    /// The edge lengths are returned sorted from
    /// greatest to smallest.</summary>
    /// <param name="a">2 edge matrix.</param>
    /// <param name="b">Greatest distance.</param>
    /// <param name="c">Middle distance.</param>
    /// <param name="d">Smallest distance.</param>
    /// <returns>Two times the area.</returns>
    public static double ComputeTriangleArea3D(Matrix2 a, ref double b, ref double c, ref double d)
    {
        uint i, j;
        double val;
        i = a.ColumnOffset(0u);
        j = a.ColumnOffset(1u);
        double[] vectA = new double[3];
        // The third edge is column 1 minus column 0. Its length goes to d and the two stored edges
        // go to b and c before the sort.
        VectorKernels.DiffTriple(a.ColumnOffset(1u), a, a.ColumnOffset(0u), a, 0u, vectA);
        b = VectorMath.SquaredNormTriple(a.ColumnOffset(0u), a);
        c = VectorMath.SquaredNormTriple(a.ColumnOffset(1u), a);
        d = VectorMath.SquaredNormTriple(0u, vectA);
        b = Math.Sqrt(b);
        c = Math.Sqrt(c);
        d = Math.Sqrt(d);
        if (d >= Math.Min(b, c))
            val = VectorKernels.SquaredCross3(i, a, j, a);
        else
            val = VectorKernels.SquaredCross3(i, a, 0u, vectA);
        val = Math.Sqrt(val);
        // Three compare-and-swap steps sort b >= c >= d. For example, lengths (3, 5, 4) become (5,
        // 3, 4), then (5, 4, 3), and the last step leaves them unchanged.
        if (b < c)
            ArrayFiller.Swap(ref b, ref c);
        if (c < d)
            ArrayFiller.Swap(ref c, ref d);
        if (b < c)
            ArrayFiller.Swap(ref b, ref c);
        return val;
    }

    /// <summary>Returns two times the area of the triangle.</summary>
    /// <param name="a">Surface of mesh.</param>
    /// <param name="b">Node of node vector.</param>
    /// <param name="c">Vector array.</param>
    /// <returns>Two times the area.</returns>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static double ComputeArea(Geometry2 a, uint b, uint[] c)
    {
        // The dimension decides the edge matrix shape. In 2D the result is signed and depends on
        // node order; in 3D it is never negative.
        double val = 0.0;
        // 2D Case
        if (a.GetRows() == 2u)
        {
            Matrix2 temp = new Matrix2(2, 2);
            Triangle4.FillEdgeMatrix(a, b, c, temp);
            val = Triangle4.ComputeTriangleArea2D(temp);
        }
        // 3D Case
        else
        {
            Matrix2 temp = new Matrix2(3, 2);
            Triangle4.FillEdgeMatrix(a, b, c, temp);
            val = Triangle4.ComputeTriangleArea3D(temp);
        }
        return val;
    }

    /// <summary>Gets the squared distance from a vertex
    /// to the opposite edge in 2D.</summary>
    /// <param name="a">Vertice index.</param>
    /// <param name="b">Edge vertice index.</param>
    /// <param name="c">Edge vertice index.</param>
    /// <param name="d">Surface of mesh.</param>
    /// <returns>Squared distance.</returns>
    private static double SquaredHeight2D(uint a, uint b, uint c, Geometry2 d)
    {
        double[] vectA = new double[2];
        double[] vectB = new double[2];

        // Sort distance
        if (VectorKernels.DistSquaredPair(a, d, c, d) < VectorKernels.DistSquaredPair(a, d, b, d))
            ArrayFiller.Swap(ref b, ref c);

        VectorKernels.DiffPair(c, d, b, d, 0u, vectA);
        VectorKernels.DiffPair(a, d, b, d, 0u, vectB);
        double distA = VectorMath.SquaredNorm(vectA);
        double val = VectorKernels.Cross2D(0u, vectA, 0u, vectB);
        // The squared 2D cross product divided by the squared edge length is the squared height.
        // For example, a cross of 6 over an edge of length 3 gives 36 / 9 = 4, a height of 2.
        val *= val;
        // A zero-length edge leaves the squared cross product as is, and it is zero when the edge
        // vector is zero, so the height comes out as 0 rather than NaN.
        if (distA > 0.0)
            val /= distA;

        return val;
    }

    /// <summary>Gets the squared distance from a vertex
    /// to the opposite edge in 3D.</summary>
    /// <param name="a">Vertice index.</param>
    /// <param name="b">Edge vertice index.</param>
    /// <param name="c">Edge vertice index.</param>
    /// <param name="d">Surface of mesh.</param>
    /// <returns>Squared distance.</returns>
    private static double SquaredHeight3D(uint a, uint b, uint c, Geometry2 d)
    {
        double[] vectA = new double[3];
        double[] vectB = new double[3];
        // Sort distance
        if (VectorKernels.DistSquaredTriple(a, d, c, d) < VectorKernels.DistSquaredTriple(a, d, b, d))
            ArrayFiller.Swap(ref b, ref c);

        VectorKernels.DiffTriple(c, d, b, d, 0u, vectA);
        VectorKernels.DiffTriple(a, d, b, d, 0u, vectB);
        double distA = VectorMath.SquaredNorm(vectA);
        double val = VectorKernels.CrossAny(vectA, vectB);
        if (distA > 0.0)
            val /= distA;

        return val;
    }

    /// <summary>Gets the squared distance from a corner to the opposite edge.</summary>
    /// <param name="a">Surface of mesh.</param>
    /// <param name="b">Node of node vector.</param>
    /// <param name="c">Vector array.</param>
    /// <param name="d">Local vertice index.</param>
    /// <returns>Squared distance.</returns>
    public static double ComputeCornerValue(Geometry2 a, uint b, uint[] c, uint d)
    {
        double val;
        // Same boundary layout as CopyEdgeNodes: d is the vertex and arr picks the two nodes of
        // the opposite edge.
        uint[] arr = { 1, 2, 0, 1 };
        uint i, j, k;
        i = a.ToOffset(c[ b + d ]);
        j = a.ToOffset(c[ b + arr[d] ]);
        k = a.ToOffset(c[ b + arr[d + 1] ]);

        val = 0.0;
        // 2D Case
        if (a.GetRows() == 2u)
            val = Triangle4.SquaredHeight2D(i, j, k, a);
        // 3D Case
        else
            val = Triangle4.SquaredHeight3D(i, j, k, a);

        return val;
    }

    /// <summary>Gets the smallest squared height of a triangle.</summary>
    /// <param name="a">Surface of mesh.</param>
    /// <param name="b">Node of node vector.</param>
    /// <param name="c">Vector array.</param>
    /// <returns>Squared distance.</returns>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static double MinCornerValue(Geometry2 a, uint b, uint[] c)
    {
        // The loop runs over all three vertices, so the starting value is always replaced by a
        // real height.
        double val = Double.MaxValue;
        uint end = Convert.ToUInt32(TriangleSizes.NBR_BOUNDARIES);
        for (uint i = 0; i < end; ++i)
        {
            double temp = Triangle4.ComputeCornerValue(a, b, c, i);
            if (temp < val)
                val = temp;
        }

        return val;
    }

    /// <summary>Gets the circumcircle of a triangle.</summary>
    /// <param name="a">Surface of mesh.</param>
    /// <param name="b">Node of node vector.</param>
    /// <param name="c">Vector array.</param>
    /// <param name="d">Squared radius, or the maximum value
    /// if the triangle is degenerate.</param>
    /// <param name="e">Center to fill.</param>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static void ComputeCircumradius(Geometry2 a, uint b, uint[] c, ref double d, double[] e)
    {
        uint x, y, z;
        double[] vectA, vectB;
        double distA, distB, distC;
        uint size = Convert.ToUInt32(e.Length);
        x = a.ToOffset(c[ b ]);
        y = a.ToOffset(c[ b + 1 ]);
        z = a.ToOffset(c[ b + 2 ]);
        vectA = new double[e.Length];
        vectB = new double[e.Length];
        VectorKernels.DiffBlock(x, a, z, a, 0u, vectA, size);
        VectorKernels.DiffBlock(y, a, z, a, 0u, vectB, size);
        VectorKernels.DiffBlock(y, a, x, a, 0u, e, size);
        distA = VectorMath.SquaredNorm(vectA);
        distB = VectorMath.SquaredNorm(vectB);
        distC = VectorMath.SquaredNorm(e);
        // Use the two longest edges.
        if (distC < distA && distC < distB)
        {
            vectB = ArrayOps.CopyFrom(0u, e);
            VectorMath.Negate(vectA);
            distB = distC;
            z = x;
        }
        double dot = VectorKernels.DotAll(vectA, vectB);
        // This is the Gram determinant |A|^2|B|^2 - (A.B)^2, which equals the squared cross
        // product. It is compared relative to dot^2, so near-collinear triangles report
        // double.MaxValue as the radius.
        double det = distA * distB - dot * dot;
        if (det < 1e-12 * dot * dot)
        {
            // On this early return, e still holds the y - x edge difference, not a center.
            d = double.MaxValue;
            return;
        }
        double invA = 1.0 / det;
        double valA = 0.0;
        double valB = 0.0;
        // This solves the 2x2 Gram system for the center coefficients.
        NewtonSolver.Refine(distA, dot, distB, invA, distA, distB, ref valA, ref valB, 2u);
        // The center relative to the base vertex is 0.5*(valA*A + valB*B). Its squared length is
        // taken before the base vertex is added back, so d is the squared radius.
        VectorKernels.ScaleAll(0.5 * valA, vectA, e);
        VectorKernels.ScaleAddAll(0.5 * valB, 0u, vectB, 0u, e);
        d = VectorMath.SquaredNorm(e);
        VectorKernels.AccumulateBlock(z, a, 0u, e, size);
    }

    /// <summary>Returns the shape quality of a triangle.</summary>
    /// <remarks>Two times the area divided by the product of
    /// the longest side and the perimeter, scaled so that
    /// an equilateral triangle gives one.</remarks>
    /// <param name="a">2 edge matrix.</param>
    /// <returns>Quality between -1 and 1.</returns>
    private static double ShapeQuality(Matrix2 a)
    {
        double val, longest;
        // The factor makes an equilateral triangle score 1. For side s, twice the area is
        // s^2*sqrt(3)/2 and longest*perimeter is 3s^2, and 3.4641... times their ratio gives 1.
        double factor = 3.4641016151377544;
        longest = 0.0;
        double middle = 0.0;
        double shortest = 0.0;
        val = 0.0;
        double area = Triangle4.ComputeTriangleArea3D(a, ref longest, ref middle, ref shortest);
        double perimeter = shortest + middle + longest;
        longest *= perimeter;
        // A degenerate triangle with zero-length edges keeps the value 0 instead of dividing by
        // zero.
        if (longest > 0.0)
            val = factor * (area / longest);
        // The clamp keeps the value within [-1, 1] against rounding.
        if (val > 1.0)
            val = 1.0;
        if (val < -1.0)
            val = -1.0;
        return val;
    }

    /// <summary>Returns the equilateral "amount" of a
    /// triangle.</summary>
    /// <remarks>The "amount" is one for equilateral
    /// triangles and goes to zero for degenerate ones.</remarks>
    /// <param name="a">The mesh.</param>
    /// <param name="b">Vertice index.</param>
    /// <param name="c">Vector array.</param>
    /// <returns>Equilateral amount.</returns>
    public static double ComputeQuality(Geometry2 a, uint b, PixelGrid c)
    {
        double val = 0.0;
        // 2D Case
        if (a.GetRows() == 2u)
        {
            Matrix2 temp = new Matrix2(2, 2);
            Triangle4.FillEdgeMatrix(a, b, c, temp);
            val = ShapeQuality(temp);
        }
        // 3D Case
        else
        {
            Matrix2 temp = new Matrix2(3, 2);
            Triangle4.FillEdgeMatrix(a, b, c, temp);
            val = ShapeQuality(temp);
        }
        return val;
    }

    /// <summary>Returns the equilateral "amount" of a triangle.</summary>
    /// <remarks>The "amount" is one for equilateral
    /// triangles and goes to zero for degenerate ones.</remarks>
    /// <param name="a">The mesh.</param>
    /// <param name="b">Vertice index.</param>
    /// <param name="c">Node vector.</param>
    /// <returns>Equilateral amount.</returns>
    public static double ComputeQuality(Geometry2 a, uint b, uint[] c)
    {
        double val = 0.0;
        // 2D Case
        if (a.GetRows() == 2u)
        {
            Matrix2 temp = new Matrix2(2, 2);
            Triangle4.FillEdgeMatrix(a, b, c, temp);
            val = ShapeQuality(temp);
        }
        // 3D Case
        else
        {
            Matrix2 temp = new Matrix2(3, 2);
            Triangle4.FillEdgeMatrix(a, b, c, temp);
            val = ShapeQuality(temp);
        }
        return val;
    }

    /// <summary>Gets the centroid.</summary>
    /// <remarks>The amount of axis changes between
    /// 1D, 2D, and 3D meshes.</remarks>
    /// <param name="a">The surface of mesh.</param>
    /// <param name="b">Node index of node vector.</param>
    /// <param name="c">Node vector.</param>
    /// <param name="d">Centroid to fill.</param>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static void AverageValues(Geometry2 a, uint b, uint[] c, double[] d)
    {
        uint i, size = Convert.ToUInt32(d.Length);
        uint x, y, z;
        Geometry2.BlockCursor m;
        Geometry2.BlockCursor n;
        Geometry2.BlockCursor o;
        x = c[ b ];
        y = c[ b + 1 ];
        z = c[ b + 2 ];
        m = a.GetCursorAt(x);
        n = a.GetCursorAt(y);
        o = a.GetCursorAt(z);
        for (i = 0; i < size; ++i)
            d[i] = OneThird * (m.GetValueAt(Convert.ToUInt32(i)) +
                n.GetValueAt(Convert.ToUInt32(i)) + o.GetValueAt(Convert.ToUInt32(i)));
    }

    /// <summary>Gets the centroid.</summary>
    /// <remarks>The amount of axis changes between
    /// 1D, 2D, and 3D meshes.</remarks>
    /// <param name="a">The surface of mesh.</param>
    /// <param name="b">Node index of node vector.</param>
    /// <param name="c">Node vector.</param>
    /// <param name="d">Centroid to fill.</param>
    public static void AverageValues(Matrix2 a, uint b, uint[] c, double[] d)
    {
        uint i, size = Convert.ToUInt32(d.Length);
        uint x, y, z;
        Matrix2.DoubleView m;
        Matrix2.DoubleView n;
        Matrix2.DoubleView o;
        x = c[ b ];
        y = c[ b + 1 ];
        z = c[ b + 2 ];
        m = a.GetColumn(x);
        n = a.GetColumn(y);
        o = a.GetColumn(z);
        for (i = 0; i < size; ++i)
            d[i] = OneThird * (m.At(i) + n.At(i) +
                o.At(i));
    }

    /// <summary>Gets the barycentric coordinates of a point
    /// in a 2D triangle formed by the nodes.</summary>
    /// <param name="a">Surface of mesh.</param>
    /// <param name="b">Node of node vector.</param>
    /// <param name="c">Vector array.</param>
    /// <param name="d">Point.</param>
    /// <param name="e">Coordinate vector.</param>
    /// <returns>Two times the signed area.</returns>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static double SolveBarycentric2D(Geometry2 a, uint b, uint[] c, double[] d, ref double[] e)
    {
        double[] arrA, arrB, arrC;
        double val, valA;
        uint x, y, z;
        double dist;
        bool setMax = false;
        double valC;

        uint u, v, w;
        u = c[b];
        v = c[b+1];
        w = c[b+2];

        x = a.ToOffset(u);
        y = a.ToOffset(v);
        z = a.ToOffset(w);

        arrC = new double[2];
        arrB = new double[2];
        arrA = new double[2];

        VectorKernels.DiffPair(x, a, z, a, 0u, arrC);
        VectorKernels.DiffPair(y, a, z, a, 0u, arrB);
        VectorKernels.DiffPair(y, a, x, a, 0u, arrA);
        double distA = VectorMath.SquaredNorm(arrC);
        valC = VectorMath.SquaredNorm(arrB);
        dist = VectorMath.SquaredNorm(arrA);
        // When the x-y edge is shortest, the basis switches to (x-z, y-x). The coordinates solved
        // in that basis are corrected below by e[0] -= e[1].
        if (dist < distA && dist < valC)
        {
            arrB = ArrayOps.CopyFrom(0u, arrA);
            valC = dist;
            setMax = true;
        }
        // This is the signed 2D cross product of the two basis edges, which is twice the signed
        // area, and it is the value returned.
        val = arrC[0] * arrB[1] - arrC[1] * arrB[0];
        ArrayOps.FillArray(e, 0.0);
        // A point equal to vertex x or y gets the exact coordinate 1 without solving. The returned
        // area is computed before this check.
        if ( VectorKernels.EqualPair(0u, d, x, a) )
        {
            valA = 1.0;
            e[0] = valA;
            return val;
        }
        if ( VectorKernels.EqualPair(0u, d, y, a) )
        {
            valA = 1.0;
            e[1] = valA;
            return val;
        }
        // A collinear triangle leaves e all zero and returns 0, which callers treat as degenerate.
        if ( val == 0.0 )
            return 0.0;
        double invA = 1.0 / val;
        VectorKernels.DiffPair(0u, d, z, a, 0u, arrA);
        valA = e[0];
        double arrAb0 = valA;
        double arrBb1 = e[1];
        // This solves the 2x2 system for the coordinates of x and y. The coordinate of z is 1
        // minus their sum.
        LinearSolver.SolveNewton(arrC[0], arrC[1], arrB[0], arrB[1], invA,
               arrA[0], arrA[1], ref arrAb0, ref arrBb1, 2u);
        e[0] = arrAb0;
        e[1] = arrBb1;
        // In the swapped basis the point is z + s(x - z) + t(y - x), which is (s - t) for x and t
        // for y. That is why only e[0] is adjusted.
        if (setMax == true)
        {
            valA = e[0];
            e[0] = valA - e[1];
        }

        return val;
    }

    /// <summary>Gets the barycentric coordinates of a point
    /// in a 3D triangle formed by the nodes.</summary>
    /// <param name="a">The surface of mesh.</param>
    /// <param name="b">Node of node vector.</param>
    /// <param name="c">Vector array.</param>
    /// <param name="d">Point.</param>
    /// <param name="e">Coordinate vector.</param>
    /// <returns>Two times the area.</returns>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static double SolveBarycentric3D(Geometry2 a, uint b, uint[] c, double[] d,
                            ref double[] e)
    {
        double val;
        double[] x, y, z;
        double valA, valB, dist;
        double distD;
        uint u, v, w;
        uint j, k, l;
        u = c[b];
        v = c[b+1];
        w = c[b+2];
        j = a.ToOffset(u);
        k = a.ToOffset(v);
        l = a.ToOffset(w);

        z = new double[3];
        y = new double[3];
        x = new double[3];
        bool setMax = false;

        VectorKernels.DiffTriple(j, a, l, a, 0u, z);
        VectorKernels.DiffTriple(k, a, l, a, 0u, y);
        VectorKernels.DiffTriple(k, a, j, a, 0u, x);
        double distZ = VectorMath.SquaredNorm(z);
        valA = VectorMath.SquaredNorm(y);
        val = VectorMath.SquaredNorm(x);
        if (val < distZ && val < valA)
        {
            y = ArrayOps.CopyFrom(0u, x);
            valA = val;
            setMax = true;
        }

        val = VectorKernels.DotAll(z, y);
        // valB is the Gram determinant of the two basis edges, which is the squared cross product.
        // Its square root is twice the area.
        valB = distZ * valA - val * val;
        distD = 0.0;
        ArrayOps.FillArray(e, distD);
        if ( VectorKernels.EqualTriple(0u, d, j, a) )
        {
            distD = 1.0;
            e[0] = distD;
            return Math.Sqrt(valB);
        }
        if ( VectorKernels.EqualTriple(0u, d, k, a) )
        {
            distD = 1.0;
            e[1] = distD;
            return Math.Sqrt(valB);
        }
        // The test is relative to the squared edge lengths, so near-collinear triangles of any
        // size return 0.
        if ( valB <= 1e-12 * distZ * valA )
            return 0.0;
        double invA = 1.0 / valB;
        VectorKernels.DiffTriple(0u, d, l, a, 0u, x);
        double arrCb0 = VectorKernels.DotAll(x, z);
        double arrCb1 = VectorKernels.DotAll(x, y);
        double valE = e[0];
        double arrAb0 = Convert.ToDouble(valE);
        dist = e[1];
        double arrBb1 = Convert.ToDouble(dist);
        // The right-hand side holds the dot products of the point offset with both edges, which
        // gives the normal equations of the projection onto the plane.
        NewtonSolver.Refine(distZ, val, valA, invA, arrCb0,
               arrCb1, ref arrAb0, ref arrBb1, 2u);
        valE = arrAb0;
        dist = arrBb1;
        e[0] = valE;
        e[1] = dist;
        // Same basis correction as in 2D: x's coordinate becomes s - t.
        if (setMax == true)
        {
            double arrB0 = e[0];
            e[0] = arrB0 - e[1];
        }

        return Math.Sqrt(valB);
    }

    /// <summary>Gets the smallest
    /// barycentric coordinate.</summary>
    /// <param name="a">Vector array.</param>
    /// <param name="b">Tolerance.</param>
    /// <returns>Index of the smallest coordinate if it is outside,
    /// otherwise -1.</returns>
    public static int ClassifyPoint(double[] a, double b)
    {
        int index = 0;
        double val = a[0];
        // Get smallest barycentric coordinate.
        if (a[1] < val)
            val = a[index = 1];

        // Get last coordinate from the two.
        double arrA0 = ( 1.0 - ( a[0] + a[1] ) ) * 0.70710678118654757;
        if (arrA0 < val)
        {
            val = arrA0;
            index = 2;
        }
        // Check if any barycentric coordinate
        // is outside of boundaries.
        if ( !( val < -b ) )
            return -1;
        return index;
    }

    /// <summary>Gets the smallest
    /// barycentric coordinate, scaled to distances.</summary>
    /// <param name="a">Vector array.</param>
    /// <param name="b">Tolerance.</param>
    /// <param name="c">Length of side a.</param>
    /// <param name="d">Length of side b.</param>
    /// <param name="e">Length of side c.</param>
    /// <param name="f">Two times the area.</param>
    /// <returns>Index of the smallest coordinate if it is outside,
    /// -1 if inside, -3 if degenerate.</returns>
    public static int ClassifyPoint(double[] a, double b, double c,
                          double d, double e, double f)
    {
        int index = 0;
        // Non-positive edge lengths or area mark the triangle as degenerate, before any division
        // happens.
        if (c <= 0.0 || d <= 0.0 || e <= 0.0 || f <= 0.0)
            return -3;
        // A barycentric coordinate times twice the area over the opposite edge length is the
        // distance to that edge. For example, 0.5 * 4 / 2 = 1. The tolerance is therefore a length
        // here.
        double val = a[0] * (f / c);
        double arrB0 = a[1] * (f / d);
        if (arrB0 < val)
        {
            index = 1;
            val = arrB0;
        }
        
        arrB0 = (1.0 - (a[0] + a[1])) * (f / e);
        if (arrB0 < val)
        {
            index = 2;
            val = arrB0;
        }

        // Check if any barycentric coordinate
        // is outside of boundaries.
        if ( !(val < -b) )
            return -1;
        
        return index;

    }

    /// <summary>Classifies a point against the triangle.</summary>
    /// <param name="a">Surface of mesh.</param>
    /// <param name="b">Node vector index.</param>
    /// <param name="c">Node vector.</param>
    /// <param name="d">Point.</param>
    /// <param name="e">Barycentric coordinates to fill.</param>
    /// <param name="f">Tolerance.</param>
    /// <param name="g">True to use the plain barycentric check,
    /// false to scale it by the edge lengths.</param>
    /// <returns>Index of the boundary the point is outside of,
    /// -1 if it is inside, -3 if the triangle is degenerate.</returns>
    public static int ClassifyPoint(Geometry2 a, uint b, uint[] c, double[] d, double[] e, double f, bool g)
    {
        double val;
        // 2D Case
        if (d.Length == 2)
            val = SolveBarycentric2D(a, b, c, d, ref e);
        else
        // 3D Case
            val = SolveBarycentric3D(a, b, c, d, ref e);

        // The solvers return 0 for degenerate triangles, so this maps them to -3.
        if ( val <= 0.0 )
            return -3;

        int index;
        if (g == true)
            index = ClassifyPoint(e, f);
        else
        {
            uint i, j, k;
            uint one, two, three;
            one = c[ b ];
            two = c[ b + 1 ];
            three = c[ b + 2 ];
            i = a.ToOffset(one);
            j = a.ToOffset(two);
            k = a.ToOffset(three);
            double distA, distB, distC;
            // The dimension passed is the node vector length, not the coordinate count.
            distA = VectorKernels.DistanceBlock(j, a, k, a, Convert.ToUInt32(c.Length));
            distB = VectorKernels.DistanceBlock(k, a, i, a, Convert.ToUInt32(c.Length));
            distC = VectorKernels.DistanceBlock(i, a, j, a, Convert.ToUInt32(c.Length));
            index = ClassifyPoint(e, f, distA, distB, distC, val);
        }

        return index;
    }

    /// <summary>Sets the barycentric coordinates of a point
    /// on a boundary edge.</summary>
    /// <param name="a">Boundary index.</param>
    /// <param name="b">Parameter on the edge.</param>
    /// <param name="c">Barycentric coordinates.</param>
    public static void SetEdgeBarycentric(uint a, double b, double[] c)
    {
        if (a == 0u)
        {
            // Boundary 0 is edge (1,2), so node 0 has coordinate 0 and b runs from node 2 towards
            // node 1. The other branches follow the same layout for edges (2,0) and (0,1).
            c[0] = 0.0;
            c[1] = 1.0 - b;
        }
        else if (a == 1u)
        {
            c[0] = b;
            c[1] = 0.0;
        }
        else
        {
            c[0] = 1.0 - b;
            c[1] = b;
        }
    }

    /// <summary>Checks if a point lies inside the triangle.</summary>
    /// <param name="a">Mesh.</param>
    /// <param name="b">Node index in node vector.</param>
    /// <param name="c">Vector array.</param>
    /// <param name="d">Point.</param>
    /// <param name="e">Barycentric coordinates to fill.</param>
    /// <param name="f">Tolerance.</param>
    /// <param name="g">True to use the plain barycentric check.</param>
    /// <returns>True if the point is inside.</returns>
    public static bool IsPointInside(Geometry2 a, uint b, uint[] c, double[] d,
                           double[] e, double f, bool g)
    {
        // Degenerate triangles, which classify as -3, are never inside.
        return Triangle4.ClassifyPoint(a, b, c, d, e, f, g) == -1;
    }

    /// <summary>Gets the smallest squared distance of the vertices
    /// from the plane through a point.</summary>
    /// <param name="a">Surface of mesh.</param>
    /// <param name="b">Node of node vector.</param>
    /// <param name="c">Vector array.</param>
    /// <param name="d">Point vector.</param>
    /// <returns>Square distance.</returns>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static double ComputeNormSquared(Geometry2 a, uint b, uint[] c, double[] d)
    {
        double[] arrA;
        double ab0, ab1, ab2;
        uint u, v, w;
        uint x = 0, y = 0;
        double val;

        u = a.ToOffset(c[b]);
        v = a.ToOffset(c[b+1]);
        w = a.ToOffset(c[b+2]);
        
        arrA = new double[3];

        // The unnormalized normal is used, so the squared dot products are divided by its squared
        // length to give squared plane distances.
        Triangle4.ComputeGradient(a, b, c, ref arrA);
        val = VectorMath.SquaredNorm(arrA);
        // A degenerate triangle has no plane and returns 0.
        if (val == 0.0)
            return 0.0;

        ab0 = VectorKernels.DotDiffTriple(x, d, u, a, y, arrA);
        ab0 *= ab0;
        ab1 = VectorKernels.DotDiffTriple(x, d, v, a, y, arrA);
        ab1 *= ab1;
        ab2 = VectorKernels.DotDiffTriple(x, d, w, a, y, arrA);
        ab2 *= ab2;
        return  MeshUtilities2.Min3(ab0, ab1, ab2) / val;
    }

    /// <summary>Gets the signed distance of a given point
    /// from the plane of the triangle.</summary>
    /// <param name="a">Surface of mesh.</param>
    /// <param name="b">Node of node vector.</param>
    /// <param name="c">Vector array.</param>
    /// <param name="d">Point vector.</param>
    /// <returns>Distance.</returns>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static double ComputeSignedDistance(Geometry2 a, uint b, uint[] c, double[] d)
    {
        uint x, y, z;
        double val;
        double[] arrA;
        uint valA, valB;
        double arrB0, arrB1;

        x = a.ToOffset(c[b]);
        y = a.ToOffset(c[b+1]);
        z = a.ToOffset(c[b+2]);
        
        arrA = new double[3];
        valA = 0;
        valB = 0;
        ComputeGradient(a, b, c, ref arrA);
        double distA = VectorMath.SquaredNorm(arrA);
        if (distA == 0.0)
            return 0.0;

        arrB0 = VectorKernels.DistSquaredTriple(valA, d, x, a);
        arrB1 = VectorKernels.DistSquaredTriple(valA, d, y, a);
        double arrZ = VectorKernels.DistSquaredTriple(valA, d, z, a);
        // The vertex nearest the point is used as the plane reference, which keeps the difference
        // small. Every vertex lies on the plane, so the choice only affects rounding.
        if (arrB0 < arrB1 && arrB0 < arrZ)
            val = VectorKernels.DotDiffTriple(valA, d, x, a, valB, arrA);
        else if (arrB1 < arrB0 && arrB1 < arrZ)
            val = VectorKernels.DotDiffTriple(valA, d, y, a, valB, arrA);
        else
            val = VectorKernels.DotDiffTriple(valA, d, z, a, valB, arrA);
        // Dividing by the normal length turns the dot product into a distance. The sign follows
        // the node order of the triangle.
        val /= Math.Sqrt(distA);
        return val;
    }

    /// <summary>Intersects a ray with the plane of the triangle.</summary>
    /// <param name="a">Surface of mesh.</param>
    /// <param name="b">Node index in node vector.</param>
    /// <param name="c">Vector array.</param>
    /// <param name="d">Start of ray.</param>
    /// <param name="e">End of ray.</param>
    /// <param name="f">Squared length of the ray.</param>
    /// <param name="g">Parameter t value, or the maximum value
    /// if the ray is parallel.</param>
    /// <param name="h">Squared distance if the ray is parallel.</param>
    // Node vector was already filled,
    // so the process can start from given index from node vector.
    public static void ComputeClosestPoint(Geometry2 a, uint b, uint[] c, double[] d,
        double[] e, double f, ref double g, ref double h)
    {
        uint u, v, w;
        double valA, valB;
        double[] vectA;
        uint x, y;
        double arrB0, arrB1, arrB2, denom;
        u = a.ToOffset(c[b]);
        v = a.ToOffset(c[b+1]);
        w = a.ToOffset(c[b+2]);
        vectA = new double[3];
        x = 0;
        y = 0;

        Triangle4.ComputeGradient(a, b, c, ref vectA);
        denom = VectorMath.SquaredNorm(vectA);

        // Degenerate case
        if ( denom == 0.0 )
        {
            g = Double.MaxValue;
            h = 0.0;
            return;
        }
        arrB0 = VectorKernels.DistSquaredTriple(x, d, u, a);
        arrB1 = VectorKernels.DistSquaredTriple(x, d, v, a);
        arrB2 = VectorKernels.DistSquaredTriple(x, d, w, a);
        if (arrB0 < arrB1 && arrB0 < arrB2)
            valA = VectorKernels.DotDiffTriple(x, d, u, a, y, vectA);
        else if (arrB1 < arrB0 && arrB1 < arrB2)
            valA = VectorKernels.DotDiffTriple(x, d, v, a, y, vectA);
        else
            valA = VectorKernels.DotDiffTriple(x, d, w, a, y, vectA);

        uint okay = 0;
        // valB is the change in the plane value from the start to the end of the ray, so the plane
        // is hit at t = -valA / valB. For example, valA = -2 and valB = 4 give t = 0.5.
        valB = VectorKernels.DotDiffTriple(okay, e, x, d, y, vectA);
        // Not parallel
        if (valB * valB > 1e-24 * f * denom)
        {
            g = -valA / valB;
            h = 0.0;
            return;
        }
        double valC = valA + valB;
        g = Double.MaxValue;
        // For a parallel ray, h is the smaller squared plane distance of the two endpoints.
        h = Math.Min(valA * valA, valC * valC) / denom;
    }

    /// <summary>Intersects a ray with the plane of the triangle.</summary>
    /// <param name="a">Surface of mesh.</param>
    /// <param name="b">Node index in node vector.</param>
    /// <param name="c">Vector array.</param>
    /// <param name="d">Start of ray.</param>
    /// <param name="e">End of ray.</param>
    /// <param name="f">Intersection point.</param>
    /// <param name="g">Parameter t value.</param>
    /// <returns>False if ray is parallel to the triangle.</returns>
    public static bool ClosestPointDistance(Geometry2 a, uint b, uint[] c, double[] d,
                           double[] e, ref double[] f, ref double g)
    {
        double valA = VectorKernels.DistSquaredAll(d, e);
        double h = 0.0;
        ComputeClosestPoint(a, b, c, d, e, valA, ref g, ref h);
        // On a parallel ray, f refers to the start array d itself.
        if (g != Double.MaxValue)
            Segment2.Interpolate(g, d, e, f);
        else
            f = d;
        return !(g == Double.MaxValue);
    }

    /// <summary>Checks how a segment cuts the triangle.</summary>
    /// <param name="a">The triangle mesh.</param>
    /// <param name="b">Index to start in node vector.</param>
    /// <param name="c">The node vector.</param>
    /// <param name="d">Start of segment.</param>
    /// <param name="e">End of segment.</param>
    /// <param name="f">Barycentric coordinates of the nearest point.</param>
    /// <param name="g">Parameter t value.</param>
    /// <param name="h">Nearest point.</param>
    /// <param name="i">Tolerance.</param>
    /// <param name="j">True if the tolerance is scaled by the segment length.</param>
    /// <param name="k">Squared nearest distance.</param>
    /// <param name="l">True if the nearest point is inside the triangle.</param>
    /// <param name="m">True if the parameter is inside the segment.</param>
    /// <param name="n">True if the segment crosses the triangle.</param>
    public static void ClipToSegment(Geometry2 a, uint b, uint[] c, double[] d,
			double[] e, ref double[] f, ref double g,
			ref double[] h, double i, bool j, ref double k,
			ref bool l, ref bool m, ref bool n)
    {
        Tuple<double, double> tupA;
		double dA, dB;
		bool hitCheck;
		uint index;
        bool localHit, setD, edgeHit, searchEdges;
        double distA, valueC, valueD, valueE;
        double[] arrB, arrC, arrD, normal;
        double valA = VectorKernels.DistSquaredAll(d, e);
        Segment2 bf;
        int arg;
        double distB = Math.Sqrt(valA);
        int checkCoord;
        valueE = 0.0;
        valueD = 0.0;
        dA = 0.0;
        valueC = 0.0;
        dB = i;
        distA = i;
        tupA = new Tuple<double, double>(2.0, -1.0);
        arrB = new double[3];
        arrC = new double[3];
        arrD = new double[3];
        normal = new double[3];

        bf = new Segment2();
        arg = 0; // Hit count.
        hitCheck = localHit = setD = edgeHit = searchEdges = false;

        ArrayOps.FillArray(f, 0.0);
        k = 0.0;
        // The nearest point starts as a copy of the start of the segment.
        h = ArrayOps.CopyFrom(0u, d);

        m = l = n = hitCheck;

        // Check for degenerate cases.
        if (valA == 0.0)
        {
            g = double.MaxValue;
            return;
        }

        // Check for correct amount of normalization.
        if (j)
            dB *= distB;
        else
            distA /= distB;
        ComputeClosestPoint(a, b, c, d, e, valA, ref g, ref k);
        // This exits early when even the plane distance exceeds the tolerance.
        if (k > dB * dB)
            return;
        // hitCheck is true only for a segment parallel to the plane.
        hitCheck = (g == double.MaxValue);
        
        // Init nearest point.
        if (g <= 0.0)
        {
            g = 0.0;
            h = d;
            k = ComputeNormSquared(a, b, c, d);    // To boundaries
        }
        else if (g >= 1.0 && !hitCheck)
        {
            g = 1.0;
            h = e;
            k = ComputeNormSquared(a, b, c, h);    // To boundaries
        }
        else if ((g == double.MaxValue) | hitCheck)
        {
            k = ComputeNormSquared(a, b, c, d);	// To boundaries
            dA = ComputeNormSquared(a, b, c, e);
            if (k < dA)
            {
                g = 0.0;
                h = ArrayOps.CopyFrom(0u, d);
            }
            else
            {
                g = 1.0;
                h = ArrayOps.CopyFrom(0u, e);
                k = dA;
            }
        }
        else
            Segment2.Interpolate(g, d, e, h);

        if (k > dB * dB)
            return;
        checkCoord = ClassifyPoint(a, b, c, h, f, i, j);
        if (checkCoord < -1)
            return;
        // Nearest point is inside the triangle.
        if (checkCoord == -1)
        {
            l = true;
            // m allows the parameter to exceed [0, 1] by distA.
            m = g > -distA && g < 1.0 + distA;
        }
        // A crossing is only recorded directly for parallel segments inside with a small margin.
        // Otherwise, a positive or zero tolerance triggers the edge search.
        if ( l && ClassifyPoint(f, 0.0) == -1 )
            n = hitCheck && ClassifyPoint(f, -1e-12) == -1;
        else
            searchEdges = i >= 0.0;

        // Find the nearest point on the boundary edges.
        if (searchEdges || (hitCheck && !n))
        {
            arrB[0] = f[0];
            arrB[1] = f[1];
            // The third coordinate is derived and scaled the same way as in
            // ClassifyPoint(double[], double).
            arrB[2] = ( 1.0 - ( f[0] + f[1] ) ) * 0.70710678118654757;
            valueD = Double.MaxValue;
            for (index = 0; index < 3; ++index)
            {
                // Only edges whose opposite coordinate is negative are tested, except that a
                // parallel segment tests all three.
                if (!(arrB[index] >= 0.0) || hitCheck)
                {
                    Triangle4.CopyEdgeNodesFrom(index, b, c, 0u, bf.GetIndices());
                    arrC = ArrayOps.ExtractSeries( a.ToOffset( bf.NodeAt( 0u )), (IDoubleVector)a, 3u);
                    arrD = ArrayOps.ExtractSeries( a.ToOffset( bf.NodeAt( 1u )), (IDoubleVector)a, 3u);

                    Segment2.ComputeIntersection(d, e, arrC, arrD, ref valueE, ref valueC,
                            normal, i, j, ref dA, ref setD, ref localHit, ref edgeHit);
                    if (setD & localHit)
                    {
                        n = n | edgeHit;
                        ++arg;
                        // tupA tracks the min and max edge-hit parameters. It starts at (2, -1) so
                        // the first hit sets both.
                        tupA = new Tuple<double, double>(Math.Min(tupA.Item1, valueE), tupA.Item2);
                        tupA = new Tuple<double, double>(tupA.Item1, Math.Max(tupA.Item2, valueE));
                        valueD = dA;
                    }
                    if (dA <= valueD && valueE <= tupA.Item1)
                    {
                        g = valueE;
                        k = valueD = dA;
                        h = normal;
                        // Update barycentric
                        Triangle4.SetEdgeBarycentric(index, valueC, f);
                    }
                }
            }
            // After the edge search, inside and in-range both mean at least one edge was hit.
            m = l = arg > 0;
        }
        // Intersect another edge.
        if ( l & m & hitCheck )
            n = n | ( tupA.Item2 - tupA.Item1 > 1e-12 );
        // Re-check if the end points are
        // inside the triangle.
        if (l & m & hitCheck && !n)
        {
            double[] arrA0 = new double[2];
            double[] arrB0 = new double[2];
            // 2D Case
            if (d.Length == 2)
                Triangle4.SolveBarycentric2D(a, b, c, d, ref arrA0);
            // 3D Case
            else
                Triangle4.SolveBarycentric3D(a, b, c, d, ref arrA0);
            // 2D Case
            if (e.Length == 2)
                Triangle4.SolveBarycentric2D(a, b, c, e, ref arrB0);
            // 3D Case
            else
                Triangle4.SolveBarycentric3D(a, b, c, e, ref arrB0);

            // A parallel segment whose endpoint lies strictly inside also counts as crossing.
            if ( ClassifyPoint(arrA0, -1.0e-12) == -1 ||
                 ClassifyPoint(arrB0, -1.0e-12) == -1 )
            {
                n = true;
            }
        }
    }

    /// <summary>Does the same as
    /// ClipToSegment(Geometry2, uint, uint[], double[], double[], ref double[], ref double,
    /// ref double[], double, bool, ref double, ref bool, ref bool, ref bool)
    /// for an edge of the mesh.</summary>
    /// <param name="a">Mesh from given node vector.</param>
    /// <param name="b">Index to start in node vector.</param>
    /// <param name="c">Node vector.</param>
    /// <param name="d">Edge with two nodes.</param>
    /// <param name="e">Barycentric coordinates.</param>
    /// <param name="f">Parameter t value.</param>
    /// <param name="g">Nearest point.</param>
    /// <param name="h">Tolerance.</param>
    /// <param name="i">True if the tolerance is scaled by the edge length.</param>
    /// <param name="j">Squared nearest distance.</param>
    /// <param name="k">True if inside.</param>
    /// <param name="l">True if the parameter is inside the edge.</param>
    /// <param name="m">True if the edge crosses the triangle.</param>
    public static void ClipToSegment(Geometry2 a, uint b, uint[] c, Segment2 d,
		ref double[] e, ref double f, ref double[] g,
		double h, bool i, ref double j, ref bool k,
		ref bool l, ref bool m)
    {
        double[] arrA, arrB;
		arrA = ArrayOps.ExtractSeries(a.ToOffset(d.NodeAt(0u)), (IDoubleVector)a, 3u);
		arrB = ArrayOps.ExtractSeries(a.ToOffset(d.NodeAt(1u)), (IDoubleVector)a, 3u);
        // An edge that shares two nodes with the triangle is one of its edges and is never
        // reported as cutting it.
        if (OppositeNode(d, b, c) != uint.MaxValue)
        {
            k = l = false;
            f = 0.0;
            ArrayOps.FillArray( e, f );
			g = arrA;
            return;
        }

        ClipToSegment(a, b, c, arrA, arrB, ref e, ref f, ref g,
            h, i, ref j, ref k, ref l, ref m);
        // A touch at a shared node that does not cross is not reported as a cut.
        if (k & l && !m)
        {
            if (IndexOfNode(d.NodeAt(0u), b, c) != uint.MaxValue ||
                IndexOfNode(d.NodeAt(1u), b, c) != uint.MaxValue)
                k = l = false;
        }
    }

    /// <summary>Checks if an edge of the mesh cuts the triangle.</summary>
    /// <param name="a">Mesh from given node vector.</param>
    /// <param name="b">Index to start in node vector.</param>
    /// <param name="c">Node vector.</param>
    /// <param name="d">Edge with two nodes.</param>
    /// <param name="e">Tolerance.</param>
    /// <param name="f">True if the tolerance is scaled by the edge length.</param>
    /// <returns>True or false.</returns>
    public static bool ClipToSegment(Geometry2 a, uint b, uint[] c, Segment2 d,
                           double e, bool f)
    {
        bool g, h;
        double[] i = new double[2], arr = new double[3];
        double valA = 0.0, valB = 0.0;
        g = h = false;
        bool m = false;
        ClipToSegment(a, b, c, d, ref i, ref valA, ref arr, e, f, ref valB, ref g, ref h, ref m);
        // The result is true only when the point is inside and within the parameter range.
        return g & h;
    }

    /// <summary>Equality comparer for triangles in hash sets.</summary>
    internal sealed class TriangleComparer : IEqualityComparer<Triangle4>
    {
        /// <summary>Parameters.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int HashMask, EntryCount, Capacity;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Triangle4 LastTriangle;

        /// <summary>Constructor.</summary>
        /// <param name="a">Region size of hash.</param>
        public TriangleComparer(int a = 8)
        {
            // The capacity is a power of two so that the mask in GetHashCode selects a bucket.
            HashMask = MeshUtilities2.NextPow2Minus1(a);
            Capacity = HashMask + 1;
            EntryCount = 0;
        }

        /// <summary>Clears the hash set.</summary>
        /// <param name="a">Region size of hash.</param>
        public void Reset(int a)
        {
            HashMask = MeshUtilities2.NextPow2Minus1(a);
            Capacity = HashMask + 1;
            EntryCount = 0;
        }

        /// <summary>Finds if two triangles are the same.</summary>
        /// <param name="a">Triangle to find.</param>
        /// <param name="b">Triangle in hash set.</param>
        /// <returns>True or false.</returns>
        // Ignore clockwise/counter-clockwise edges.
        public bool Equals(Triangle4 a, Triangle4 b)
        {
            // Both cyclic orders, 1 and -1, count as equal. Matching triangles with the same nodes
            // in reversed orientation is intended here.
            if (TriangleOrientation.CompareOrientation(a.GetIndices(), b.GetIndices()) != 0)
            {
                // Each call records a triangle in LastTriangle as a side effect, a on a match and
                // b otherwise.
                LastTriangle = a;
                return true;
            }

            LastTriangle = b;
            return false;
        }

        /// <summary>Gets the hash code from the nodes
        /// of the triangle, masked by the hash mask.</summary>
        /// <param name="a">Triangle to use.</param>
        /// <returns>Hash code of triangle.</returns>
        public int GetHashCode(Triangle4 a)
        {
            // Equals ignores node order, so for a hash set to find matches this hash must not
            // depend on node order either.
            return unchecked((int)MeshUtilities2.SumHashes(0u, a.Nodes,
                                           Convert.ToUInt32(a.Nodes.Length))) & HashMask;
        }

        /// <summary>Expands the hash set if the count is
        /// more than the bucket size.</summary>
        /// <returns>True if the bucket size is expanded.</returns>
        public bool Grow()
        {
            // Load factor.
            if (1f < Convert.ToDouble(EntryCount) / Convert.ToDouble(Capacity))
            {
                int val = Capacity;
                // Small tables grow eightfold and large ones double. Both keep the capacity a
                // power of two, so HashMask stays all ones.
                if (val < 512)
                    val *= 8;
                else
                    val *= 2;
                HashMask = val - 1;
                Capacity = val;

                return true;
            }
            
            return false;
        }
    }

    /// <summary>Compares the orientation of two triangles.</summary>
    internal sealed class TriangleOrientation
    {
        /// <summary>Constructor.</summary>
        public TriangleOrientation()
        {
        }

        /// <summary>Checks equality.</summary>
        /// <remarks>This checks all permutations:
        /// acb, bca, bac, cba, cab, abc.</remarks>
        /// <param name="a">Triangle A.</param>
        /// <param name="b">Triangle B.</param>
        /// <returns>-1 if reversed, 1 if equal, else 0.
        /// </returns>
        public static int CompareOrientation(uint[] a, uint[] b)
        {
            uint i = ArrayFiller.MaxElement(a);
            uint j = ArrayFiller.MaxElement(b);
            // Both arrays are aligned on the node chosen by MaxElement. If those differ, the triangles
            // differ.
            if (a[i] != b[j])
                return 0;

            // The five slots hold the nodes followed by the first two again, so i + 1 and i + 2
            // wrap without a modulo. For example, i = 2 reads slots 3 and 4, which are nodes 0 and
            // 1.
            uint[] tmpA = new uint[5], tmpB = new uint[5];
            VectorKernels.CopyThree(0u, a, 0, tmpA);
            VectorKernels.CopyPair(0u, a, 3, tmpA);
            VectorKernels.CopyThree(0u, b, 0, tmpB);
            VectorKernels.CopyPair(0u, b, 3, tmpB);
            // The same successors in the same order means the same orientation. Swapped successors
            // mean the orientation is reversed.
            if (tmpA[i + 1] == tmpB[j + 1] &&
                tmpA[i + 2] == tmpB[j + 2])
                return 1;
            else if (tmpA[i + 1] == tmpB[j + 2] &&
                     tmpA[i + 2] == tmpB[j + 1])
                return -1;

            return 0;
        }

        /// <summary>Checks equality.</summary>
        /// <remarks>This checks all permutations:
        /// acb, bca, bac, cba, cab, abc.</remarks>
        /// <param name="a">Local node index in triangle A.</param>
        /// <param name="b">Triangle A.</param>
        /// <param name="c">Triangle B.</param>
        /// <returns>-1 if reversed, 1 if equal, else 0.
        /// </returns>
        public static int CompareOrientation(uint a, uint[] b, uint[] c)
        {
            uint j = ArrayFiller.MaxElement(c);
            if (b[a] != c[j])
                return 0;

            uint[] tmpA = new uint[5], tmpB = new uint[5];

            // Same padding as the other overload. Here a is given by the caller rather than chosen
            // by MaxElement.
            VectorKernels.CopyThree(0u, b, 0, tmpA);
            VectorKernels.CopyPair(0u, b, 3, tmpA);
            VectorKernels.CopyThree(0u, c, 0, tmpB);
            VectorKernels.CopyPair(0u, c, 3, tmpB);
            if (tmpA[a + 1] == tmpB[j + 1] &&
                tmpA[a + 2] == tmpB[j + 2])
                return 1;
            else if (tmpA[a + 1] == tmpB[j + 2] &&
                     tmpA[a + 2] == tmpB[j + 1])
                return -1;

            return 0;
        }
    }

    /// <summary>Sizes of a triangle.</summary>
    public enum TriangleSizes : int
    {
        NBR_BOUNDARIES = 3,
        NBR_EDGES = 3,
        NBR_EX_EDGES = 3,
        NBR_NODES = 3,
    }
}
