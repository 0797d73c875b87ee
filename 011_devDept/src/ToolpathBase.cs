/*
 * Abstract base for toolpath pieces that hold a vertex array and a closed flag. It provides 2D
 * intersection tests against other paths and converts its vertices into a run of linear feed
 * motions. The copy constructor deep-copies the vertices, so a copy never shares points with its
 * source.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using devDept;
using devDept.Eyeshot.Entities;
using static devDept.Eyeshot.Entities.Toolpath;
using devDept.Eyeshot.Milling;
using devDept.Eyeshot;
using devDept.Geometry;

internal abstract class ToolpathBase : ICloneable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Point3D[] Vertices;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsClosed;

    public abstract object Clone();

#region Constructors

    protected ToolpathBase(Point3D[] data)
    {
        // At least one vertex is required, which keeps GetFirstZ in range. A null array throws
        // NullReferenceException here.
        if (data.Length < 1) throw new Exception(StringResources.GetString(923207919));
        this.Vertices = data;
    }

    protected ToolpathBase(ToolpathBase segment) : this(Utility.DeepCopy(segment.Vertices)) { }

#endregion

    public double GetFirstZ() { return Vertices[0].Z; }

    /// <summary>
    /// Shortens each segment of arc by cutterRadius at both ends and tests it, plus a gap segment
    /// linking it to the previous shortened segment, against pocketContour. It returns true at the
    /// first hit. Example: (0,0)-(10,0) with radius 1 becomes (1,0)-(9,0).
    /// </summary>
    public static bool IntersectsOffsetPath(Point3D[] pocketContour, Point3D[] arc, double cutterRadius)
    {
        Point2D last = null;

        for (int i = 0; i < arc.Length - 1; i++)
        {
            Vector3D direction = new Vector3D(arc[i], arc[i + 1]);
            direction.Normalize();
            direction *= cutterRadius;
            Segment2D currentSegment = new Segment2D(arc[i] + direction, arc[i + 1] - direction);

            if (last != null)
            {
                // The gap segment covers the corner around each shared vertex, which the
                // shortening cut out.
                Segment2D ss = new Segment2D(last, currentSegment.P0);
                if (Utility.Intersection2D(pocketContour, ss, false)) return true;
            }

            if (Utility.Intersection2D(pocketContour, currentSegment, false)) return true;

            last = currentSegment.P1;
        }

        return false;
    }

    internal virtual bool IntersectWorkpiece(PathSegment instance, cutDirectionType lastCutDirection, double cutterRadius)
    {
        // The result is inverted: true means the offset path does not cross Vertices.
        return !IntersectsOffsetPath(Vertices, instance.interPoints, cutterRadius);
    }

    public virtual bool IntersectsPath(Point3D[] test)
    {
        return Utility.Intersection2D(test, Vertices, true);
    }

    public virtual Motion[] CreateLinearMotions(double feedRate, double plungeRate, int startIndex)
    {
        if (startIndex < 0 || startIndex >= Vertices.Length) throw new EyeshotException(StringResources.GetString(923207855));

        List<Motion> res = new List<Motion>(Vertices.Length - 1);

        for (int i = 0; i < Vertices.Length; ++i)
        {
            // Walks the vertices from startIndex with wrap-around, and the check below skips the
            // last vertex, so no closing move is made. For example, 4 vertices starting at 2 yield
            // moves 2→3, 0→1 and 1→2.
            int current = (startIndex + i) % Vertices.Length;
            int next = (current + 1) % Vertices.Length;

            if (current == Vertices.Length - 1)
                continue;

            LinearMotion motion = new LinearMotion((Point3D)Vertices[current].Clone(), Vertices[next], motionType.G01, feedRate, plungeRate, string.Empty);
            motion.Approach = approachType.None;
            res.Add(motion);
        }

        return res.ToArray();
    }
}
