/*
 * Holds a pocket outline and the point arrays of its holes, and answers the milling base class's
 * intersection queries from them. A cutter segment is reported as hitting the workpiece only when
 * its points meet none of the hole outlines.
 */
using System;
using devDept.Geometry;
using devDept.Eyeshot.Milling;

internal sealed class PocketToolPath : ToolpathBase
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Point3D[][] holesPoints;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly bool useGrips = true;

    public PocketToolPath(Point3D[] cutterDir, Point3D[][] holesPts, bool grips)
        : base(cutterDir)
    {
        // Construction goes ahead only when Machining.IsSelfIntersecting returns true for the
        // outline; otherwise it throws.
        if (!Machining.IsSelfIntersecting(cutterDir))
        {
            throw new Exception(StringResources.GetString(923208503));
        }

        holesPoints = holesPts;
        useGrips = grips;
    }

    public PocketToolPath(PocketToolPath curve)
        : base(curve)
    {
        // The holes array reference is shared rather than copied, so Clone yields objects that see
        // the same hole points.
        holesPoints = curve.holesPoints;
        useGrips = curve.useGrips;
    }

    public bool UsesGrips()
    {
        return useGrips;
    }

    internal override bool IntersectWorkpiece(PathSegment cutter, cutDirectionType direction, double precision = 1E-06)
    {
        Point3D[][] array = holesPoints;
        // The first hole whose offset path meets the cutter's points returns false at once. With
        // no holes the loop is skipped and the result is true.
        foreach (Point3D[] points in array)
        {
            if (IntersectsOffsetPath(points, cutter.interPoints, precision))
            {
                return false;
            }
        }

        return true;
    }

    public override bool IntersectsPath(Point3D[] points)
    {
        // Reports no intersection, whatever points are given.
        return false;
    }

    public override object Clone()
    {
        return new PocketToolPath(this);
    }
}
