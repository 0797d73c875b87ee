/*
 * Builds arrowhead marker geometry from small 2D vertex templates. Each template (rectangle, line,
 * triangle, mirrored triangle, circle fan) is a flat list of x,y floats scaled by size, and every
 * pair is passed through the transformation and then mapped into 3D by basePlane.PointAt. Fill
 * builders return triangle lists. Outline builders pass their corners through ToStrokeSegments to
 * get pairs of line-segment endpoints. GetArrowheadPoints and GetArrowheadOutline pick the builder
 * by arrowhead type, while the Draw*Marker methods either send the raw template to the render
 * context or draw prebuilt graphics data.
 */
using System;
using devDept.Geometry;
using Eyeshot = devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

internal static class ArrowheadGeometry
{
    internal static double ScaleQuarter(double size)
    {
        return size * 0.25;
    }

    /// <summary>
    /// Returns two triangles, (0,1,2) and (0,2,3), that cover the rectangle: six points in all,
    /// with corners 0 and 2 used by both triangles.
    /// </summary>
    internal static Point3D[] QuadPoints(Plane basePlane, Transformation transformation, double size)
    {
        Point3D[] pts = new Point3D[4];
        float[] verts = SquareCorners(size);
        // C# evaluates the two verts[j++] reads left to right, so corner i takes x from verts[2i]
        // and y from verts[2i+1].
        for (int i = 0, j = 0; i < 4; i++)
            pts[i] = basePlane.PointAt(transformation * new Point2D(verts[j++], verts[j++]));

        return new Point3D[] { pts[0], pts[1], pts[2], (Point3D)pts[0].Clone(), (Point3D)pts[2].Clone(), pts[3] };
    }

    internal static Point3D[] QuadOutline(Plane basePlane, Transformation transformation, double size)
    {
        Point3D[] pts = new Point3D[4];
        float[] verts = SquareCorners(size);
        for (int i = 0, j = 0; i < 4; i++)
            pts[i] = basePlane.PointAt(transformation * new Point2D(verts[j++], verts[j++]));

        // The closed outline gives four segments as eight points: 0-1, 1-2, 2-3 and 3-0.
        return ToStrokeSegments(pts, true);
    }

    internal static Point3D[] ObliquePoints(Plane basePlane, Transformation transformation, double size)
    {
        Point3D[] pts = new Point3D[2];
        float[] verts = LinePoints(size);
        // i steps by two per point and j by one, so the four template floats give exactly the two
        // endpoints of the line.
        for (int i = 0, j = 0; i < verts.Length; pts[j++] = basePlane.PointAt(transformation * new Point2D(verts[i++], verts[i++]))) ;

        return pts;
    }

    /// <summary>
    /// Turns a run of points into endpoint pairs for a line list by pairing consecutive points;
    /// closeLine adds the segment from the last point back to the first. The result has 2n entries
    /// when closed and 2n-2 when open, so three triangle corners, closed, give six entries: 0-1,
    /// 1-2, 2-0.
    /// </summary>
    internal static Point3D[] ToStrokeSegments(Point3D[] quadPoints, bool closeLine)
    {
        int triNum = (quadPoints.Length * 2);
        if (!closeLine) triNum -= 2;
        Point3D[] res = new Point3D[triNum];
        int cont = 0;
        for (int i = 0; i < quadPoints.Length - 1; i++)
        {
            res[cont++] = (Point3D)((Point2D)quadPoints[i]).Clone();
            res[cont++] = (Point3D)((Point2D)quadPoints[i + 1]).Clone();
        }
        if (closeLine)
        {
            res[cont++] = (Point3D)((Point2D)quadPoints[quadPoints.Length - 1]).Clone();
            res[cont++] = (Point3D)((Point2D)quadPoints[0]).Clone();
        }
        return res;
    }

    /// <summary>
    /// A rectangle centred on the origin, size wide along x and a fifth of size tall. For size 10
    /// the corners are (-5,-1), (5,-1), (5,1), (-5,1), listed counterclockwise.
    /// </summary>
    internal static float[] SquareCorners(double size)
    {
        float hs = (float)size / 2,
            tick = (float)size / 10;
        return new float[] { -hs, -tick, hs, -tick, hs, tick, -hs, tick };
    }

    /// <summary>
    /// A segment of length size along x, centred on the origin, given as x,y,x,y.
    /// </summary>
    internal static float[] LinePoints(double size)
    {
        float hs = (float)(size / 2);
        return new float[] { -hs, 0, hs, 0 };
    }

    /// <summary>
    /// The tip is at the origin and the base at x = size, with half-width size/4. For size 8 the
    /// points are (0,0), (8,-2), (8,2), counterclockwise.
    /// </summary>
    internal static float[] ArrowTriangle(double size)
    {
        return new float[] { 0, 0, (float)size, (float)-ScaleQuarter(size), (float)size, (float)ScaleQuarter(size) };
    }

    /// <summary>
    /// The same triangle pointing the other way, with its base at x = -size. The two base y values
    /// are swapped relative to ArrowTriangle so the order stays counterclockwise, e.g. (0,0),
    /// (-8,2), (-8,-2) for size 8.
    /// </summary>
    internal static float[] MirroredArrowTriangle(double size)
    {
        return new float[] { 0, 0, -(float)size, (float)ScaleQuarter(size), -(float)size, (float)-ScaleQuarter(size) };
    }


    /// <summary>
    /// A single triangle, so the three transformed corners are already a complete triangle list.
    /// </summary>
    internal static Point3D[] ArrowPoints(Plane basePlane, Transformation transformation, double size)
    {
        float[] verts = ArrowTriangle(size);
        Point3D[] buffer = new Point3D[3];
        for (int i = 0, j = 0; i < 3; buffer[i++] = basePlane.PointAt(transformation * new Point2D(verts[j++], verts[j++]))) ;
        return buffer;
    }

    internal static Point3D[] ArrowOutline(Plane basePlane, Transformation transformation, double size)
    {
        float[] verts = ArrowTriangle(size);
        Point3D[] buffer = new Point3D[3];
        for (int i = 0, j = 0; i < 3; buffer[i++] = basePlane.PointAt(transformation * new Point2D(verts[j++], verts[j++]))) ;
        return ToStrokeSegments(buffer, true);
    }

    internal static Point3D[] MirroredArrowOutline(Plane basePlane, Transformation transformation, double size)
    {
        float[] verts = MirroredArrowTriangle(size);
        Point3D[] buffer = new Point3D[3];
        for (int i = 0, j = 0; i < 3; buffer[i++] = basePlane.PointAt(transformation * new Point2D(verts[j++], verts[j++]))) ;
        return ToStrokeSegments(buffer, true);
    }

    internal static Point3D[] MirroredArrowPoints(Plane basePlane, Transformation transformation, double size)
    {
        float[] verts = MirroredArrowTriangle(size);
        Point3D[] buffer = new Point3D[3];
        for (int i = 0, j = 0; i < 3; buffer[i++] = basePlane.PointAt(transformation * new Point2D(verts[j++], verts[j++]))) ;
        return buffer;
    }

    internal static Point3D[] DotPoints(Plane basePlane, Transformation transformation, double size)
    {
        float[] verts = CircleCorners(size);

        Point3D[] cicleData = new Point3D[10];
        for (int i = 0, j = 0; i < 10; cicleData[i++] = basePlane.PointAt(transformation * new Point2D(verts[j++], verts[j++]))) ;

        // The ten fan points, a centre plus nine rim points, become a triangle list. Each triangle
        // joins the centre with two neighbouring rim points, giving (10-2)*3 = 24 points for eight
        // triangles.
        int trNum = (cicleData.Length - 2) * 3;
        Point3D[] buffer = new Point3D[trNum];
        int qu = 0;
        for (int i = 1; i < cicleData.Length - 1; i++)
        {
            buffer[qu++] = (Point3D)((Point2D)cicleData[0]).Clone();
            buffer[qu++] = (Point3D)((Point2D)cicleData[i]).Clone();
            buffer[qu++] = (Point3D)((Point2D)cicleData[i + 1]).Clone();
        }
        return buffer;
    }

    internal static Point3D[] DotOutline(Plane basePlane, Transformation transformation, double size)
    {
        float[] verts = CircleCorners(size);
        Point3D[] buffer = new Point3D[10];
        for (int i = 0, j = 0; i < 10; buffer[i++] = basePlane.PointAt(transformation * new Point2D(verts[j++], verts[j++]))) ;
        return ToStrokeSegments(buffer, true);
    }

    /// <summary>
    /// A triangle-fan template: the centre, then rim points every 45 degrees on radius size/4,
    /// starting at (r,0) and ending on (r,0) again so the fan closes. For size 8, r = 2 and the
    /// diagonal points use l = 2/√2 ≈ 1.414.
    /// </summary>
    internal static float[] CircleCorners(double size)
    {
        float r = (float)(size / 4);
        float l = (float)(r / Math.Sqrt(2));
        return new float[] { 0, 0, r, 0, l, l, 0, r, -l, l, -r, 0, -l, -l, 0, -r, l, -l, r, 0 };
    }

    /// <summary>
    /// When culled is true, the square template is drawn straight through the render context as 2D
    /// quads, without the plane or transformation; otherwise the prebuilt glData is drawn. The
    /// other Draw*Marker methods follow the same pattern, each with its own template and primitive.
    /// </summary>
    internal static void DrawSquareMarker(RenderContextBase ro, EntityGraphicsData glData, double size, bool culled)
    {
        if (culled)
        {
            float[] p = SquareCorners(size);
            ro.DrawQuads2D(p);
        }
        else
            glData.DrawD3D(ro, true);
    }

    internal static void DrawLineMarker(RenderContextBase ro, EntityGraphicsData glData, double size, bool culled)
    {
        if (culled)
        {
            float[] p = LinePoints(size);
            ro.DrawLines2D(p);
        }
        else
            glData.DrawD3D(ro, true);
    }

    internal static void DrawArrowMarker(RenderContextBase ro, EntityGraphicsData glData, double size, bool culled)
    {
        if (culled)
        {
            float[] p = ArrowTriangle(size);
            ro.DrawTriangles2D(p);
        }
        else
            glData.DrawD3D(ro, true);
    }

    internal static void DrawMirroredArrowMarker(RenderContextBase ro, EntityGraphicsData glData, double size, bool culled)
    {
        if (culled)
        {
            float[] p = MirroredArrowTriangle(size);
            ro.DrawTriangles2D(p);
        }
        else
            glData.DrawD3D(ro, true);
    }

    internal static void DrawDotMarker(RenderContextBase ro, EntityGraphicsData glData, double size, bool culled)
    {
        if (culled)
        {
            float[] p = CircleCorners(size);
            // The dot template goes out as a fan, so the render context gets the ten template
            // points rather than the 24-point triangle list that DotPoints builds.
            ro.DrawTrianglesFan2D(p);
        }
        else
            glData.DrawD3D(ro, true);
    }

    /// <summary>
    /// Returns fill geometry for the arrowhead type. Oblique has no filled area and yields an empty
    /// array, and a type with no case yields null.
    /// </summary>
    internal static Point3D[] GetArrowheadPoints(arrowheadType t, Plane basePlane, Transformation transformation, double size, bool reverse, bool reverseSimpleArrowhead)
    {
        Point3D[] res = null;
        switch (t)
        {
            case arrowheadType.Arrow:
                // The mirrored arrow is used when exactly one of reverse and
                // reverseSimpleArrowhead is true; when both are true they cancel out and give the
                // normal arrow.
                res = reverse != reverseSimpleArrowhead ? ArrowheadGeometry.MirroredArrowPoints(basePlane, transformation, size) : ArrowheadGeometry.ArrowPoints(basePlane, transformation, size);
                break;
            case arrowheadType.Tick:
                // The tick rectangle is composed with a 45 degree rotation about Z, so it is drawn
                // diagonally rather than along x.
                Transformation rotatedTick = transformation * (Rotation)new Rotation(Math.PI / 4, Vector3D.AxisZ);
                res = ArrowheadGeometry.QuadPoints(basePlane, rotatedTick, size);
                break;
            case arrowheadType.Dot:
                res = ArrowheadGeometry.DotPoints(basePlane, transformation, size);
                break;
            case arrowheadType.Oblique:
                res = new Point3D[] { };
                break;
        }
        return res;
    }

    /// <summary>
    /// Outline counterpart of GetArrowheadPoints, with the same reverse rule and tick rotation.
    /// Here Oblique is a single line, also rotated 45 degrees and returned as its two endpoints.
    /// </summary>
    internal static Point3D[] GetArrowheadOutline(arrowheadType t, Plane basePlane, Transformation transformation, double size, bool reverse, bool reverseSimpleArrowhead)
    {
        Point3D[] res = null;
        Transformation rotatedTick;
        switch (t)
        {
            case arrowheadType.Arrow:
                res = reverse != reverseSimpleArrowhead ? ArrowheadGeometry.MirroredArrowOutline(basePlane, transformation, size) : ArrowheadGeometry.ArrowOutline(basePlane, transformation, size);
                break;
            case arrowheadType.Tick:
                rotatedTick = transformation * (Rotation)new Rotation(Math.PI / 4, Vector3D.AxisZ);
                res = ArrowheadGeometry.QuadOutline(basePlane, rotatedTick, size);
                break;
            case arrowheadType.Dot:
                res = ArrowheadGeometry.DotOutline(basePlane, transformation, size);
                break;
            case arrowheadType.Oblique:
                rotatedTick = transformation * (Rotation)new Rotation(Math.PI / 4, Vector3D.AxisZ);
                res = ArrowheadGeometry.ObliquePoints(basePlane, rotatedTick, size);
                break;
        }
        return res;
    }
}
