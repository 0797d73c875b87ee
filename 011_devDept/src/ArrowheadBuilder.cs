/*
 * Builds the geometry of arrowhead symbols in four styles from small 2D templates that are
 * centered on the origin or have their tip there. The *Coords methods return flat x,y float arrays
 * in local units. The point builders pass each pair through toModelCoords and then plane.PointAt
 * to get 3D points. Filled shapes come back as triangle vertex lists, and outlines come back as
 * segment end-point pairs from ToOutlineLines. GetArrowheadPoints and GetArrowheadOutline choose
 * the builder for a style. When the symbol is selected, the Draw helpers send the local template
 * straight to the render context; otherwise they draw the prebuilt graphics buffer.
 */
using System;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;

internal static class ArrowheadBuilder
{
    /// <summary>
    /// Gives the half-width of the arrow triangle, so its base is half as wide as the arrow is
    /// long; height 4 gives 1.
    /// </summary>
    internal static double QuarterOf(double textHeight)
    {
        return textHeight * 0.25;
    }

    /// <summary>
    /// Covers the RectangleCoords rectangle with two triangles that share the diagonal from corner
    /// 0 to corner 2: (0,1,2) then (0,2,3). That makes six vertices, and the repeated corners are
    /// given as clones.
    /// </summary>
    internal static Point3D[] TickPoints(Plane plane, Transformation toModelCoords, double side)
    {            
        Point3D[] pPointArray = new Point3D[4];
        float[] pFloatArray = RectangleCoords(side);

        int pIndex = 0;
        int pFloatIndex = 0;
        while(pIndex < 4)
        {
            // Each step reads two floats, x then y; C# evaluates arguments left to right, so the
            // index advances in that order. The 2D point is moved by toModelCoords and then placed
            // on the plane.
            pPointArray[pIndex] = plane.PointAt(toModelCoords * new Point2D(pFloatArray[pFloatIndex++], pFloatArray[pFloatIndex++]));
            pIndex++;
        }

        return new Point3D[]
        {
            pPointArray[0],
            pPointArray[1],
            pPointArray[2],
            (Point3D)pPointArray[0].Clone(),
            (Point3D)pPointArray[2].Clone(),
            pPointArray[3]
        };
    }

    /// <summary>
    /// Uses the same four corners as TickPoints but returns the closed outline: four segments, or
    /// eight points.
    /// </summary>
    internal static Point3D[] TickPointsClosed(Plane plane, Transformation toModelCoords, double side)
    {
        Point3D[] pPointArray = new Point3D[4];
        float[] pFloatArray = RectangleCoords(side);

        int pIndex = 0;
        int pFloatIndex = 0;
        while(pIndex < 4)
        {
            pPointArray[pIndex] = plane.PointAt(toModelCoords * new Point2D(pFloatArray[pFloatIndex++], pFloatArray[pFloatIndex++]));
            pIndex++;
        }

        return ToOutlineLines(pPointArray, true);
    }

    /// <summary>
    /// Maps the two ends of the LineCoords line; the loop runs while floats remain, so four floats
    /// give two points.
    /// </summary>
    internal static Point3D[] ObliquePoints(Plane plane, Transformation toModelCoords, double side)
    {
        Point3D[] pPointArray = new Point3D[2];

        float[] pFloatArray = LineCoords(side);

        int pIndex = 0;
        int pFloatIndex = 0;
        while(pFloatIndex < pFloatArray.Length)
            pPointArray[pIndex++] = plane.PointAt(toModelCoords * new Point2D(pFloatArray[pFloatIndex++], pFloatArray[pFloatIndex++]));

        return pPointArray;
    }

    /// <summary>
    /// Creates line segment pairs joining consecutive vertices
    /// </summary>
    /// <param name="vertices">Vertices array</param>
    /// <param name="secondPointReplicated">If a last segment joins the last vertex back to the first one</param>
    /// <returns>The array of segment end points</returns>
    internal static Point3D[] ToOutlineLines(Point3D[] vertices, bool secondPointReplicated)
    {
        // n vertices give n−1 segments that join neighbours, plus one closing segment from the
        // last vertex back to the first when secondPointReplicated is true. Each segment takes two
        // slots, so three closed vertices give six points: 0-1, 1-2, 2-0.
        int pSideCount = vertices.Length * 2;

        if (!secondPointReplicated)
            pSideCount -= 2;

        Point3D[] pPointArray = new Point3D[pSideCount];

        int pPointIndex = 0;
        for (int i = 0; i < vertices.Length - 1; i++)
        {
            // Every entry is a clone, so a vertex shared by two segments appears as two separate
            // objects.
            pPointArray[pPointIndex++] = (Point3D)vertices[i].Clone();
            pPointArray[pPointIndex++] = (Point3D)vertices[i + 1].Clone();
        }

        if (secondPointReplicated)
        {
            pPointArray[pPointIndex++] = (Point3D)vertices[vertices.Length - 1].Clone();
            pPointArray[pPointIndex++] = (Point3D)vertices[0].Clone();
        }

        return pPointArray;
    }
    
    /// <summary>
    /// Creates a thin rectangle centered on the origin for a tick arrowhead
    /// </summary>
    /// <param name="side">The length of the rectangle</param>
    /// <returns>The data in float array</returns>
    internal static float[] RectangleCoords(double side)
    {
        // The float cast is applied before dividing. Side 10 gives x from −5 to 5 and y from −1 to
        // 1, a 10 by 2 rectangle listed counter-clockwise.
        float pSide = (float)side / 2f;
        float pSmall = (float)side / 10f;
        return new float[]
        {
            -pSide, -pSmall, // bottom left
            pSide, -pSmall, // bottom right
            pSide, pSmall, // top right
            -pSide, pSmall // top left
        };
    }

    /// <summary>
    /// Creates a horizontal line centered on the origin
    /// </summary>
    /// <param name="length">The length of the line</param>
    /// <returns>The data in float array</returns>
    internal static float[] LineCoords(double length)
    {
        // Length 6 gives the end points (−3,0) and (3,0).
        float pHalf = (float)length / 2f;
        return new float[]
        {
            -pHalf, 0, // line point 1
            pHalf, 0 // line point 2
        };
    }

    /// <summary>
    /// Creates the triangle of an arrowhead with its tip at the origin
    /// </summary>
    /// <param name="height">The height of the arrow</param>
    /// <returns>The data in float array</returns>
    internal static float[] TriangleCoords(double height)
    {
        // The base lies at x = height with a half-width of a quarter of height: height 4 gives
        // (0,0), (4,−1), (4,1), which is counter-clockwise.
        return new float[]
        {
            0, 0, // tip
            (float)height, (float)-QuarterOf(height), // base point 1
            (float)height, (float)QuarterOf(height) // base point 2
        };
    }

    /// <summary>
    /// Turns the TriangleCoords triangle by 180° about the tip instead of reflecting it, so the
    /// body extends toward negative x and the vertex order stays counter-clockwise: height 4 gives
    /// (0,0), (−4,1), (−4,−1).
    /// </summary>
    internal static float[] MirroredTriangleCoords(double height)
    {
        return new float[]
        {
            0, 0, // tip
            (float)-height, (float)QuarterOf(height), // base point 1
            (float)-height, (float)-QuarterOf(height) // base point 2
        };
    }

    /// <summary>
    /// Returns the tip and both base corners in model space: three points forming one filled
    /// triangle, with no outline segments.
    /// </summary>
    internal static Point3D[] ArrowOpenPoints(Plane plane, Transformation toModelCoords, double height)
    {            
        float[] pFloatArray = TriangleCoords(height);

        Point3D[] pPointArray = new Point3D[3];
        int pIndex = 0;
        int pFloatIndex = 0;
        while(pIndex < 3)
        {
            pPointArray[pIndex] = plane.PointAt(toModelCoords * new Point2D(pFloatArray[pFloatIndex++], pFloatArray[pFloatIndex++]));
            pIndex++;
        }
        return pPointArray;
    }

    /// <summary>
    /// Closes the same three corners as ArrowOpenPoints into three segments (six points) with
    /// ToOutlineLines.
    /// </summary>
    internal static Point3D[] ArrowClosedPoints(Plane plane, Transformation toModelCoords, double height)
    {
        float[] pFloatArray = TriangleCoords(height);

        Point3D[] pPointArray = new Point3D[3];
        int pIndex = 0;
        int pFloatIndex = 0;
        while(pIndex < 3)
        {
            pPointArray[pIndex] = plane.PointAt(toModelCoords * new Point2D(pFloatArray[pFloatIndex++], pFloatArray[pFloatIndex++]));
            pIndex++;
        }

        return ToOutlineLines(pPointArray, true);
    }

    /// <summary>
    /// Returns the outline of the mirrored triangle as six points: tip to base, base to base, and
    /// base back to tip.
    /// </summary>
    internal static Point3D[] ArrowFlippedClosedPoints(Plane plane, Transformation toModelCoords, double height)
    {
        float[] pFloatArray = MirroredTriangleCoords(height);

        Point3D[] pPointArray = new Point3D[3];
        int pIndex = 0;
        int pFloatIndex = 0;
        while (pIndex < 3)
        {
            pPointArray[pIndex] = plane.PointAt(toModelCoords * new Point2D(pFloatArray[pFloatIndex++], pFloatArray[pFloatIndex++]));
            pIndex++;
        }

        return ToOutlineLines(pPointArray, true);
    }


    /// <summary>
    /// Mirrored counterpart of ArrowOpenPoints: the three points of one triangle pointing the other
    /// way.
    /// </summary>
    internal static Point3D[] ArrowFlippedOpenPoints(Plane plane, Transformation toModelCoords, double height)
    {
        float[] pFloatArray = MirroredTriangleCoords(height);

        Point3D[] pPointArray = new Point3D[3];
        int pIndex = 0;
        int pFloatIndex = 0;
        while (pIndex < 3)
        {
            pPointArray[pIndex] = plane.PointAt(toModelCoords * new Point2D(pFloatArray[pFloatIndex++], pFloatArray[pFloatIndex++]));
            pIndex++;
        }

        return pPointArray;
    }

    internal static Point3D[] DotPoints(Plane plane, Transformation toModelCoords, double diameter)
    {
        float[] pFloatArray = DecagonCoords(diameter);
        int pSize = 10;

        Point3D[] pPointArray = new Point3D[pSize];
        int pIndex = 0;
        int pFloatIndex = 0;
        while (pIndex < pSize)
        {
            pPointArray[pIndex] = plane.PointAt(toModelCoords * new Point2D(pFloatArray[pFloatIndex++], pFloatArray[pFloatIndex++]));
            pIndex++;
        }

        // Fans out from the center at index 0: triangle i uses points 0, i+1 and i+2, so the eight
        // triangles (0,1,2) through (0,8,9) cover the eight 45° sectors. Point 9 repeats the
        // position of point 1 and closes the disc, giving 24 points in all.
        int pNumTriangles = pSize - 2;
        Point3D[] pReturnArray = new Point3D[pNumTriangles * 3];
        int pReturnIndex = 0;
        int j = 1;
        for (int i = 0; i < pNumTriangles; i++)
        {
            pReturnArray[pReturnIndex++] = (Point3D)pPointArray[0].Clone();
            pReturnArray[pReturnIndex++] = (Point3D)pPointArray[j++].Clone();
            pReturnArray[pReturnIndex++] = (Point3D)pPointArray[j].Clone();
        }

        return pReturnArray;
    }

    /// <summary>
    /// The center stays in the vertex list, so the closed outline of the ten points has ten
    /// segments (twenty points). The first segment, center to 0°, and the last, 360° back to
    /// center, are radii.
    /// </summary>
    internal static Point3D[] DotPointsClosed(Plane plane, Transformation toModelCoords, double diameter)
    {
        float[] pFloatArray = DecagonCoords(diameter);

        Point3D[] pPointArray = new Point3D[10];
        int pIndex = 0;
        int pFloatIndex = 0;
        while (pIndex < 10)
        {
            pPointArray[pIndex] = plane.PointAt(toModelCoords * new Point2D(pFloatArray[pFloatIndex++], pFloatArray[pFloatIndex++]));
            pIndex++;
        }

        return ToOutlineLines(pPointArray, true);
    }

    /// <summary>
    /// Creates the center and the octagon points of a dot arrowhead
    /// </summary>
    /// <param name="diameter">The diameter of the dot arrowhead</param>
    /// <returns>The data in float array</returns>
    internal static float[] DecagonCoords(double diameter)
    {
        // The radius is a quarter of the argument, and each 45° point uses radius/√2 for both
        // coordinates: diameter 8 gives radius 2 and diagonal points near (1.414, 1.414). The
        // center comes first and the 0° point is repeated at 360°, which is the order a triangle
        // fan needs.
        float pRadius = (float)diameter / 4f;
        float pHalfRadius = (float)(pRadius / Math.Sqrt(2));
        return new float[]
        {
            0f, 0f, // center
            pRadius, 0f, // 0°
            pHalfRadius, pHalfRadius, // 45°
            0f, pRadius, // 90°
            -pHalfRadius, pHalfRadius, // 135°
            -pRadius, 0f, // 180°
            -pHalfRadius, -pHalfRadius, // 225°
            0f, -pRadius, // 270°
            pHalfRadius, -pHalfRadius, // 315°
            pRadius, 0f, // 360°
        };
    }

    // drawing

    internal static void DrawQuadsOrBuffer(RenderContextBase renderContext, EntityGraphicsData graphicsData, double side, bool selected)
    {
        // When selected, the untransformed rectangle template goes straight to the render context
        // as one quad; otherwise the entity's prebuilt buffer is drawn.
        if (selected) 
        {
            float[] pFloatArray = RectangleCoords(side);
            renderContext.DrawQuads2D(pFloatArray);
        }
        else
        {
            graphicsData.DrawBuffer(renderContext, true);
        }
    }

    /// <summary>
    /// When selected, draws the local LineCoords template as a single 2D line; otherwise draws the
    /// prebuilt buffer.
    /// </summary>
    internal static void DrawLinesOrBuffer(RenderContextBase renderContext, EntityGraphicsData graphicsData, double length, bool selected)
    {
        if (selected)
        {
            float[] pFloatArray = LineCoords(length);
            renderContext.DrawLines2D(pFloatArray);
        }
        else
        {
            graphicsData.DrawBuffer(renderContext, true);
        }
    }

    /// <summary>
    /// When selected, draws the TriangleCoords triangle as one 2D triangle in local coordinates.
    /// </summary>
    internal static void DrawTrianglesOrBuffer(RenderContextBase renderContext, EntityGraphicsData graphicsData, double height, bool selected)
    {
        if (selected)
        {
            float[] pFloatArray = TriangleCoords(height);
            renderContext.DrawTriangles2D(pFloatArray);
        } else
        {
            graphicsData.DrawBuffer(renderContext, true);
        }
    }

    /// <summary>
    /// When selected, draws the mirrored triangle template, which keeps the counter-clockwise order
    /// of TriangleCoords.
    /// </summary>
    internal static void DrawFlippedTrianglesOrBuffer(RenderContextBase renderContext, EntityGraphicsData graphicsData, double height, bool selected)
    {
        if (selected)
        {
            float[] pFloatArray = MirroredTriangleCoords(height);
            renderContext.DrawTriangles2D(pFloatArray);
        }
        else
        {
            graphicsData.DrawBuffer(renderContext, true);
        }
    }

    /// <summary>
    /// The DecagonCoords layout, with the center first, feeds the triangle fan directly; here the
    /// height argument is taken as the dot's diameter.
    /// </summary>
    internal static void DrawFanOrBuffer(RenderContextBase renderContext, EntityGraphicsData graphicsData, double height, bool selected)
    {
        if (selected)
        {
            float[] pFloatArray = DecagonCoords(height);
            renderContext.DrawTrianglesFan2D(pFloatArray);
        }
        else
        {
            graphicsData.DrawBuffer(renderContext, true);
        }
    }

    /// <summary>
    /// Returns the filled geometry for a style as triangle vertices. Oblique returns an empty array
    /// because it has only an outline, and a style that is not in the switch leaves null.
    /// </summary>
    internal static Point3D[] GetArrowheadPoints(arrowheadType style, Plane plane, Transformation toModelCoords, double height, bool isLine, bool is3DDimension)
    {
        Point3D[] pArrowheadData = null;

        switch(style)
        {
            case arrowheadType.Arrow:
                // The mirrored arrow is chosen when exactly one of isLine and is3DDimension is
                // true. When both or neither are true, the direction of TriangleCoords is kept.
                pArrowheadData = (is3DDimension ? !isLine : isLine) ?
                        ArrowheadBuilder.ArrowFlippedOpenPoints(plane, toModelCoords, height) :
                        ArrowheadBuilder.ArrowOpenPoints(plane, toModelCoords, height);
                break;
            
            case arrowheadType.Tick:
                // Composes the tick rectangle with a 45° rotation about the local Z axis (45·π/180
                // radians), so it lies diagonally.
                pArrowheadData = ArrowheadBuilder.TickPoints(plane, toModelCoords * new Rotation(45 * Math.PI / 180, new Vector3D(0, 0, 1)), height);
                break;
            
            case arrowheadType.Dot:
                pArrowheadData = ArrowheadBuilder.DotPoints(plane, toModelCoords, height);
                break;
            
            case arrowheadType.Oblique:
                pArrowheadData = new Point3D[0];
                break;
        }

        return pArrowheadData;
    }

    /// <summary>
    /// Works like GetArrowheadPoints but returns segment end-point pairs. Oblique becomes a single
    /// line of length height, turned 45° like the tick, and a style that is not listed gives null.
    /// </summary>
    internal static Point3D[] GetArrowheadOutline(arrowheadType style, Plane plane, Transformation toModelCoords, double height, bool isLine, bool is3DDimension)
    {
        Point3D[] pArrowheadData = null;

        switch(style)
        {
            case arrowheadType.Arrow:
                // Uses the same flip rule as GetArrowheadPoints, so the fill and the outline point
                // the same way.
                pArrowheadData = (is3DDimension ? !isLine : isLine) ?
                        ArrowheadBuilder.ArrowFlippedClosedPoints(plane, toModelCoords, height) :
                        ArrowheadBuilder.ArrowClosedPoints(plane, toModelCoords, height);
                break;
            
            case arrowheadType.Tick:
                pArrowheadData = ArrowheadBuilder.TickPointsClosed(plane, toModelCoords * new Rotation(45 * Math.PI / 180, new Vector3D(0, 0, 1)), height);
                break;
            
            case arrowheadType.Dot:
                pArrowheadData = ArrowheadBuilder.DotPointsClosed(plane, toModelCoords, height);
                break;                
            
            case arrowheadType.Oblique:
                pArrowheadData = ArrowheadBuilder.ObliquePoints(plane, toModelCoords * new Rotation(45 * Math.PI / 180, new Vector3D(0, 0, 1)), height);
                break;
        }

        return pArrowheadData;
    }
}
