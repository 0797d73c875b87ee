/*
 * Models a cutter whose profile is a flat bottom out to EdgeOffset from the axis, then a circular
 * corner of radius Thickness rising to the full radius hkx. The constructor derives every profile
 * field from diameter, thickness and length, and the offset method builds its grown copy through
 * that same constructor. GetSurfaceDepth and GetInverseDepth convert between radius and height on
 * that profile. For a sloped straight move, both segment-hit methods centre a TorusSurface where
 * the move reaches the chain's start height plus Thickness and intersect it with a SegmentChain.
 * They turn its two results into EDGE_POS points on the move and parameters on the chain;
 * TestSegmentHit filters them through an Edge2, while ComputeSegmentHit hands both back.
 */
using System;
using System.Diagnostics;

internal sealed class ArcSegment : Cutter
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected double EdgeOffset;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected double Thickness;

    public ArcSegment()
    {
    }

    /// <summary>
    /// Derives the profile: diameter 10, thickness 2 and length 8 give hkx 5, EdgeOffset 3, hkz 25
    /// (radius squared) and hla 5.25 (radius plus a twentieth); hkt, hku and hkv copy EdgeOffset
    /// and Thickness.
    /// </summary>
    public ArcSegment(double diameter, double thickness, double length)
    {
        hkw = diameter;
        hkx = diameter / 2.0;
        EdgeOffset = diameter / 2.0 - thickness;
        Thickness = thickness;
        hky = length;
        hkt = EdgeOffset;
        hku = Thickness;
        hkv = Thickness;
        hkz = hkx * hkx;
        hla = hkx + hkx / 20.0;
    }

    /// <summary>
    /// Grows the diameter by twice the offset and the thickness and length by the offset, which
    /// leaves EdgeOffset unchanged: diameter 10, thickness 2, length 8 with offset 1 give 12, 3 and
    /// 9, radius 6, and EdgeOffset still 3.
    /// </summary>
    public override Cutter __n8ffa09f75faad227832409b4(double offset)
    {
        return new ArcSegment(hkw + 2.0 * offset, Thickness + offset, hky + offset);
    }

    public override string ToString()
    {
        // Joins diameter, EdgeOffset, Thickness and length, with resource strings between them.
        return StringResources.GetString(922953035) + hkw.ToString() + StringResources.GetString(922953015) + EdgeOffset.ToString() + StringResources.GetString(922953003) + Thickness.ToString() + StringResources.GetString(922953079) + hky.ToString() + StringResources.GetString(923163380);
    }

    /// <summary>
    /// Returns true when at least one of the two contact points found for the move from start to
    /// end is accepted by edge.TryInclude.
    /// </summary>
    protected override bool TestSegmentHit(SegmentChain chain, Edge2 edge, Vector32 start, Vector32 end)
    {
        Vector32 direction;
        bool hit = false;
        direction = end - start;
        TorusSurface torus;
        Vector32 planarDirection;
        double horizontalLength = new Vector32(direction).Length2D();
        // Purely vertical and purely level moves report no hit here; the second guard also keeps
        // direction.Z nonzero for the division below.
        if (NumericHelpers.IsNearZero(horizontalLength))
        {
            return hit;
        }
        if (NumericHelpers.IsNearZero(end.Z - start.Z))
        {
            return hit;
        }
        TaggedPoint firstPoint;
        TaggedPoint secondPoint;
        // t is the line parameter at which the move reaches the chain's start height plus
        // Thickness, and that point becomes the TorusSurface centre.
        double t = (chain.Start.Z + Thickness - start.Z) / direction.Z;
        Vector32 center = start + t * direction;
        planarDirection = new Vector32(direction);
        planarDirection.Z = 0.0;
        planarDirection.Normalize2D();
        Vector32 perpendicular = planarDirection.Perpendicular2D();
        // The slope of the move turns the corner radius into the TorusSurface major radius:
        // Thickness 2 on a 30 degree slope gives 2 / 0.5 = 4, and Math.Abs keeps it positive for
        // descending moves.
        double angle = Math.Atan(direction.Z / horizontalLength);
        double majorRadius = Math.Abs(Thickness / Math.Sin(angle));
        double height = Thickness;
        torus = new TorusSurface(center, majorRadius, height, EdgeOffset, planarDirection, perpendicular);
        if (torus.TryFindIntersections(chain))
        {
            Vector32 firstWorld = torus.GetCurrentWorld();
            Vector32 secondWorld = torus.GetMirrorWorld();
            // Both contact points are projected back onto the line of the move, so the tagged
            // points lie on the tool path.
            firstPoint = new TaggedPoint(firstWorld.ProjectOntoLine3D(start, direction));
            secondPoint = new TaggedPoint(secondWorld.ProjectOntoLine3D(start, direction));
            firstPoint.Tag = FeatureKind.EDGE_POS;
            secondPoint.Tag = FeatureKind.EDGE_POS;
            // The projected contacts are lowered by hkv, which equals Thickness, before their
            // chain parameters are looked up.
            Vector32 firstProjected = torus.CurrentProjected() - new Vector32(0.0, 0.0, hkv);
            Vector32 secondProjected = torus.MirrorProjected() - new Vector32(0.0, 0.0, hkv);
            double firstParameter = chain.ParameterOf(firstProjected);
            double secondParameter = chain.ParameterOf(secondProjected);
            // Both candidates are offered even when the first is accepted, so one call can add two
            // entries to edge.
            if (edge.TryInclude(firstParameter, firstPoint, start, direction, true))
            {
                hit = true;
            }
            if (edge.TryInclude(secondParameter, secondPoint, start, direction, true))
            {
                hit = true;
            }
        }
        return hit;
    }

    /// <summary>
    /// Uses the same geometry as TestSegmentHit, but returns both contacts and their chain
    /// parameters through the out parameters without any edge filtering.
    /// </summary>
    protected override bool ComputeSegmentHit(SegmentChain chain, Vector32 start, Vector32 end, out double firstParameter, out double secondParameter, out TaggedPoint firstPoint, out TaggedPoint secondPoint, out bool firstFound, out bool secondFound)
    {
        // These defaults are what the early returns leave: zero parameters, null points and false
        // flags.
        firstParameter = 0.0;
        secondParameter = 0.0;
        firstPoint = null;
        secondPoint = null;
        firstFound = false;
        secondFound = false;
        Vector32 direction;
        bool result = false;
        direction = end - start;
        TorusSurface torus;
        Vector32 planarDirection;
        double horizontalLength = new Vector32(direction).Length2D();
        if (NumericHelpers.IsNearZero(horizontalLength))
        {
            return result;
        }
        if (NumericHelpers.IsNearZero(end.Z - start.Z))
        {
            return result;
        }
        TaggedPoint firstTagged;
        TaggedPoint secondTagged;
        double t = (chain.Start.Z + Thickness - start.Z) / direction.Z;
        Vector32 center = start + t * direction;
        planarDirection = new Vector32(direction);
        planarDirection.Z = 0.0;
        planarDirection.Normalize2D();
        Vector32 perpendicular = planarDirection.Perpendicular2D();
        double angle = Math.Atan(direction.Z / horizontalLength);
        double majorRadius = Math.Abs(Thickness / Math.Sin(angle));
        double height = Thickness;
        torus = new TorusSurface(center, majorRadius, height, EdgeOffset, planarDirection, perpendicular);
        // A successful intersection always sets both found flags together.
        if (torus.TryFindIntersections(chain))
        {
            Vector32 firstWorld = torus.GetCurrentWorld();
            Vector32 secondWorld = torus.GetMirrorWorld();
            firstTagged = new TaggedPoint(firstWorld.ProjectOntoLine3D(start, direction));
            secondTagged = new TaggedPoint(secondWorld.ProjectOntoLine3D(start, direction));
            firstTagged.Tag = FeatureKind.EDGE_POS;
            secondTagged.Tag = FeatureKind.EDGE_POS;
            Vector32 firstProjected = torus.CurrentProjected() - new Vector32(0.0, 0.0, hkv);
            Vector32 secondProjected = torus.MirrorProjected() - new Vector32(0.0, 0.0, hkv);
            double firstValue = chain.ParameterOf(firstProjected);
            double secondValue = chain.ParameterOf(secondProjected);
            firstParameter = firstValue;
            firstPoint = firstTagged;
            firstFound = true;
            result = true;
            secondParameter = secondValue;
            secondPoint = secondTagged;
            secondFound = true;
            result = true;
        }
        return result;
    }

    /// <summary>
    /// For a level move returns 0 and start.Z minus the profile depth at start.Y; otherwise returns
    /// the X of the projector's best point projected onto the move, and the projector's centre Z
    /// minus Thickness.
    /// </summary>
    protected override Tuple<double, double> __ndab616b0bff9b45261c1c6ac(Vector32 start, Vector32 end)
    {
        if (NumericHelpers.IsNearZero(start.Z - end.Z))
        {
            return new Tuple<double, double>(0.0, start.Z - GetSurfaceDepth(start.Y));
        }
        Vector32 direction = end - start;
        PathProjector projector;
        double height = Thickness;
        double angle = Math.Atan(direction.Z / direction.X);
        double majorRadius = Math.Abs(Thickness / Math.Sin(angle));
        // Solve and then UpdateBest with the move run before GetBestWorld and GetCenterZ are read.
        projector = new PathProjector(new Vector32(0.0, start.Y, 0.0), majorRadius, height, EdgeOffset);
        projector.Solve();
        projector.UpdateBest(start, direction);
        return new Tuple<double, double>(projector.GetBestWorld().ProjectOntoLine3D(start, direction).X, projector.GetCenterZ() - Thickness);
    }

    /// <summary>
    /// Height of the profile above the tip at a given radius: 0 on the flat bottom, the corner arc
    /// centred at (EdgeOffset, Thickness) out to hkx, and -1 beyond the cutter. With Thickness 2
    /// and EdgeOffset 3, radius 4 gives 2 - sqrt(3) ≈ 0.27 and radius 5 gives 2.
    /// </summary>
    public override double GetSurfaceDepth(double radius)
    {
        if (radius <= EdgeOffset)
        {
            return 0.0;
        }
        if (radius <= hkx)
        {
            double distance = radius - EdgeOffset;
            return Thickness - Math.Sqrt(Thickness * Thickness - distance * distance);
        }
        return -1.0;
    }

    /// <summary>
    /// Inverts GetSurfaceDepth on the corner arc: depth 0.27 with Thickness 2 and EdgeOffset 3
    /// gives 3 + sqrt(4 - 1.73²) ≈ 4, depth 0 gives EdgeOffset, and any depth at or above Thickness
    /// maps to the full radius hkx.
    /// </summary>
    public override double GetInverseDepth(double depth)
    {
        double remaining = Thickness - depth;
        if (depth >= Thickness)
        {
            return hkx;
        }
        return EdgeOffset + Math.Sqrt(Thickness * Thickness - remaining * remaining);
    }
}
