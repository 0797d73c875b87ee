using System;

/// <summary>
/// Cylindrical tool profile. Diameter sets the bound, half the diameter is the radius, and height
/// is stored in Radius3.
/// </summary>
internal sealed class CircularArcProfile : TriangleHitTester
{
    public CircularArcProfile()
    {
    }

    public CircularArcProfile(double diameter, double height)
    {
        MinBound = diameter;
        Tolerance2 = diameter / 2d;
        Radius3 = height;
        Slope = Tolerance2;
        Intercept = 0d;
        Clearance = 0d;
        // Span is the radius plus 5 %. For diameter 10 it is 5 + 0.25 = 5.25.
        Span = Tolerance2 + Tolerance2 / 20d;
    }

    /// <summary>
    /// The variant grows the diameter by 2 * offset and the height by offset. Diameter 10 with
    /// offset 1 gives 12 and height + 1.
    /// </summary>
    public override TriangleHitTester CreateVariant(double offset)
    {
        return new TrapezoidProfile(MinBound + 2d * offset, offset, Radius3 + offset);
    }

    public override string ToString()
    {
        return string.Concat(new object[] { StringResolver.Lookup(965905237), MinBound, StringResolver.Lookup(965905400), Radius3, StringResolver.Lookup(966134232) });
    }

    public override bool DrawVertices(SegmentSet segments, Boundary boundary, Triangle2 triangle)
    {
        bool drawn = false;
        foreach (Coord3 vertex in triangle.Vertices)
        {
            if (DrawVertex(segments, boundary, vertex, TopologyKind.VERTEX))
                drawn = true;
        }

        Coord3 first = new Coord3();
        Coord3 second = new Coord3();
        // Besides the corner vertices, the triangle's intersections with the tool plane are tested
        // as cylinder-side contacts. Their Z is forced onto that plane.
        if (triangle.ComputeSlice(ref first, ref second, segments.Start.Z))
        {
            first.Z = segments.Start.Z;
            second.Z = segments.Start.Z;
            if (DrawVertex(segments, boundary, first, TopologyKind.VERTEX_CYL))
                drawn = true;
            if (DrawVertex(segments, boundary, second, TopologyKind.VERTEX_CYL))
                drawn = true;
        }
        return drawn;
    }

    public override bool DrawVerticesInYRange(SegmentSet segments, Boundary boundary, Triangle2 triangle, double minY, double maxY)
    {
        bool drawn = false;
        foreach (Coord3 vertex in triangle.Vertices)
        {
            // The range filter applies only to the corner vertices. The slice points below are
            // tested without it.
            if (vertex.Y >= minY && vertex.Y <= maxY)
            {
                if (DrawVertex(segments, boundary, vertex, TopologyKind.VERTEX))
                    drawn = true;
            }
        }

        Coord3 first = new Coord3();
        Coord3 second = new Coord3();
        if (triangle.ComputeSlice(ref first, ref second, segments.Start.Z))
        {
            first.Z = segments.Start.Z;
            second.Z = segments.Start.Z;
            if (DrawVertex(segments, boundary, first, TopologyKind.VERTEX_CYL))
                drawn = true;
            if (DrawVertex(segments, boundary, second, TopologyKind.VERTEX_CYL))
                drawn = true;
        }
        return drawn;
    }

    public override bool DrawVerticesInXRange(SegmentSet segments, Boundary boundary, Triangle2 triangle, double minX, double maxX)
    {
        bool drawn = false;
        foreach (Coord3 vertex in triangle.Vertices)
        {
            // Same as the Y variant: only the corners are filtered, and the slice points are
            // always tested.
            if (vertex.X >= minX && vertex.X <= maxX)
            {
                if (DrawVertex(segments, boundary, vertex, TopologyKind.VERTEX))
                    drawn = true;
            }
        }

        Coord3 first = new Coord3();
        Coord3 second = new Coord3();
        if (triangle.ComputeSlice(ref first, ref second, segments.Start.Z))
        {
            first.Z = segments.Start.Z;
            second.Z = segments.Start.Z;
            if (DrawVertex(segments, boundary, first, TopologyKind.VERTEX_CYL))
                drawn = true;
            if (DrawVertex(segments, boundary, second, TopologyKind.VERTEX_CYL))
                drawn = true;
        }
        return drawn;
    }

    /// <summary>
    /// Returns the X and Z where the edge meets the cylinder outline at start.Y, taking the higher
    /// of the two sides.
    /// </summary>
    protected override Tuple<double, double> ComputeClipRange(Coord3 start, Coord3 end)
    {
        // Half chord x = sqrt(r² - y²). For r 5 and y 3 this gives x 4. It needs |start.Y| ≤
        // Tolerance2, or Math.Sqrt returns NaN.
        double x = Math.Sqrt(NumericHelpers.Square(Tolerance2) - NumericHelpers.Square(start.Y));
        Coord3 right = new Coord3(x, start.Y, 0d);
        Coord3 left = new Coord3(-x, start.Y, 0d);
        Coord3 direction = end - start;
        right.AdjustZAlong(start, direction);
        left.AdjustZAlong(start, direction);

        double clipX;
        double clipZ;
        if (right.Z > left.Z)
        {
            clipX = right.X;
            clipZ = right.Z;
        }
        else
        {
            clipX = left.X;
            clipZ = left.Z;
        }
        return new Tuple<double, double>(clipX, clipZ);
    }

    public override double GetHeightOffset(double distance)
    {
        // Returns 0 inside the radius, including its boundary, and -1 outside.
        return distance <= Tolerance2 ? 0d : -1d;
    }

    /// <summary>
    /// A cylinder has the same half-width at every height.
    /// </summary>
    public override double GetEdgeHalfWidth(double height)
    {
        return Tolerance2;
    }
}
