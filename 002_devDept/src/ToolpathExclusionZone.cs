/*
 * Describes a machining region with hole loops, where a path counts as blocked unless it matches
 * one of the holes.
 */
using System;
using devDept.Eyeshot.Milling;
using devDept.Geometry;

internal sealed class ToolpathExclusionZone : MachiningRegionBase
{
    public Point3D[][] HoleLoops;

    private readonly Boolean mIsInclusive = true;

    /// <summary>
    /// Throws when Machining.IsValidContour rejects the outer loop; holeLoops is stored by
    /// reference, and the copy constructor shares the same arrays.
    /// </summary>
    public ToolpathExclusionZone(Point3D[] loop, Point3D[][] holeLoops, Boolean isInclusive) : base(loop)
    {
        if (!Machining.IsValidContour(loop))
        {
            throw new Exception("Identities cannot be null or empty");
        }
        this.HoleLoops = holeLoops;
        this.mIsInclusive = isInclusive;
    }

    public ToolpathExclusionZone(ToolpathExclusionZone zone) : base(zone)
    {
        this.HoleLoops = zone.HoleLoops;
    }

    public Boolean IsInclusive()
    {
        return this.mIsInclusive;
    }

    /// <summary>
    /// Returns false as soon as points match any hole loop within the tolerance, and true
    /// otherwise.
    /// </summary>
    public override Boolean IsBlocked(Point3D[] points, cutDirectionType direction, Double tolerance = 0.000001)
    {
        foreach (Point3D[] holeLoop in this.HoleLoops)
        {
            if (MachiningRegionBase.HaveSameLoops(holeLoop, points, tolerance))
            {
                return false;
            }
        }
        return true;
    }

    public override Boolean IsEnclosed(Point3D[] points)
    {
        return false;
    }

    public override Object Clone()
    {
        return new ToolpathExclusionZone(this);
    }
}
