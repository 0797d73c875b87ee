/// <summary>
/// Builds arrowhead shapes (arrow, tick, dot, oblique) as flat x, y float arrays in a local 2D
/// frame and turns them into 3D points, either as filled triangle lists or as outlines made of
/// line-segment pairs. The coordinate helpers produce the local arrays. Each Create method reads
/// them in pairs, applies the given Transformation to each Point2D and places the result on the
/// Plane with PointAt. GetArrowheadPoints and GetClosedArrowheadPoints choose the builder for an
/// arrowhead type. The Draw methods send the same local arrays straight to the render context in
/// immediate mode, or replay prepared graphics data otherwise. The class is static and keeps no
/// state.
/// </summary>
internal static class ArrowheadGeometry
{
    /// <summary>
    /// Returns a quarter of value and gives the half-height of the arrow triangles, e.g. size 8
    /// gives 2.
    /// </summary>
    internal static double ScaleQuarter(double value)
    {
        return value * 0.25;
    }

    /// <summary>
    /// Builds a filled thin rectangle as two triangles, (0,1,2) and (0,2,3), from the four corners
    /// of SquareCornerCoords. Corners 0 and 2 belong to both triangles, so their second use is a
    /// Clone and no Point3D instance appears twice in the result.
    /// </summary>
    internal static devDept.Geometry.Point3D[] CreateTickPoints(devDept.Geometry.Plane plane, devDept.Geometry.Transformation transform, double size)
    {
        devDept.Geometry.Point3D[] points = new devDept.Geometry.Point3D[4];
        float[] coords = SquareCornerCoords(size);
        int index = 0;
        int coordIndex = 0;

        for (; index < 4; index++)
        {
            // C# evaluates arguments left to right, so each pass reads x from coords[2i] and y
            // from coords[2i+1]. The transform acts on the local 2D point before the plane lifts
            // it into 3D.
            points[index] = plane.PointAt(transform * new devDept.Geometry.Point2D(coords[coordIndex++], coords[coordIndex++]));
        }

        return new devDept.Geometry.Point3D[] { points[0], points[1], points[2], (devDept.Geometry.Point3D)points[0].Clone(), (devDept.Geometry.Point3D)points[2].Clone(), points[3] };
    }

    /// <summary>
    /// Uses the same four corners as CreateTickPoints but returns the rectangle's outline: four
    /// closed segments, eight points.
    /// </summary>
    internal static devDept.Geometry.Point3D[] CreateClosedTickPoints(devDept.Geometry.Plane plane, devDept.Geometry.Transformation transform, double size)
    {
        devDept.Geometry.Point3D[] points = new devDept.Geometry.Point3D[4];
        float[] coords = SquareCornerCoords(size);
        int index = 0;
        int coordIndex = 0;

        for (; index < 4; index++)
        {
            points[index] = plane.PointAt(transform * new devDept.Geometry.Point2D(coords[coordIndex++], coords[coordIndex++]));
        }

        return points.ToLoopSegments(true);
    }

    /// <summary>
    /// Returns the two ends of a horizontal line of length size centred on the origin, after
    /// transform and plane mapping. The loop stops once all four floats are consumed.
    /// </summary>
    internal static devDept.Geometry.Point3D[] CreateObliquePoints(devDept.Geometry.Plane plane, devDept.Geometry.Transformation transform, double size)
    {
        devDept.Geometry.Point3D[] points = new devDept.Geometry.Point3D[2];
        float[] coords = LineEndCoords(size);
        int index = 0;
        int coordIndex = 0;

        while (coordIndex < coords.Length)
        {
            points[index++] = plane.PointAt(transform * new devDept.Geometry.Point2D(coords[coordIndex++], coords[coordIndex++]));
        }

        return points;
    }

    /// <summary>
    /// Turns a polyline into (start, end) pairs, one pair per edge, and clones every point so no
    /// instance is shared. With n points the open form has n-1 segments (2n-2 points), and the
    /// closed form adds the edge from the last point back to the first (2n points). For example,
    /// three points closed give p0,p1, p1,p2, p2,p0. The input needs at least one point: an empty
    /// array gives a negative length when open and an out-of-range read when closed.
    /// </summary>
    internal static devDept.Geometry.Point3D[] ToLoopSegments(this devDept.Geometry.Point3D[] points, bool closed)
    {
        int count = points.Length * 2;

        if (!closed)
        {
            count -= 2;
        }

        devDept.Geometry.Point3D[] segments = new devDept.Geometry.Point3D[count];
        int segmentIndex = 0;

        for (int index = 0; index < points.Length - 1; index++)
        {
            segments[segmentIndex++] = (devDept.Geometry.Point3D)points[index].Clone();
            segments[segmentIndex++] = (devDept.Geometry.Point3D)points[index + 1].Clone();
        }

        if (closed)
        {
            segments[segmentIndex++] = (devDept.Geometry.Point3D)points[points.Length - 1].Clone();
            segments[segmentIndex++] = (devDept.Geometry.Point3D)points[0].Clone();
        }

        return segments;
    }

    /// <summary>
    /// Gives the corners of a rectangle size wide and size/5 high, centred on the origin,
    /// counter-clockwise from bottom left. Size 10 gives (-5,-1), (5,-1), (5,1), (-5,1).
    /// </summary>
    internal static float[] SquareCornerCoords(this double size)
    {
        float half = (float)size / 2f;
        float tenth = (float)size / 10f;
        return new float[] { -half, -tenth, half, -tenth, half, tenth, -half, tenth };
    }

    /// <summary>
    /// Gives the ends of a horizontal line of length size through the origin. Size 10 gives (-5,0)
    /// and (5,0).
    /// </summary>
    internal static float[] LineEndCoords(this double size)
    {
        float half = (float)(size / 2d);
        return new float[] { -half, 0f, half, 0f };
    }

    /// <summary>
    /// Gives a triangle with its tip at the origin and its base at x = size, with half-height
    /// size/4. Size 8 gives (0,0), (8,-2), (8,2), wound counter-clockwise.
    /// </summary>
    internal static float[] TriangleCoords(this double size)
    {
        return new float[] { 0f, 0f, (float)size, (float)(-ArrowheadGeometry.ScaleQuarter(size)), (float)size, (float)ArrowheadGeometry.ScaleQuarter(size) };
    }

    /// <summary>
    /// Mirrors TriangleCoords across the y axis, with the base at x = -size. The two base corners
    /// also swap their y signs, so the winding stays counter-clockwise; size 8 gives (0,0), (-8,2),
    /// (-8,-2).
    /// </summary>
    internal static float[] InvertedTriangleCoords(this double size)
    {
        return new float[] { 0f, 0f, (float)(-size), (float)ArrowheadGeometry.ScaleQuarter(size), (float)(-size), (float)(-ArrowheadGeometry.ScaleQuarter(size)) };
    }

    /// <summary>
    /// Returns the filled TriangleCoords triangle as three points, with its body extending along +x
    /// from the tip.
    /// </summary>
    internal static devDept.Geometry.Point3D[] CreateArrowPoints(devDept.Geometry.Plane plane, devDept.Geometry.Transformation transform, double size)
    {
        float[] coords = ArrowheadGeometry.TriangleCoords(size);
        devDept.Geometry.Point3D[] points = new devDept.Geometry.Point3D[3];
        int index = 0;
        int coordIndex = 0;

        for (; index < 3; index++)
        {
            points[index] = plane.PointAt(transform * new devDept.Geometry.Point2D(coords[coordIndex++], coords[coordIndex++]));
        }

        return points;
    }

    /// <summary>
    /// Returns the outline of the TriangleCoords triangle: three closed segments, six points.
    /// </summary>
    internal static devDept.Geometry.Point3D[] CreateClosedArrowPoints(devDept.Geometry.Plane plane, devDept.Geometry.Transformation transform, double size)
    {
        float[] coords = ArrowheadGeometry.TriangleCoords(size);
        devDept.Geometry.Point3D[] points = new devDept.Geometry.Point3D[3];
        int index = 0;
        int coordIndex = 0;

        for (; index < 3; index++)
        {
            points[index] = plane.PointAt(transform * new devDept.Geometry.Point2D(coords[coordIndex++], coords[coordIndex++]));
        }

        return points.ToLoopSegments(true);
    }

    /// <summary>
    /// Returns the outline of the mirrored InvertedTriangleCoords triangle: three closed segments,
    /// six points.
    /// </summary>
    internal static devDept.Geometry.Point3D[] CreateInvertedArrowPoints(devDept.Geometry.Plane plane, devDept.Geometry.Transformation transform, double size)
    {
        float[] coords = ArrowheadGeometry.InvertedTriangleCoords(size);
        devDept.Geometry.Point3D[] points = new devDept.Geometry.Point3D[3];
        int index = 0;
        int coordIndex = 0;

        for (; index < 3; index++)
        {
            points[index] = plane.PointAt(transform * new devDept.Geometry.Point2D(coords[coordIndex++], coords[coordIndex++]));
        }

        return points.ToLoopSegments(true);
    }

    /// <summary>
    /// Returns the filled mirrored triangle as the three points of InvertedTriangleCoords, with no
    /// segment expansion. It is the counterpart of CreateArrowPoints when the arrow direction is
    /// swapped.
    /// </summary>
    internal static devDept.Geometry.Point3D[] CreateOpenArrowPoints(devDept.Geometry.Plane plane, devDept.Geometry.Transformation transform, double size)
    {
        float[] coords = ArrowheadGeometry.InvertedTriangleCoords(size);
        devDept.Geometry.Point3D[] points = new devDept.Geometry.Point3D[3];
        int index = 0;
        int coordIndex = 0;

        for (; index < 3; index++)
        {
            points[index] = plane.PointAt(transform * new devDept.Geometry.Point2D(coords[coordIndex++], coords[coordIndex++]));
        }

        return points;
    }

    /// <summary>
    /// Builds a filled disc as a triangle list. DiamondCoords yields ten points: the centre, then
    /// nine rim points whose last repeats the first. The fan is unrolled into eight triangles
    /// (centre, rim i, rim i+1), from (0,1,2) to (0,8,9), giving 24 points with the centre cloned
    /// each time.
    /// </summary>
    internal static devDept.Geometry.Point3D[] CreateDotPoints(devDept.Geometry.Plane plane, devDept.Geometry.Transformation transform, double size)
    {
        int count = 10;
        devDept.Geometry.Point3D[] points = new devDept.Geometry.Point3D[count];
        float[] coords = ArrowheadGeometry.DiamondCoords(size);
        int index = 0;
        int coordIndex = 0;

        for (; index < count; index++)
        {
            points[index] = plane.PointAt(transform * new devDept.Geometry.Point2D(coords[coordIndex++], coords[coordIndex++]));
        }

        int triangleCount = count - 2;
        devDept.Geometry.Point3D[] triangles = new devDept.Geometry.Point3D[3 * triangleCount];
        int triangleIndex = 0;
        // vertex advances once per triangle, so each rim point closes one triangle and opens the
        // next.
        int vertex = 1;

        for (int triangle = 0; triangle < triangleCount; triangle++)
        {
            triangles[triangleIndex++] = (devDept.Geometry.Point3D)points[0].Clone();
            triangles[triangleIndex++] = (devDept.Geometry.Point3D)points[vertex++].Clone();
            triangles[triangleIndex++] = (devDept.Geometry.Point3D)points[vertex].Clone();
        }

        return triangles;
    }

    /// <summary>
    /// Returns the outline of the DiamondCoords points as ten closed segments. The centre is part
    /// of the loop, so besides the eight rim edges the outline holds a segment from the centre to
    /// (radius, 0) and one back.
    /// </summary>
    internal static devDept.Geometry.Point3D[] CreateClosedDotPoints(devDept.Geometry.Plane plane, devDept.Geometry.Transformation transform, double size)
    {
        float[] coords = ArrowheadGeometry.DiamondCoords(size);
        devDept.Geometry.Point3D[] points = new devDept.Geometry.Point3D[10];
        int index = 0;
        int coordIndex = 0;

        for (; index < 10; index++)
        {
            points[index] = plane.PointAt(transform * new devDept.Geometry.Point2D(coords[coordIndex++], coords[coordIndex++]));
        }

        return points.ToLoopSegments(true);
    }

    /// <summary>
    /// Gives the centre plus an octagon of radius size/4: eight rim points at 45° steps starting at
    /// (radius, 0), with that first rim point repeated at the end to close the fan. The diagonal
    /// coordinate is radius/√2, so size 8 gives radius 2 and diagonal about 1.414.
    /// </summary>
    internal static float[] DiamondCoords(this double size)
    {
        float radius = (float)size / 4f;
        float diagonal = (float)(radius / 1.4142135623730951);
        return new float[] { 0f, 0f, radius, 0f, diagonal, diagonal, 0f, radius, -diagonal, diagonal, -radius, 0f, -diagonal, -diagonal, 0f, -radius, diagonal, -diagonal, radius, 0f };
    }

    /// <summary>
    /// In immediate mode the local rectangle from SquareCornerCoords is sent as one 2D quad, with
    /// no plane or transform applied here. Otherwise size is ignored and the prepared graphics data
    /// is drawn.
    /// </summary>
    internal static void DrawSquareArrow(devDept.Graphics.RenderContextBase context, devDept.Graphics.EntityGraphicsData data, double size, bool immediate)
    {
        if (immediate)
        {
            float[] coords = size.SquareCornerCoords();
            context.DrawQuads2D(coords);
        }
        else
        {
            data.DrawD3D(context, true);
        }
    }

    /// <summary>
    /// Splits the same way as DrawSquareArrow, sending the two line ends as one 2D line.
    /// </summary>
    internal static void DrawLineArrow(devDept.Graphics.RenderContextBase context, devDept.Graphics.EntityGraphicsData data, double size, bool immediate)
    {
        if (immediate)
        {
            float[] coords = size.LineEndCoords();
            context.DrawLines2D(coords);
        }
        else
        {
            data.DrawD3D(context, true);
        }
    }

    /// <summary>
    /// In immediate mode draws the TriangleCoords triangle as a single 2D triangle.
    /// </summary>
    internal static void DrawTriangleArrow(devDept.Graphics.RenderContextBase context, devDept.Graphics.EntityGraphicsData data, double size, bool immediate)
    {
        if (immediate)
        {
            float[] coords = size.TriangleCoords();
            context.DrawTriangles2D(coords);
        }
        else
        {
            data.DrawD3D(context, true);
        }
    }

    /// <summary>
    /// In immediate mode draws the mirrored triangle from InvertedTriangleCoords.
    /// </summary>
    internal static void DrawInvertedTriangleArrow(devDept.Graphics.RenderContextBase context, devDept.Graphics.EntityGraphicsData data, double size, bool immediate)
    {
        if (immediate)
        {
            float[] coords = size.InvertedTriangleCoords();
            context.DrawTriangles2D(coords);
        }
        else
        {
            data.DrawD3D(context, true);
        }
    }

    /// <summary>
    /// In immediate mode sends the DiamondCoords points as a triangle fan whose first vertex is the
    /// centre. This matches the triangle list that CreateDotPoints unrolls from the same points.
    /// </summary>
    internal static void DrawDiamondArrow(devDept.Graphics.RenderContextBase context, devDept.Graphics.EntityGraphicsData data, double size, bool immediate)
    {
        if (immediate)
        {
            float[] coords = size.DiamondCoords();
            context.DrawTrianglesFan2D(coords);
        }
        else
        {
            data.DrawD3D(context, true);
        }
    }

    /// <summary>
    /// Chooses the filled geometry for an arrowhead type. Arrow uses the mirrored triangle when
    /// exactly one of flipped and reversed is true, so setting both cancels out. Tick is the thin
    /// rectangle turned 45° about the local z axis, and Dot is the triangulated disc. Oblique gives
    /// an empty array because it has no filled part, and any other type returns null.
    /// </summary>
    internal static devDept.Geometry.Point3D[] GetArrowheadPoints(devDept.Eyeshot.Entities.arrowheadType type, devDept.Geometry.Plane plane, devDept.Geometry.Transformation transform, double size, bool reversed, bool flipped)
    {
        devDept.Geometry.Point3D[] points = null;

        switch (type)
        {
            case devDept.Eyeshot.Entities.arrowheadType.Arrow:
                points = (flipped != reversed) ? ArrowheadGeometry.CreateOpenArrowPoints(plane, transform, size) : ArrowheadGeometry.CreateArrowPoints(plane, transform, size);
                break;
            case devDept.Eyeshot.Entities.arrowheadType.Tick:
                // The rotation sits on the right of the product, so the 45° turn acts on the local
                // rectangle before transform places it, making the bar a diagonal stroke.
                devDept.Geometry.Transformation rotated = transform * (devDept.Geometry.Transformation)new devDept.Geometry.Rotation(System.Math.PI / 4.0, new devDept.Geometry.Vector3D(0.0, 0.0, 1.0));
                points = ArrowheadGeometry.CreateTickPoints(plane, rotated, size);
                break;
            case devDept.Eyeshot.Entities.arrowheadType.Dot:
                points = ArrowheadGeometry.CreateDotPoints(plane, transform, size);
                break;
            case devDept.Eyeshot.Entities.arrowheadType.Oblique:
                points = new devDept.Geometry.Point3D[0];
                break;
        }

        return points;
    }

    /// <summary>
    /// Outline counterpart of GetArrowheadPoints, using the same flipped/reversed rule for Arrow.
    /// Tick and Oblique both get the 45° turn, and Oblique becomes a single slanted line of length
    /// size. Any other type returns null.
    /// </summary>
    internal static devDept.Geometry.Point3D[] GetClosedArrowheadPoints(devDept.Eyeshot.Entities.arrowheadType type, devDept.Geometry.Plane plane, devDept.Geometry.Transformation transform, double size, bool reversed, bool flipped)
    {
        devDept.Geometry.Point3D[] points = null;
        devDept.Geometry.Transformation rotated;

        switch (type)
        {
            case devDept.Eyeshot.Entities.arrowheadType.Arrow:
                points = (flipped != reversed) ? ArrowheadGeometry.CreateInvertedArrowPoints(plane, transform, size) : ArrowheadGeometry.CreateClosedArrowPoints(plane, transform, size);
                break;
            case devDept.Eyeshot.Entities.arrowheadType.Tick:
                rotated = transform * (devDept.Geometry.Transformation)new devDept.Geometry.Rotation(System.Math.PI / 4.0, new devDept.Geometry.Vector3D(0.0, 0.0, 1.0));
                points = ArrowheadGeometry.CreateClosedTickPoints(plane, rotated, size);
                break;
            case devDept.Eyeshot.Entities.arrowheadType.Dot:
                points = ArrowheadGeometry.CreateClosedDotPoints(plane, transform, size);
                break;
            case devDept.Eyeshot.Entities.arrowheadType.Oblique:
                rotated = transform * (devDept.Geometry.Transformation)new devDept.Geometry.Rotation(System.Math.PI / 4.0, new devDept.Geometry.Vector3D(0.0, 0.0, 1.0));
                points = ArrowheadGeometry.CreateObliquePoints(plane, rotated, size);
                break;
        }

        return points;
    }
}
