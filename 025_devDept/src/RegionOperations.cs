/*
 * Runs planar boolean operations and offsets on Eyeshot regions and curves by turning them into
 * Contour loops, working on those loops, and turning the results back into curves. The boolean
 * entry points go through RunOnRegions or RunOnCurves. These build a ContourPairSource that clones
 * the inputs, aligns them to the XY plane and may rescale them. RunOperation then calls a handler
 * with the first loop of each side plus the remaining loops, and rebuilds regions from the
 * handler's buckets before undoing the transformation. Offsets align the contours to XY, feed them
 * through a ContourGraph and ContourSolver, and map the result back. ToContourLoop and
 * ExtractCurves convert between curve entities and chain segments, carrying the originating curve
 * along through agfv/agfw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using Curve = devDept.Eyeshot.Entities.Curve;

internal static class RegionOperations
{
    #region Boolean handlers

    /// <summary>
    /// Applies imw with OperationKind.Difference between each loop and the same other contour, and
    /// gathers every FirstList result. touched becomes true if any call left entries in SecondList.
    /// For an empty loops list, the result is empty and touched stays false.
    /// </summary>
    private static List<Contour> SubtractFromEach(IList<Contour> loops, Contour other, out bool touched)
    {
        List<Contour> result = new List<Contour>();
        touched = false;
        for (int i = 0; i < loops.Count; i++)
        {
            ElementBuckets buckets = LoopOperator.imw(loops[i], other, OperationKind.Difference);
            result.AddRange(buckets.FirstList);
            // The comparison binds tighter than '|', so this ORs touched with (Count > 0). Because
            // '|' does not short-circuit, the count is read on every pass.
            touched = touched | buckets.SecondList.Count > 0;
        }
        return result;
    }

    /// <summary>
    /// Packs each side into one list, with the outer contour first and its holes after it. Both
    /// lists go to the list overload of imw with UnionAll, and its flag is passed back to the
    /// caller.
    /// </summary>
    private static List<ElementBuckets> CurvesUnionHandler(Contour first, Contour second, IList<Contour> firstHoles, IList<Contour> secondHoles, out bool flag)
    {
        List<Contour> firstGroup = new List<Contour>(1 + firstHoles.Count);
        List<Contour> secondGroup = new List<Contour>(1 + secondHoles.Count);
        AddWithHoles(firstGroup, first, firstHoles, true);
        AddWithHoles(secondGroup, second, secondHoles, false);
        return LoopOperator.imw((IList<Contour>)firstGroup, (IList<Contour>)secondGroup, OperationKind.UnionAll, out flag);
    }

    /// <summary>
    /// Appends the outer contour and then each hole to target, in input order. When normalizeHoles
    /// is set, a hole whose ComputeArea is positive is reversed in place before it is added, so the
    /// caller's contour objects change too.
    /// </summary>
    private static void AddWithHoles(List<Contour> target, Contour outer, IList<Contour> holes, bool normalizeHoles)
    {
        target.Add(outer);
        foreach (Contour hole in holes)
        {
            if (normalizeHoles && Contour.ComputeArea(hole) > 0d)
                Contour.ReverseOrientation(hole);
            target.Add(hole);
        }
    }

    /// <summary>
    /// Uses CurvesUnionHandler, which RunOperation recognises and routes through
    /// DetectRegionsFromContours. One bucket can therefore yield several regions.
    /// </summary>
    internal static Region[] UnionRegionCurves(Region region, ICurve[] curves, Dictionary<int, EntityRecord> entityMap, out ICurve[] firstCurves, out ICurve[] secondCurves, out bool flag)
    {
        return RunOnCurves(region, curves, out firstCurves, out secondCurves, CurvesUnionHandler, entityMap, out flag);
    }

    /// <summary>
    /// Starts from the union of the two outer contours. Each returned bucket holds one outer loop
    /// in FirstList and its holes in SecondList, which is how RunOperation orders contours when it
    /// builds a Region. flag is always set to true.
    /// </summary>
    private static List<ElementBuckets> IntersectHandler(Contour first, Contour second, IList<Contour> firstHoles, IList<Contour> secondHoles, out bool flag)
    {
        flag = true;
        List<ElementBuckets> result = new List<ElementBuckets>();
        ElementBuckets union = LoopOperator.imw(first, second, OperationKind.Union);
        List<Contour> outers = new List<Contour>(union.FirstList);

        // If the union of the outers splits into more than one loop, neither region's area is
        // touched. Both inputs come back unchanged as two buckets, each keeping its own holes.
        if (outers.Count > 1)
        {
            ElementBuckets firstBucket = new ElementBuckets();
            firstBucket.FirstList.Add(first);
            firstBucket.SecondList.AddRange(firstHoles);
            result.Add(firstBucket);

            ElementBuckets secondBucket = new ElementBuckets();
            secondBucket.FirstList.Add(second);
            secondBucket.SecondList.AddRange(secondHoles);
            result.Add(secondBucket);

            return result;
        }

        List<Contour> unionHoles = new List<Contour>(union.SecondList);
        bool touched;
        // The first region's holes are cut by the second outer. If any of those cuts reports
        // SecondList entries, the second region is also emitted whole as an extra bucket. The next
        // block does the same with the roles swapped.
        List<Contour> holes = SubtractFromEach(firstHoles, second, out touched);
        if (touched)
        {
            ElementBuckets bucket = new ElementBuckets();
            bucket.FirstList.Add(second);
            bucket.SecondList.AddRange(secondHoles);
            result.Add(bucket);
        }

        holes.AddRange(SubtractFromEach(secondHoles, first, out touched));
        if (touched)
        {
            ElementBuckets bucket = new ElementBuckets();
            bucket.FirstList.Add(first);
            bucket.SecondList.AddRange(firstHoles);
            result.Add(bucket);
        }

        // After the early return, outers holds at most one loop, so this loop runs once or not at
        // all. Its bucket takes the trimmed holes, the overlaps of every first-hole/second-hole
        // pair, and the union's own SecondList loops.
        for (int i = 0; i < outers.Count; i++)
        {
            Contour outer = outers[i];
            ElementBuckets bucket = new ElementBuckets();
            List<Contour> common = new List<Contour>();
            for (int j = 0; j < firstHoles.Count; j++)
            {
                Contour firstHole = firstHoles[j];
                for (int k = 0; k < secondHoles.Count; k++)
                {
                    List<Contour> overlap = LoopOperator.imw(firstHole, secondHoles[k], OperationKind.Intersection).FirstList;
                    if (overlap.Count > 0)
                        common.AddRange(overlap);
                }
            }
            bucket.SecondList.AddRange(holes);
            bucket.SecondList.AddRange(common);
            bucket.SecondList.AddRange(unionHoles);
            bucket.FirstList.Add(outer);
            result.Add(bucket);
        }

        return result;
    }

    /// <summary>
    /// Combines two regions lying on the same plane.
    /// </summary>
    public static Region[] IntersectRegions(Region first, Region second, double tolerance, out ICurve[] firstCurves, out ICurve[] secondCurves)
    {
        return RunOnRegions(first, second, out firstCurves, out secondCurves, IntersectHandler, tolerance, null);
    }

    /// <summary>
    /// Collects the FirstList of imw with Intersection between the outer contour and each hole, in
    /// hole order. DifferenceHandler uses these pieces as loops that start out flagged.
    /// </summary>
    private static IEnumerable<Contour> IntersectWithHoles(Contour outer, IList<Contour> holes)
    {
        List<Contour> result = new List<Contour>();
        foreach (Contour hole in holes)
            result.AddRange(LoopOperator.imw(outer, hole, OperationKind.Intersection).FirstList);
        return result;
    }

    /// <summary>
    /// Merges holes into the outer contour and into each other, then removes loops that another
    /// merged loop reports via Difference.SecondList. Removed loops are added to collected, which
    /// is the caller's loop list, and are flagged true in flags. The return value is the surviving
    /// merged loops followed by holes that merged with nothing.
    /// </summary>
    private static IList<Contour> MergeHoles(Contour outer, IList<Contour> holes, List<Contour> collected, Dictionary<Contour, bool> flags)
    {
        List<Contour> merged = new List<Contour>();
        merged.Add(outer);
        IList<Contour> untouched = new List<Contour>();

        // A hole whose Union with an entry gives exactly one loop replaces that entry. The union
        // is appended at the end, and count shrinks so the appended loop is not compared again in
        // this pass. A hole may join several entries in turn.
        for (int i = 0; i < holes.Count; i++)
        {
            Contour hole = holes[i];
            bool joined = false;
            for (int count = merged.Count, j = 0; j < count; j++)
            {
                IList<Contour> union = LoopOperator.imw(hole, merged[j], OperationKind.Union).FirstList;
                if (union.Count == 1)
                {
                    joined = true;
                    merged.RemoveAt(j);
                    j--;
                    count--;
                    merged.AddRange(union);
                }
            }
            if (!joined)
                untouched.Add(hole);
        }

        // Compares every ordered pair. When Difference(current, other) leaves SecondList entries,
        // other leaves merged for collected. Removing an entry ahead of i shifts current down one
        // slot, so i is decremented to keep pointing at it.
        for (int i = 0; i < merged.Count; i++)
        {
            Contour current = merged[i];
            for (int j = 0; j < merged.Count; j++)
            {
                if (i != j)
                {
                    Contour other = merged[j];
                    if (LoopOperator.imw(current, other, OperationKind.Difference).SecondList.Count > 0)
                    {
                        flags[other] = true;
                        collected.Add(other);
                        merged.RemoveAt(j);
                        j--;
                        if (i > j)
                            i--;
                    }
                }
            }
        }

        merged.AddRange(untouched);
        return merged;
    }

    /// <summary>
    /// Cuts loops[index] by the holes, walking from the last hole towards the first. The list is
    /// changed in place: the first piece replaces the loop and any further pieces are appended.
    /// Returns the holes that Difference reports via SecondList against the final loop; the caller
    /// stores them as that loop's hole contours.
    /// </summary>
    private static List<Contour> CutByHoles(List<Contour> loops, int index, IList<Contour> holes, Dictionary<Contour, bool> flags, Dictionary<int, int> startIndices, out bool removed)
    {
        removed = false;
        List<Contour> inside = new List<Contour>();
        int start;
        // Appended pieces record where scanning should resume. For example, with four holes, a
        // split at hole 2 into three pieces appends two loops whose start index is 1, so they skip
        // holes 3 and 2, which were already applied.
        if (!startIndices.TryGetValue(index, out start))
            start = holes.Count - 1;

        for (int i = start; i >= 0; i--)
        {
            Contour hole = holes[i];
            if (LoopOperator.imw(loops[index], hole, OperationKind.Intersection).FirstList.Count > 0)
            {
                List<Contour> pieces = LoopOperator.imw(loops[index], hole, OperationKind.Difference).FirstList;
                foreach (Contour piece in pieces)
                {
                    bool flag;
                    // Each piece inherits the flag of the loop it came from. A loop with no entry
                    // yields false, because TryGetValue writes false before the '&'.
                    flags[piece] = flags.TryGetValue(loops[index], out flag) & flag;
                }

                if (pieces.Count > 0)
                {
                    loops[index] = pieces[0];
                    int next = loops.Count;
                    int resume = i - 1;
                    for (int j = 1; j < pieces.Count; j++)
                    {
                        loops.Add(pieces[j]);
                        startIndices[next] = resume;
                        next++;
                    }
                }
                else
                {
                    // Nothing is left after this hole, so the loop is dropped and the caller must
                    // step its index back. The remaining holes are not examined.
                    loops.RemoveAt(index);
                    removed = true;
                    return inside;
                }
            }
        }

        // Runs on the loop as it stands after all cuts, testing every hole, not only those from
        // start down.
        for (int i = holes.Count - 1; i >= 0; i--)
        {
            Contour hole = holes[i];
            if (LoopOperator.imw(loops[index], hole, OperationKind.Difference).SecondList.Count > 0)
                inside.Add(hole);
        }

        return inside;
    }

    /// <summary>
    /// Builds the loops that survive subtracting the second region from the first. These are the
    /// first outer minus the second outer, plus the parts of the first outer that fall inside the
    /// second region's holes. When the difference reports SecondList entries, the first region's
    /// holes are merged with the second outer through MergeHoles. flag is always set to true.
    /// </summary>
    private static List<ElementBuckets> DifferenceHandler(Contour first, Contour second, IList<Contour> firstHoles, IList<Contour> secondHoles, out bool flag)
    {
        flag = true;
        List<ElementBuckets> result = new List<ElementBuckets>();
        List<Contour> loops = new List<Contour>();
        // Loops taken from inside the second region's holes are flagged true, so they are later
        // cut only by the first region's own holes.
        loops.AddRange(IntersectWithHoles(first, secondHoles));

        Dictionary<Contour, bool> flags = new Dictionary<Contour, bool>(loops.Count);
        foreach (Contour loop in loops)
            flags[loop] = true;

        IList<Contour> holes = firstHoles;
        ElementBuckets difference = LoopOperator.imw(first, second, OperationKind.Difference);
        loops.AddRange(difference.FirstList);
        if (difference.SecondList.Count > 0)
            holes = MergeHoles(second, firstHoles, loops, flags);

        // loops.Count is read on every pass because CutByHoles appends split pieces, and those
        // pieces are processed in later passes. A fresh start-index map is created per call, so
        // appended pieces are tested against every hole again.
        for (int i = 0; i < loops.Count; i++)
        {
            ElementBuckets bucket = new ElementBuckets();
            bool fromHole, removed;
            List<Contour> inside;
            if (flags.TryGetValue(loops[i], out fromHole) & fromHole)
                inside = CutByHoles(loops, i, firstHoles, flags, new Dictionary<int, int>(), out removed);
            else
                inside = CutByHoles(loops, i, holes, flags, new Dictionary<int, int>(), out removed);

            // The loop at i was removed, so the next loop now sits at i. Stepping back keeps it
            // from being skipped.
            if (removed)
            {
                i--;
            }
            else
            {
                bucket.SecondList.AddRange(inside);
                bucket.FirstList.Add(loops[i]);
                result.Add(bucket);
            }
        }

        return result;
    }

    /// <summary>
    /// Subtracts the second region from the first one.
    /// </summary>
    public static Region[] DifferenceRegions(Region first, Region second, double tolerance, out ICurve[] firstCurves, out ICurve[] secondCurves)
    {
        return RunOnRegions(first, second, out firstCurves, out secondCurves, DifferenceHandler, tolerance, null);
    }

    /// <summary>
    /// Starts from the intersection of the two outer contours and cuts it by the holes of both
    /// regions after overlapping holes are merged. Loops split out during the merging are emitted
    /// as hole-free buckets. flag is always set to true.
    /// </summary>
    private static List<ElementBuckets> XorHandler(Contour first, Contour second, IList<Contour> firstHoles, IList<Contour> secondHoles, out bool flag)
    {
        flag = true;
        List<ElementBuckets> result = new List<ElementBuckets>();
        List<Contour> loops = new List<Contour>(LoopOperator.imw(first, second, OperationKind.Intersection).FirstList);
        List<Contour> holes = new List<Contour>(firstHoles);
        holes.AddRange(secondHoles);

        // For every pair of holes that intersect, their union replaces them. j walks downwards so
        // removing holes[j] leaves lower, unvisited indices in place.
        for (int i = 0; i < holes.Count; i++)
        {
            Contour current = holes[i];
            for (int j = holes.Count - 1; j >= 0; j--)
            {
                if (i != j)
                {
                    Contour other = holes[j];
                    if (LoopOperator.imw(current, other, OperationKind.Intersection).FirstList.Count > 0)
                    {
                        IList<Contour> union = LoopOperator.imw(current, other, OperationKind.Union).FirstList;
                        // A union loop that Difference against another union loop reports via
                        // SecondList becomes its own bucket with no holes and leaves the union.
                        // The break restarts the scan for the next k, since k was stepped back
                        // after the removal.
                        for (int k = 0; k < union.Count; k++)
                        {
                            for (int m = 0; m < union.Count; m++)
                            {
                                if (k != m && LoopOperator.imw(union[m], union[k], OperationKind.Difference).SecondList.Count > 0)
                                {
                                    ElementBuckets island = new ElementBuckets();
                                    island.FirstList.Add(union[k]);
                                    result.Add(island);
                                    union.RemoveAt(k);
                                    k--;
                                    break;
                                }
                            }
                        }

                        // The first remaining loop takes the place of hole i and becomes current
                        // for the next comparisons. A second loop takes slot j, and any more are
                        // appended. With a single loop, hole j is removed, and i shifts down when
                        // it lay above j.
                        holes[i] = current = union[0];
                        if (union.Count > 1)
                        {
                            holes[j] = union[1];
                            for (int n = 2; n < union.Count; n++)
                                holes.Add(union[n]);
                        }
                        else
                        {
                            if (i > j)
                                i--;
                            holes.RemoveAt(j);
                        }
                    }
                }
            }
        }

        // Unlike DifferenceHandler, one map is shared across all loops, so pieces appended by
        // CutByHoles resume from the hole after the one that split them.
        Dictionary<int, int> startIndices = new Dictionary<int, int>();
        for (int i = 0; i < loops.Count; i++)
        {
            bool removed;
            List<Contour> inside = CutByHoles(loops, i, holes, new Dictionary<Contour, bool>(), startIndices, out removed);
            if (removed)
            {
                i--;
            }
            else
            {
                ElementBuckets bucket = new ElementBuckets();
                bucket.SecondList.AddRange(inside);
                bucket.FirstList.Add(loops[i]);
                result.Add(bucket);
            }
        }

        return result;
    }

    /// <summary>
    /// Computes the exclusive or of two regions lying on the same plane.
    /// </summary>
    public static Region[] XorRegions(Region first, Region second, double tolerance, out ICurve[] firstCurves, out ICurve[] secondCurves)
    {
        return RunOnRegions(first, second, out firstCurves, out secondCurves, XorHandler, tolerance, null);
    }

    #endregion

    #region Operation plumbing

    /// <summary>
    /// Reverses every contour after the first in place when the entity is a Region; other entities
    /// are left alone. Index 0 is the contour the handlers treat as the outer one.
    /// </summary>
    private static void ReverseInnerContours(Entity entity)
    {
        Region region = entity as Region;
        if (region != null)
        {
            for (int i = 1; i < region.ContourList.Count; i++)
                region.ContourList[i].Reverse();
        }
    }

    /// <summary>
    /// Clones each curve before transforming it, so the caller's curves keep their position.
    /// </summary>
    private static ICurve[] CloneTransformed(ICurve[] curves, Transformation transformation)
    {
        return curves.Select(curve =>
        {
            ICurve copy = (ICurve)curve.Clone();
            ((Entity)copy).TransformBy(transformation);
            return copy;
        }).ToArray();
    }

    /// <summary>
    /// Gets the loops and the transformation from source, runs the handler with index 0 of each
    /// side as the outer and the rest as holes, and turns each bucket into a region. The
    /// transformation is then inverted and applied to the regions, mapping them back from XY to the
    /// source plane and original scale. This requires each side to supply at least one loop.
    /// </summary>
    private static Region[] RunOperation(ContourPairSource source, out ICurve[] firstCurves, out ICurve[] secondCurves, ContourOperationHandler handler, Dictionary<int, EntityRecord> entityMap, out bool flag)
    {
        List<ICurve> firstList = new List<ICurve>();
        List<ICurve> secondList = new List<ICurve>();
        Contour[] firstLoops, secondLoops;
        Transformation transformation;
        Plane plane;
        source(out firstLoops, out secondLoops, out transformation, out plane);

        List<ElementBuckets> buckets = handler(firstLoops[0], secondLoops[0], firstLoops.Skip(1).ToArray(), secondLoops.Skip(1).ToArray(), out flag);

        List<Region> regions = new List<Region>();
        foreach (ElementBuckets bucket in buckets)
        {
            ICurve[] curves = ToCurves(bucket.FirstList, entityMap);
            ICurve[] holes = ToCurves(bucket.SecondList, entityMap);
            // The FirstList curves go first and the SecondList curves follow, so the outer loop is
            // the first contour passed to the Region constructor. Buckets that yield no curves are
            // skipped.
            int count = curves.Length;
            Array.Resize(ref curves, curves.Length + holes.Length);
            Array.Copy(holes, 0, curves, count, holes.Length);

            if (curves.Length != 0)
            {
                // Delegate equality compares target and method, so this is true only when the
                // handler is CurvesUnionHandler. Only that path can split one bucket into several
                // regions.
                if (handler == new ContourOperationHandler(CurvesUnionHandler))
                    regions.AddRange(Utility.DetectRegionsFromContours((IList<ICurve>)curves, Plane.XY));
                else
                    regions.Add(new Region((IList<ICurve>)curves, Plane.XY));
            }
        }

        // The regions were built on Plane.XY in aligned coordinates. The inverse of the same
        // transformation brings them back to where the inputs were.
        transformation.Invert();
        firstList.ForEach(curve => ((Entity)curve).TransformBy(transformation));
        secondList.ForEach(curve => ((Entity)curve).TransformBy(transformation));
        firstCurves = firstList.ToArray();
        secondCurves = secondList.ToArray();
        regions.ForEach(region => region.TransformBy(transformation));
        return regions.ToArray();
    }

    /// <summary>
    /// Grows a bounding box around each side's curves and measures the diagonal of the box where
    /// the two overlap. A small but non-negligible overlap is scaled up; otherwise the identity is
    /// returned.
    /// </summary>
    private static Transformation ComputeScaling(IList<ICurve> first, IList<ICurve> second)
    {
        Point3D firstMin = Point3D.MaxValue;
        Point3D firstMax = Point3D.MinValue;
        foreach (ICurve curve in first)
        {
            Point3D boxMin, boxMax;
            curve.GetApproximatedBoundingBox(out boxMin, out boxMax);
            Utility.UpdateMinMaxQuick(boxMin, firstMin, firstMax);
            Utility.UpdateMinMaxQuick(boxMax, firstMin, firstMax);
        }

        Point3D secondMin = Point3D.MaxValue;
        Point3D secondMax = Point3D.MinValue;
        foreach (ICurve curve in second)
        {
            Point3D boxMin, boxMax;
            curve.GetApproximatedBoundingBox(out boxMin, out boxMax);
            Utility.UpdateMinMaxQuick(boxMin, secondMin, secondMax);
            Utility.UpdateMinMaxQuick(boxMax, secondMin, secondMax);
        }

        Point3D intersectionMin, intersectionMax;
        double diagonal = Utility.IntersectionBox(firstMin, firstMax, secondMin, secondMax, out intersectionMin, out intersectionMax).Diagonal;
        // The factor makes the overlap diagonal exactly 10. For example, a diagonal of 2 gives
        // Scaling(5), and a diagonal of 0.5 gives Scaling(20). Diagonals of 10 or more, or at or
        // below CosineTolerance, are left unscaled.
        if (diagonal > Utility.CosineTolerance && diagonal < 10d)
            return new Scaling(10d / diagonal);

        return new Identity();
    }

    private static Region[] RunOnRegions(Region first, Entity second, out ICurve[] firstCurves, out ICurve[] secondCurves, ContourOperationHandler handler, double tolerance, Dictionary<int, EntityRecord> entityMap)
    {
        // This lambda runs when RunOperation invokes source, not here. It works on clones, so
        // first and second are not changed.
        ContourPairSource source = (out Contour[] firstLoops, out Contour[] secondLoops, out Transformation alignment, out Plane basePlane) =>
        {
            basePlane = GetPlane(first);
            alignment = new Align3D(basePlane, Plane.XY);
            Region regionCopy = (Region)first.Clone();
            Entity otherCopy = (Entity)second.Clone();
            List<ICurve> regionContours = regionCopy.ContourList;
            List<ICurve> otherContours;
            // A non-Region second entity is treated as a region with a single contour and no
            // holes. The cast to ICurve expects it to be a curve.
            if (!(otherCopy is Region))
            {
                otherContours = new List<ICurve>();
                otherContours.Add((ICurve)otherCopy);
            }
            else
            {
                otherContours = ((Region)otherCopy).ContourList;
            }

            // The scaling is measured on the clones before they are moved. Because it is a uniform
            // scale, the factor does not depend on where the geometry sits.
            alignment = ComputeScaling(regionContours, otherContours) * alignment;
            regionCopy.TransformBy(alignment);
            otherCopy.TransformBy(alignment);
            ReverseInnerContours(regionCopy);
            ReverseInnerContours(otherCopy);
            // These lists are the clones' own contour lists. They are read after the transform and
            // the hole reversal, so the loops come from aligned geometry.
            firstLoops = regionContours.Select(curve => ToContourLoop(curve, entityMap)).ToArray();
            secondLoops = otherContours.Select(curve => ToContourLoop(curve, entityMap)).ToArray();
        };

        bool flag;
        return RunOperation(source, out firstCurves, out secondCurves, handler, entityMap, out flag);
    }

    /// <summary>
    /// Same flow as RunOnRegions, except the second side is a loose set of curves and the region's
    /// inner contours are not reversed.
    /// </summary>
    private static Region[] RunOnCurves(Region region, ICurve[] curves, out ICurve[] firstCurves, out ICurve[] secondCurves, ContourOperationHandler handler, Dictionary<int, EntityRecord> entityMap, out bool flag)
    {
        ContourPairSource source = (out Contour[] firstLoops, out Contour[] secondLoops, out Transformation alignment, out Plane basePlane) =>
        {
            basePlane = GetPlane(region);
            alignment = new Align3D(basePlane, Plane.XY);
            alignment = ComputeScaling(region.contourList, curves) * alignment;
            ICurve[] regionCurves = CloneTransformed(region.ContourList.ToArray(), alignment);
            ICurve[] otherCurves = CloneTransformed(curves, alignment);
            firstLoops = regionCurves.Select(curve => ToContourLoop(curve, entityMap)).ToArray();
            secondLoops = otherCurves.Select(curve => ToContourLoop(curve, entityMap)).ToArray();
        };

        return RunOperation(source, out firstCurves, out secondCurves, handler, entityMap, out flag);
    }

    /// <summary>
    /// Each closed loop becomes one CompositeCurve; closed loops that produce no curves are
    /// dropped. Curves from open loops are pooled and chained with GetConnectedCurves at 0.01, and
    /// the chains are placed after the closed curves.
    /// </summary>
    private static ICurve[] ToCurves(List<Contour> loops, Dictionary<int, EntityRecord> entityMap)
    {
        List<ICurve> closed = new List<ICurve>();
        List<ICurve> open = new List<ICurve>();
        foreach (Contour loop in loops)
        {
            ICurve[] curves = ExtractCurves(loop, entityMap, false, true, false);
            if (loop.GetClosed())
            {
                if (curves != null && curves.Length != 0)
                    closed.Add(new CompositeCurve(curves));
            }
            else
            {
                open.AddRange(curves);
            }
        }

        if (open.Count > 0)
            closed.AddRange(Utility.GetConnectedCurves(open, 0.01));

        return closed.ToArray();
    }

    #endregion

    #region Offset

    /// <summary>
    /// Offsets a planar curve.
    /// </summary>
    public static ICurve[] OffsetContours(ICurve curve, double offset, bool isClosed)
    {
        return Offset(curve, null, offset, isClosed, null, 0.1);
    }

    /// <summary>
    /// Offsets a planar curve along the given direction.
    /// </summary>
    public static ICurve[] OffsetContours(ICurve curve, double offset, Vector3D direction, double tolerance, bool isClosed)
    {
        return Offset(curve, null, offset, isClosed, direction, tolerance);
    }

    /// <summary>
    /// Offsets the contours of a region.
    /// </summary>
    public static Region[] OffsetContours(Region region, double offset, bool isClosed)
    {
        return OffsetContours(region, offset, (Vector3D)null, isClosed);
    }

    /// <summary>
    /// Offsets the contours of a region along the given direction.
    /// </summary>
    public static Region[] OffsetContours(Region region, double offset, Vector3D direction, bool isClosed)
    {
        return OffsetContours(region, offset, direction, 0.1, isClosed);
    }

    /// <summary>
    /// Offsets the contours of a region along the given direction.
    /// </summary>
    public static Region[] OffsetContours(Region region, double offset, Vector3D direction, double tolerance, bool isClosed)
    {
        // Contours for which Utility.aobz returns true with the region's plane are offset as the
        // other contours, and the rest as the main contours. Passing region.Plane skips the
        // planarity search inside Offset.
        List<ICurve> contours = new List<ICurve>(region.ContourList.Count);
        List<ICurve> holes = new List<ICurve>(region.ContourList.Count);
        foreach (ICurve contour in region.ContourList)
        {
            if (Utility.aobz(contour, region.Plane))
                holes.Add(contour);
            else
                contours.Add(contour);
        }

        Plane plane;
        ICurve[] offsetCurves = Offset(contours, holes, offset, isClosed, direction, tolerance, region.Plane, out plane);
        if (offsetCurves != null)
            return Utility.DetectRegionsFromContours((IList<ICurve>)offsetCurves, 0.1, plane, false);

        return new Region[0];
    }

    /// <summary>
    /// Repeatedly offsets a curve inwards until nothing is left.
    /// </summary>
    public static ICurve[] OffsetCurves(ICurve curve, double offset, bool isClosed)
    {
        return OffsetRepeatedly(curve, null, offset, isClosed, null);
    }

    /// <summary>
    /// Repeatedly offsets a curve inwards until nothing is left.
    /// </summary>
    public static ICurve[] OffsetCurves(ICurve curve, double offset, Vector3D direction, bool isClosed)
    {
        return OffsetRepeatedly(curve, null, offset, isClosed, direction);
    }

    /// <summary>
    /// Repeatedly offsets a curve inwards until nothing is left.
    /// </summary>
    public static ICurve[] OffsetCurves(ICurve curve, double offset, Vector3D direction, double tolerance, bool isClosed)
    {
        return OffsetRepeatedly(curve, null, offset, isClosed, direction, tolerance);
    }

    /// <summary>
    /// Repeatedly offsets the contours of a region inwards until nothing is left.
    /// </summary>
    public static ICurve[] OffsetCurves(Region region, double offset, Vector3D direction, bool isClosed)
    {
        return OffsetRepeatedly(region.ContourList[0], region.ContourList.Skip(1).ToArray(), offset, isClosed, direction);
    }

    /// <summary>
    /// Repeatedly offsets the contours of a region inwards until nothing is left.
    /// </summary>
    public static ICurve[] OffsetCurves(Region region, double offset, Vector3D direction, double tolerance, bool isClosed)
    {
        return OffsetRepeatedly(region.ContourList[0], region.ContourList.Skip(1).ToArray(), offset, isClosed, direction, tolerance);
    }

    private static ICurve[] OffsetRepeatedly(ICurve curve, ICollection<ICurve> otherCurves, double offset, bool isClosed, Vector3D direction)
    {
        return OffsetRepeatedly(curve, otherCurves, offset, isClosed, direction, 0.1);
    }

    private static ICurve[] OffsetRepeatedly(ICurve curve, ICollection<ICurve> otherCurves, double offset, bool isClosed, Vector3D direction, double tolerance)
    {
        List<ICurve> result = new List<ICurve>();
        bool proceed = true;
        if (offset == 0d)
            throw new EyeshotException(StringLookup.GetString(1159850786));

        // The step is always positive whatever sign is passed, so each pass moves further the same
        // way. Each pass offsets the original by step × n rather than offsetting the previous
        // result. The loop ends once a pass yields nothing of positive length.
        if (offset < 0d)
            offset *= -1d;

        int step = 0;
        while (proceed)
        {
            step++;
            ICurve[] curves = Offset(curve, otherCurves, offset * step, isClosed, direction, tolerance);
            if (curves != null && curves.Length != 0)
            {
                // valid is lazy, so the length filter runs once for Any and again for AddRange.
                IEnumerable<ICurve> valid = curves.Where(c => c.Length() > 0d);
                if (valid.Any())
                    result.AddRange(valid);
                else
                    proceed = false;
            }
            else
            {
                proceed = false;
            }
        }

        return result.ToArray();
    }

    private static ICurve[] Offset(ICurve curve, ICollection<ICurve> otherCurves, double offset, bool isClosed, Vector3D direction, double tolerance)
    {
        Plane plane;
        return Offset(curve, otherCurves, offset, isClosed, direction, tolerance, out plane);
    }

    private static ICurve[] Offset(ICurve curve, ICollection<ICurve> otherCurves, double offset, bool isClosed, Vector3D direction, double tolerance, out Plane plane)
    {
        return Offset(new ICurve[] { curve }, otherCurves, offset, isClosed, direction, tolerance, null, out plane);
    }

    /// <summary>
    /// Finds the working plane, then offsets either in the plane through the contour solver or out
    /// of plane per curve. The result is null when the planar path produces no curves. A single
    /// straight curve with no other contours takes its plane from its start point and the
    /// direction, since one line does not define a plane.
    /// </summary>
    private static ICurve[] Offset(ICollection<ICurve> contours, ICollection<ICurve> otherContours, double offset, bool isClosed, Vector3D direction, double tolerance, Plane plane, out Plane resultPlane)
    {
        direction = direction != null ? (Vector3D)direction.Clone() : null;
        bool contoursPlanar = false;
        bool othersPlanar = true;
        bool outOfPlane = false;
        ICurve[] result = null;

        if (plane == null)
        {
            ICurve firstCurve;
            if (contours != null && contours.Count > 0)
                firstCurve = contours.First();
            else if (otherContours != null && otherContours.Count > 0)
                firstCurve = otherContours.First();
            else
                throw new EyeshotException(StringLookup.GetString(1159850832));

            resultPlane = null;
            Segment3D segment;
            // The line is tested against the plane through its start point with the given
            // direction as normal. If it does not lie in that plane, it falls back to IsPlanar.
            if (contours != null && contours.Count == 1 && (otherContours == null || otherContours.Count == 0) && firstCurve.IsLinear(tolerance, out segment))
            {
                Plane linePlane = new Plane(firstCurve.StartPoint, direction);
                if (firstCurve.IsInPlane(linePlane, tolerance))
                {
                    contoursPlanar = true;
                    resultPlane = linePlane;
                }
                else
                {
                    contoursPlanar = firstCurve.IsPlanar(tolerance, out resultPlane);
                }
            }
            else
            {
                // Every curve must be planar. resultPlane comes from the last contour's IsPlanar
                // call, and from the last other contour only when no contour set it.
                contoursPlanar = true;
                othersPlanar = true;
                if (contours != null)
                {
                    foreach (ICurve contour in contours)
                        contoursPlanar &= contour.IsPlanar(tolerance, out resultPlane);
                }
                if (otherContours != null)
                {
                    Plane otherPlane = null;
                    foreach (ICurve other in otherContours)
                        othersPlanar &= other.IsPlanar(tolerance, out otherPlane);
                    if (resultPlane == null)
                        resultPlane = otherPlane;
                }
            }
        }
        else
        {
            resultPlane = plane;
            contoursPlanar = true;
            othersPlanar = true;
        }

        if (contoursPlanar & othersPlanar)
        {
            Vector3D normal = (Vector3D)resultPlane.AxisZ.Clone();
            normal.Normalize();
            // A direction opposite the plane normal flips the sign of the offset. For example, an
            // offset of 2 along -Z on an XY-plane contour becomes -2. Any direction that is not
            // parallel to the normal sends the curves to OffsetNonPlanar.
            if (direction != null)
            {
                direction.Normalize();
                if (Vector3D.AreOpposite(direction, normal))
                    offset *= -1d;
                else if (Vector3D.AreOrthogonal(direction, normal))
                    outOfPlane = true;
                else if (!Vector3D.AreParallel(direction, normal))
                    outOfPlane = true;
            }

            if (outOfPlane)
            {
                result = OffsetNonPlanar(contours, otherContours, offset, direction, tolerance);
            }
            else
            {
                Align3D alignment = new Align3D(resultPlane, Plane.XY);
                // The sign of the offset decides which graph list each side goes into and whether
                // the loops are reversed. The main contours and the other contours always go into
                // opposite lists.
                bool inward = offset > 0d;
                ContourGraph graph = new ContourGraph();

                if (contours != null)
                {
                    foreach (ICurve contour in contours)
                    {
                        Entity copy = (Entity)((Entity)contour).Clone();
                        copy.TransformBy(alignment);
                        Contour loop = ToContourLoop((ICurve)copy, null);
                        if (inward)
                        {
                            Contour.ReverseOrientation(loop);
                            graph.pdh.Add(new SegmentRecord2(0u, loop, Contour.BuildRegions(loop)));
                        }
                        else
                        {
                            graph.pdg.Add(new SegmentRecord2(0u, loop, Contour.BuildRegions(loop)));
                        }
                    }
                }

                if (otherContours != null)
                {
                    foreach (ICurve other in otherContours)
                    {
                        Entity copy = (Entity)((Entity)other).Clone();
                        copy.TransformBy(alignment);
                        Contour loop = ToContourLoop((ICurve)copy, null);
                        if (inward)
                        {
                            Contour.ReverseOrientation(loop);
                            graph.pdg.Add(new SegmentRecord2(0u, loop, Contour.BuildRegions(loop)));
                        }
                        else
                        {
                            graph.pdh.Add(new SegmentRecord2(0u, loop, Contour.BuildRegions(loop)));
                        }
                    }
                }

                ContourSolver solver = new ContourSolver(isClosed);
                ContourGraph solved = solver.ymw(graph, offset);
                List<ICurve> curves = new List<ICurve>();
                // For an inward offset the loops were reversed on entry, so CollectCurves reverses
                // the solver output back before turning it into curves.
                CollectCurves(solved.pdg, curves, resultPlane, inward);
                CollectCurves(solved.pdh, curves, resultPlane, inward);

                alignment.Invert();
                foreach (ICurve curve in curves)
                    ((Entity)curve).TransformBy(alignment);

                // The curves are chained at the caller's tolerance, and chains not longer than
                // that tolerance are dropped. If no curves came back, result stays null.
                if (curves.Count > 0)
                    result = Utility.GetConnectedCurves(curves, tolerance).Where(c => c.Length() > tolerance).ToArray();
            }
        }
        else
        {
            result = OffsetNonPlanar(contours, otherContours, offset, direction, tolerance);
        }

        return result;
    }

    /// <summary>
    /// Used for non-planar input or a direction not parallel to the plane normal, so a direction is
    /// required. Each curve's NURBS form is offset on its own, with the main contours first and the
    /// others after them.
    /// </summary>
    private static ICurve[] OffsetNonPlanar(ICollection<ICurve> contours, ICollection<ICurve> otherContours, double offset, Vector3D direction, double tolerance)
    {
        if (direction == null)
            throw new EyeshotException(StringLookup.GetString(1159850922));

        int contoursCount = contours != null ? contours.Count : 0;
        int othersCount = otherContours != null ? otherContours.Count : 0;
        List<ICurve> result = new List<ICurve>(contoursCount + othersCount);

        for (int i = 0; i < contoursCount; i++)
            result.AddRange(contours.ElementAt(i).GetNurbsForm().Offset(offset, direction, false));

        for (int i = 0; i < othersCount; i++)
            result.AddRange(otherContours.ElementAt(i).GetNurbsForm().Offset(offset, direction, false));

        return result.ToArray();
    }

    /// <summary>
    /// When reverse is set, record.ixy is reversed in place before ExtractCurves reads it. Sources
    /// are ignored, so the output curves carry no source references.
    /// </summary>
    private static void CollectCurves(List<SegmentRecord2> records, List<ICurve> target, Plane plane, bool reverse)
    {
        foreach (SegmentRecord2 record in records)
        {
            if (reverse)
                Contour.ReverseOrientation(record.ixy);
            target.AddRange(ExtractCurves(record.ixy, null, true, true, false));
        }
    }

    /// <summary>
    /// A curve gives its own plane when it is planar within 0.1, and a Region gives its Plane. A
    /// null entity yields null. A non-planar curve or any other entity throws.
    /// </summary>
    private static Plane GetPlane(Entity entity)
    {
        ICurve curve = entity as ICurve;
        if (curve != null)
        {
            Plane plane;
            if (curve.IsPlanar(0.1, out plane))
                return plane;
        }
        else
        {
            Region region = entity as Region;
            if (region != null)
                return region.Plane;
            if (entity == null)
                return null;
        }

        throw new EyeshotException(StringLookup.GetString(1159850989));
    }

    #endregion

    #region Curve to contour conversion

    /// <summary>
    /// Converts a supported curve type into a Contour in XY. Only X and Y are read, so the curve
    /// must already be aligned to the XY plane. The entityMap is handed to the NURBS paths and to
    /// recursive calls. Unsupported types throw.
    /// </summary>
    internal static Contour ToContourLoop(ICurve curve, Dictionary<int, EntityRecord> entityMap)
    {
        Contour contour = null;

        // Arc is matched before Circle; if the Circle test came first, any Arc that is also a
        // Circle would go to FromCircle as a full circle.
        if (curve is Arc arc)
        {
            contour = FromArc(arc);
        }
        else if (curve is Circle circle)
        {
            contour = FromCircle(circle);
        }
        else if (curve is Line line)
        {
            contour = FromLine(line);
        }
        else if (curve is LinearPath path)
        {
            contour = FromLinearPath(path);
        }
        else if (curve is Curve nurbs)
        {
            contour = FromNurbsForm(nurbs, entityMap);
        }
        else if (curve is EllipticalArc ellipticalArc)
        {
            contour = FromNurbsForm(ellipticalArc, entityMap);
        }
        else if (curve is Ellipse ellipse)
        {
            contour = FromNurbsForm(ellipse, entityMap);
        }
        else if (curve is CompositeCurve composite)
        {
            // Point entities and degenerate parts are dropped before the parts are joined. A
            // composite with one remaining part is converted as that part alone.
            List<ICurve> parts = composite.CurveList.Where(c => !(c is devDept.Eyeshot.Entities.Point) && !c.IsPoint).ToList();
            if (parts.Count == 1)
            {
                contour = ToContourLoop(parts[0], entityMap);
            }
            else
            {
                ChainSegment[][] chains = new ChainSegment[parts.Count][];
                Contour last = null;
                for (int i = 0; i < parts.Count; i++)
                {
                    last = ToContourLoop(parts[i], entityMap);
                    // Each part keeps every segment except its last; the end of a part is the
                    // start of the next. Each kept segment also receives the next segment's abji
                    // value through abjj.
                    chains[i] = new ChainSegment[last.CopySegments().Count - 1];
                    for (int j = 0; j < chains[i].Length; j++)
                    {
                        chains[i][j] = last.CopySegments()[j];
                        chains[i][j].abjj(last.CopySegments()[j + 1].abji());
                    }
                }

                ChainSegment lastSegment = last.CopySegments()[last.CopySegments().Count - 1];
                // The composite counts as closed when the first segment's abjm/abjo coordinates
                // match the final segment's within Utility.aoad.
                bool closed = Math.Abs(chains[0][0].abjm() - lastSegment.abjm()) <= Utility.aoad &&
                              Math.Abs(chains[0][0].abjo() - lastSegment.abjo()) <= Utility.aoad;

                List<ChainSegment> segments = new List<ChainSegment>(chains.Length * 2);
                for (int i = 0; i < chains.Length; i++)
                    segments.AddRange(chains[i]);

                // An open chain needs the final segment as its end point. A closed chain drops the
                // last kept segment when ByteBuffer2.ura reports it matching the first one by
                // abjv.
                if (!closed)
                {
                    segments.Add(lastSegment);
                }
                else
                {
                    int lastIndex = segments.Count - 1;
                    if (ByteBuffer2.ura(segments[0].abjv(), segments[lastIndex].abjv(), AngleMath.tkn))
                        segments.RemoveAt(lastIndex);
                }

                contour = new Contour(closed, segments);
                // Each segment from index 1 on receives the previous segment's abjg value through
                // abjj. When the contour is closed, the first segment receives the last segment's.
                for (int i = 1; i < contour.CopySegments().Count; i++)
                    contour.CopySegments()[i].abjj(contour.CopySegments()[i - 1].abjg());

                if (contour.GetClosed())
                    contour.CopySegments()[0].abjj(contour.CopySegments()[contour.CopySegments().Count - 1].abjg());
            }
        }
        else
        {
            throw new Exception(StringLookup.GetString(1159850993));
        }

        return contour;
    }

    /// <summary>
    /// A closed path's final vertex is not added as a segment; the closed flag supplies the closing
    /// edge. For example, a closed square with 5 vertices gives 4 segments. Every segment records
    /// the path.
    /// </summary>
    private static Contour FromLinearPath(LinearPath path)
    {
        Contour contour = new Contour();
        contour.SetClosed(path.IsClosed);
        int count = contour.GetClosed() ? path.Vertices.Length - 1 : path.Vertices.Length;
        for (int i = 0; i < count; i++)
        {
            contour.AddSegment(path.Vertices[i].X, path.Vertices[i].Y, 0d, null, false, null, null);
            contour.CopySegments()[i].abjj(path);
            contour.CopySegments()[i].abjh(path);
            contour.CopySegments()[i].abjh(path);
            contour.CopySegments()[i].abjh(path);
        }
        return contour;
    }

    /// <summary>
    /// Two straight segments, at the start point and the end point, form an open contour. Both
    /// segments record the line.
    /// </summary>
    private static Contour FromLine(Line line)
    {
        Contour contour = new Contour();
        contour.AddSegment(line.StartPoint.X, line.StartPoint.Y, 0d, null, false, null, null);
        contour.AddSegment(line.EndPoint.X, line.EndPoint.Y, 0d, null, false, null, null);
        contour.SetClosed(false);
        contour.CopySegments()[0].abjj(line);
        contour.CopySegments()[1].abjj(line);
        contour.CopySegments()[0].abjh(line);
        contour.CopySegments()[1].abjh(line);
        return contour;
    }

    /// <summary>
    /// A closed curve becomes a single segment at its first control point that carries the whole
    /// curve. An open curve adds a second segment at its last control point. Z is dropped in both
    /// cases.
    /// </summary>
    private static Contour FromCurve(Curve curve)
    {
        Contour contour = new Contour();
        if (curve.IsClosed)
        {
            contour.AddSegment(curve.ControlPoints[0].Euclid.X, curve.ControlPoints[0].Euclid.Y, 0d, curve, false, null, null);
            contour.SetClosed(curve.IsClosed);
            contour.CopySegments()[0].abjj(curve);
            contour.CopySegments()[0].abjh(curve);
        }
        else
        {
            contour.AddSegment(curve.ControlPoints[0].Euclid.X, curve.ControlPoints[0].Euclid.Y, 0d, curve, false, null, null);
            Point4D lastPoint = curve.ControlPoints.Last();
            contour.AddSegment(lastPoint.Euclid.X, lastPoint.Euclid.Y, 0d, null, false, null, null);
            contour.SetClosed(curve.IsClosed);
            contour.CopySegments()[0].abjj(curve);
            contour.CopySegments()[1].abjj(curve);
            contour.CopySegments()[0].abjh(curve);
            contour.CopySegments()[1].abjh(curve);
        }
        return contour;
    }

    /// <summary>
    /// The circle is split at its domain midpoint into two segments, start to middle and middle
    /// back. Both carry bulge 1, or -1 when the circle's normal is opposite to +Z.
    /// </summary>
    private static Contour FromCircle(Circle circle)
    {
        Contour contour = new Contour();
        double bulge = Vector3D.AreOpposite(circle.Plane.AxisZ, Vector3D.AxisZ) ? -1 : 1;
        Interval domain = circle.Domain;
        Point3D middle = circle.PointAt(domain.Mid);
        contour.AddSegment(circle.StartPoint.X, circle.StartPoint.Y, bulge, null, false, null, null);
        contour.AddSegment(middle.X, middle.Y, bulge, null, false, null, null);
        contour.SetClosed(true);
        contour.CopySegments()[0].abjh(circle);
        contour.CopySegments()[0].abjj(circle);
        contour.CopySegments()[1].abjh(circle);
        contour.CopySegments()[1].abjj(circle);
        return contour;
    }

    /// <summary>
    /// An arc wider than π is split at its domain midpoint, and each half, at most π wide, is
    /// converted on its own. For example, a 270° arc yields two 135° halves. The result is three
    /// segments: both half-arc starts and the second half's end.
    /// </summary>
    private static Contour FromArc(Arc arc)
    {
        if (arc.AngleInRadians > Math.PI)
        {
            Interval domain = arc.Domain;
            ICurve firstHalf;
            arc.SubCurve(domain.Low, domain.Mid, out firstHalf);
            ICurve secondHalf;
            arc.SubCurve(domain.Mid, domain.High, out secondHalf);

            Contour firstLoop = ToContourLoop((Arc)firstHalf, null);
            Contour secondLoop = ToContourLoop((Arc)secondHalf, null);

            Contour split = new Contour();
            split.AddSegment(firstLoop.CopySegments()[0]);
            split.AddSegment(secondLoop.CopySegments()[0]);
            split.AddSegment(secondLoop.CopySegments()[1]);
            foreach (ChainSegment segment in split.CopySegments())
            {
                segment.abjh(arc);
                segment.abjj(arc);
            }
            return split;
        }

        ByteBuffer2 center = new ParameterSample(arc.Radius, ToVector2(arc.Center.AsVector)).Values;
        double endAngle = VectorMath2.aajz(center, ToVector2(arc.EndPoint.AsVector));
        // The bulge is the absolute tangent of a quarter of what AngleMath.tkz returns for the
        // start and end angles about the center. If that value is π/2, the bulge is tan(π/8) ≈
        // 0.414. Values below 1e-05 become 0, and the sign is negative when the arc's normal is
        // opposite to +Z.
        double bulge = Math.Abs(Math.Tan(AngleMath.tkz(VectorMath2.aajz(center, ToVector2(arc.StartPoint.AsVector)), endAngle) / 4d));
        if (bulge < 1e-05)
            bulge = 0d;
        else if (Vector3D.AreOpposite(arc.Plane.AxisZ, Plane.XY.AxisZ))
            bulge *= -1d;

        Contour contour = new Contour();
        contour.AddSegment(arc.StartPoint.X, arc.StartPoint.Y, bulge, null, false, null, null);
        contour.AddSegment(arc.EndPoint.X, arc.EndPoint.Y, 0d, null, false, null, null);
        contour.SetClosed(false);
        contour.CopySegments()[0].abjh(arc);
        contour.CopySegments()[0].abjj(arc);
        contour.CopySegments()[1].abjh(arc);
        contour.CopySegments()[1].abjj(arc);
        return contour;
    }

    private static Contour FromNurbsForm(ICurve curve, Dictionary<int, EntityRecord> entityMap)
    {
        return FromCurve(curve.GetNurbsForm());
    }

    /// <summary>
    /// Accepts a ChainSegment or a ByteBuffer2 and returns a point with Z = 0. Any other input
    /// gives null.
    /// </summary>
    internal static Point3D ToPoint3D(object value)
    {
        ChainSegment segment = value as ChainSegment;
        if (segment != null)
            return new Point3D(segment.abjm(), segment.abjo());

        ByteBuffer2 vector = value as ByteBuffer2;
        if (vector != null)
            return new Point3D(vector.uqq(), vector.uqs());

        return null;
    }

    internal static ChainSegment ToSegmentPoint(Point3D point, double bulge)
    {
        return new ChainSegment(point.X, point.Y, bulge);
    }

    internal static ByteBuffer2 ToVector2(Vector3D vector)
    {
        return new ByteBuffer2(vector.X, vector.Y);
    }

    #endregion

    #region Contour to curve conversion

    /// <summary>
    /// Walks consecutive segment pairs, turning each into a line, an arc or a copied curve, or
    /// folding it into the curve being built. Curves whose source is a TrimCurve or another type
    /// are replaced by matching pieces of that source. Returns null for an empty contour, or for a
    /// single segment whose abjx is null; otherwise returns the curves that have positive length.
    /// </summary>
    internal static ICurve[] ExtractCurves(Contour contour, Dictionary<int, EntityRecord> entityMap, bool ignoreSources, bool joinCurves, bool asLines)
    {
        List<ICurve> curves = new List<ICurve>();
        double previousBulge = 0d;
        double lastWeight = 0d;

        // '&&' binds tighter than '||', so the single-segment test applies only when Count is 1.
        if (contour.CopySegments().Count == 0 || contour.CopySegments().Count == 1 && contour[0].abjx() == null)
            return null;

        double mergeDistance = 1e-10;
        Entity current = null;
        ChainSegment previous = contour.CopySegments()[0];
        ChainSegment next = null;

        for (int i = 1; i < contour.CopySegments().Count; i++)
        {
            next = contour.CopySegments()[i];
            double distance = Point3D.DistanceSquared(ToPoint3D(previous), ToPoint3D(next));
            // Points closer than 1e-5 (squared 1e-10) are merged: previous takes over next's abjg
            // and abjx values and next is skipped. Between that and 1e-4 (squared 1e-8), the merge
            // happens only when previous is abkb 0 with a TrimCurve abjg and both share abji, and
            // then only abjg is passed on.
            if (distance < mergeDistance)
            {
                previous.abjh(next.abjg());
                previous.abjy(next.abjx());
            }
            else if (distance < 1e-08 && previous.abkb() == 0 && previous.abjg() is TrimCurve && previous.abji() == next.abji())
            {
                previous.abjh(next.abjg());
            }
            else
            {
                AppendSegment(previous, next, curves, ref current, previousBulge, ref lastWeight, asLines, entityMap != null, ignoreSources);
                previousBulge = previous.abjq();
                previous = next;
            }
        }

        // A closed contour gets its closing edge from the last segment back to the first, unless
        // the two coincide and the last is not abkb 2. If they coincide and nothing was emitted
        // yet, the pending curve alone is the result, and its absence throws.
        if (contour.GetClosed())
        {
            previous = contour.CopySegments()[contour.CopySegments().Count - 1];
            next = contour.CopySegments()[0];
            if (Point3D.DistanceSquared(ToPoint3D(previous), ToPoint3D(next)) >= mergeDistance || previous.abkb() == 2)
            {
                AppendSegment(previous, next, curves, ref current, previousBulge, ref lastWeight, asLines, entityMap != null, ignoreSources);
                ICurve source = current?.agfv()?.Item1;
                AddCurve(curves, (ICurve)current, source, ignoreSources);
            }
            else if (curves.Count == 0)
            {
                if (current == null)
                    throw new EyeshotException(StringLookup.GetString(1159850543));

                ICurve source = current.agfv()?.Item1;
                AddCurve(curves, (ICurve)current, source, ignoreSources);
            }
        }
        else if (current != null)
        {
            ICurve source = current.agfv()?.Item1;
            AddCurve(curves, (ICurve)current, source, ignoreSources);
        }

        List<ICurve> nonEmpty = curves.Where(c => c.Length() > 0d).ToList();
        ICurve[] result = new ICurve[0];
        if (nonEmpty.Count > 0)
        {
            // When exactly two curves remain and both point back to the same source through agfv,
            // a single clone of that source replaces them, keeping the trim edge data. Otherwise,
            // two curves tagged with the same LinearPath are replaced by a clone of that path.
            if (nonEmpty.Count == 2)
            {
                ICurve first = ((Entity)nonEmpty[0]).agfv()?.Item1;
                ICurve second = ((Entity)nonEmpty[1]).agfv()?.Item1;
                if (first != null && first == second)
                {
                    nonEmpty.Clear();
                    ICurve copy = (ICurve)second.Clone();
                    if (copy is TrimCurve)
                    {
                        copy.EdgeIndex = first.EdgeIndex;
                        copy.FromBooleanIntersection = first.FromBooleanIntersection;
                    }
                    nonEmpty.Add(copy);
                }
                else
                {
                    first = ((Entity)nonEmpty[0]).EntityData as ICurve;
                    second = ((Entity)nonEmpty[1]).EntityData as ICurve;
                    if (first != null && first == second && first is LinearPath)
                    {
                        nonEmpty.Clear();
                        nonEmpty.Add((ICurve)second.Clone());
                    }
                }
            }

            // EntityData is cleared on every result except the one marked with the looked-up tag
            // string, so the source references set during extraction do not leak out.
            result = new ICurve[nonEmpty.Count];
            for (int i = 0; i < nonEmpty.Count; i++)
            {
                result[i] = nonEmpty[i];
                string tag = ((Entity)result[i]).EntityData as string;
                if (tag == null || tag != StringLookup.GetString(1159850584))
                    ((Entity)result[i]).EntityData = null;
            }
        }

        return result;
    }

    /// <summary>
    /// Adds curve to the list, or replaces it with a piece of its source. A Line whose source is a
    /// TrimCurve becomes a trim over a clone of that edge. Any other curve of a different type than
    /// its source, other than an Arc, becomes the source's sub-curve between the same end points.
    /// </summary>
    private static void AddCurve(this List<ICurve> curves, ICurve curve, ICurve source, bool ignoreSources)
    {
        if (!ignoreSources && source is TrimCurve)
        {
            Line line = curve as Line;
            if (line != null)
            {
                ICurve edge = ((TrimCurve)source).Edge;
                TrimCurve trim = line.GetNurbsForm().afzo((ICurve)edge.Clone());
                trim.EdgeIndex = source.EdgeIndex;
                trim.FromBooleanIntersection = source.FromBooleanIntersection;
                trim.EntityData = source;
                curves.Add(trim);
                return;
            }
        }

        if (!ignoreSources && source != null && curve.GetType() != source.GetType() && curve.GetType() != typeof(Arc))
        {
            ICurve part = null;
            if (source.GetType() == typeof(LinearPath))
            {
                part = new LinearPath(new Point3D[] { curve.StartPoint, curve.EndPoint });
            }
            else if (!source.SubCurve(curve.StartPoint, curve.EndPoint, out part))
            {
                // The source may run the other way. The sub-curve is then taken end to start and
                // reversed to match the curve's direction, and if both attempts fail it throws.
                if (!source.SubCurve(curve.EndPoint, curve.StartPoint, out part))
                    throw new EyeshotException(StringLookup.GetString(1159850607));

                part.Reverse();
            }

            if (part == null)
                throw new EyeshotException(StringLookup.GetString(1159850625));

            ((Entity)part).EntityData = source;
            curves.Add(part);
            return;
        }

        // A curve that carries the tag string keeps it; otherwise EntityData records the source,
        // which may be null.
        Entity entity = (Entity)curve;
        if (entity.EntityData as string == StringLookup.GetString(1159850584))
            entity.EntityData = StringLookup.GetString(1159850584);
        else
            entity.EntityData = source;

        curves.Add(curve);
    }

    /// <summary>
    /// PrepareSegment first flushes the pending curve if this segment cannot extend it. Straight
    /// segments, or every segment when asLines is set, go to FromSegmentCurve if start.abjx is set
    /// and to AppendLine otherwise; the rest go to BuildArc. hasEntityMap is passed on as
    /// preferFirst.
    /// </summary>
    private static void AppendSegment(ChainSegment start, ChainSegment end, List<ICurve> curves, ref Entity current, double previousBulge, ref double lastWeight, bool asLines, bool hasEntityMap, bool ignoreSources)
    {
        bool extend;
        Point3D startPoint, endPoint, center;
        if (PrepareSegment(curves, asLines, ref current, ignoreSources, start, end, previousBulge, ref lastWeight, out extend, out startPoint, out endPoint, out center))
        {
            if (start.abjx() != null)
            {
                current = FromSegmentCurve(ref current, startPoint, endPoint, start, end, extend, hasEntityMap, curves);
                return;
            }

            current = AppendLine(ref current, startPoint, endPoint, start, end, extend, hasEntityMap, ignoreSources);
            return;
        }

        current = BuildArc(current as Arc, startPoint, endPoint, center, extend, hasEntityMap, start.abjq(), start.abju(), start, end, ignoreSources);
    }

    /// <summary>
    /// Attaches through agfw one of two candidate sources, start.abjg (first) or start.abji
    /// (second), with a flag saying whether the curve runs against it. A curve that is itself the
    /// chosen source gets null. With one candidate missing, sources ignored or preferFirst set, the
    /// choice is made without geometry and the flag is false.
    /// </summary>
    private static void AssignSource(ICurve curve, ICurve first, ICurve second, bool preferFirst, bool ignoreSources)
    {
        if (ignoreSources || first == null || second == null)
        {
            if (first != null)
            {
                ((Entity)curve).agfw(curve == first ? null : new Tuple<ICurve, bool>(first, false));
                return;
            }
            if (second != null)
                ((Entity)curve).agfw(new Tuple<ICurve, bool>(second, false));
            return;
        }

        if (preferFirst)
        {
            ((Entity)curve).agfw(curve == first ? null : new Tuple<ICurve, bool>(first, false));
            return;
        }

        // Samples at the domain midpoint and 0.1% of the domain length either side. For example, a
        // domain of [0, 10] samples 4.99, 5 and 5.01.
        double step = curve.Domain.Length * 0.001;
        Point3D[] points = new Point3D[3];
        Vector3D[] tangents = new Vector3D[3];
        double mid = curve.Domain.Mid;

        Curve nurbs = curve as Curve;
        if (nurbs != null)
        {
            nurbs.EvaluateTangent(mid, out points[0], out tangents[0]);
            nurbs.EvaluateTangent(mid - step, out points[1], out tangents[1]);
            nurbs.EvaluateTangent(mid + step, out points[2], out tangents[2]);
        }
        else
        {
            points[0] = curve.PointAt(mid);
            points[1] = curve.PointAt(mid - step);
            points[2] = curve.PointAt(mid + step);
            tangents[0] = curve.TangentAt(mid);
            tangents[1] = curve.TangentAt(mid - step);
            tangents[2] = curve.TangentAt(mid + step);
        }

        double[] firstParams = Enumerable.Repeat(double.NaN, 3).ToArray();
        double[] secondParams = Enumerable.Repeat(double.NaN, 3).ToArray();
        first.Project(points[0], out firstParams[0]);
        second.Project(points[0], out secondParams[0]);

        // A candidate whose projection of the midpoint falls outside its own domain (tolerance
        // 1e-8) is rejected in favour of the other. When both fit, the nearer projection wins, and
        // ties within 1e-8 go to first.
        bool reversed;
        if (!first.Domain.Includes(firstParams[0], 1e-08))
        {
            reversed = IsReversed(second, points, tangents, secondParams);
            ((Entity)curve).agfw(curve == second ? null : new Tuple<ICurve, bool>(second, reversed));
            return;
        }

        if (!second.Domain.Includes(secondParams[0], 1e-08))
        {
            reversed = IsReversed(first, points, tangents, firstParams);
            ((Entity)curve).agfw(curve == first ? null : new Tuple<ICurve, bool>(first, reversed));
            return;
        }

        double firstDistance = Point3D.DistanceSquared(first.PointAt(firstParams[0]), points[0]);
        double secondDistance = Point3D.DistanceSquared(second.PointAt(secondParams[0]), points[0]);
        if (firstDistance <= secondDistance || Math.Abs(firstDistance - secondDistance) < 1e-08)
        {
            reversed = IsReversed(first, points, tangents, firstParams);
            ((Entity)curve).agfw(curve == first ? null : new Tuple<ICurve, bool>(first, reversed));
            return;
        }

        reversed = IsReversed(second, points, tangents, secondParams);
        ((Entity)curve).agfw(curve == second ? null : new Tuple<ICurve, bool>(second, reversed));
    }

    /// <summary>
    /// Majority vote over the samples: with three samples, 3 / 2 is 1 in integer division, so at
    /// least two opposing tangents are needed.
    /// </summary>
    private static bool IsReversed(ICurve curve, Point3D[] points, Vector3D[] tangents, double[] parameters)
    {
        int opposite = 0;
        for (int i = 0; i < points.Length; i++)
        {
            if (IsOpposite(curve, points[i], tangents[i], ref parameters[i]))
                opposite++;
        }
        return opposite > points.Length / 2;
    }

    /// <summary>
    /// Reuses a parameter that was already projected, such as the midpoint's. NaN entries are
    /// projected here and written back through ref.
    /// </summary>
    private static bool IsOpposite(ICurve curve, Point3D point, Vector3D tangent, ref double parameter)
    {
        if (double.IsNaN(parameter))
            curve.Project(point, out parameter);

        return Vector3D.Dot(curve.TangentAt(parameter), tangent) < 0d;
    }

    /// <summary>
    /// Decides whether this segment may be folded into the pending curve, and flushes the pending
    /// curve to curves when it may not. Returns true when the segment should be built as a line.
    /// Arc segments track lastWeight so the next one can be compared; line segments reset it to 0.
    /// </summary>
    private static bool PrepareSegment(List<ICurve> curves, bool asLines, ref Entity current, bool ignoreSources, ChainSegment start, ChainSegment end, double previousBulge, ref double lastWeight, out bool extend, out Point3D startPoint, out Point3D endPoint, out Point3D center)
    {
        extend = true;
        startPoint = ToPoint3D(start);
        endPoint = ToPoint3D(end);
        center = null;

        // An arc segment extends the pending Arc only when the centers match within
        // CosineTolerance, the bulge signs match, and either the weights agree within 1e-8 or the
        // pending arc's source is this segment's abjg.
        if (!start.abjs())
        {
            ParameterSample sample = ArcFactory.swz(start, end);
            center = ToPoint3D(sample.Values);
            Arc previousArc = current as Arc;
            if (previousArc != null)
                extend = Math.Abs(Point3D.DistanceSquared(previousArc.Center, center)) < Utility.CosineTolerance;

            bool sameCenter = extend;
            bool sameArc = current is Arc &&
                           (Math.Abs(lastWeight - sample.Weight) < 1e-08 || (object)current.agfv()?.Item1 == start.abjg()) &&
                           Math.Sign(start.abjq()) == Math.Sign(previousBulge);
            extend = sameCenter & sameArc;
            lastWeight = sample.Weight;
        }
        else
        {
            lastWeight = 0d;
            extend = extend & (start.abjx() == null && previousBulge == start.abjq() && previousBulge == 0d);
        }

        ICurve source = current?.agfv()?.Item1;
        // '&&' binds tighter than '||'. Either the pending curve is an Arc with no source (or
        // sources are ignored), or sources are used and the pending curve's source is this
        // segment's abjg. So lines join a LinearPath only when they share that source.
        extend = extend & (current != null && current is Arc && (source == null | ignoreSources) ||
                           !ignoreSources && source != null && (object)source == start.abjg() && source.EndPoint != startPoint);

        if (!extend && current != null)
        {
            AddCurve(curves, (ICurve)current, source, ignoreSources);
            current = null;
        }

        // Even when extension was allowed, it needs a pending curve to extend.
        extend = extend & current != null;
        return start.abjs() | asLines;
    }

    /// <summary>
    /// Either grows the pending arc or builds a new one from the segment. A grown arc whose end
    /// reaches the pending arc's start closes into a full Circle, or into a clone of the segment's
    /// source when sources are kept. The grown curve keeps the pending arc's source tuple.
    /// </summary>
    private static Entity BuildArc(Arc previousArc, Point3D startPoint, Point3D endPoint, Point3D center, bool extend, bool preferFirst, double bulge, bool counterClockwise, ChainSegment start, ChainSegment end, bool ignoreSources)
    {
        Entity result = null;

        if (extend)
        {
            if (Point3D.DistanceSquared(previousArc.StartPoint, endPoint) < Utility.CosineTolerance)
            {
                if (start.abjg() == null | ignoreSources)
                {
                    Plane plane = (Plane)previousArc.Plane.Clone();
                    Interval domain = previousArc.Domain;
                    // The circle's plane is rotated by the arc's domain start, so the circle
                    // begins where the arc began.
                    if (Math.Abs(domain.Low) > Utility.CosineTolerance)
                        plane.Rotate(domain.Low, previousArc.Plane.AxisZ, previousArc.Center);

                    result = new Circle(plane, previousArc.Center, previousArc.Radius);
                }
                else
                {
                    result = (Entity)((Entity)start.abjg()).Clone();
                }
            }
            else
            {
                result = new Arc(previousArc.StartPoint, previousArc.EndPoint, endPoint, false);
            }

            result.agfw(previousArc.agfv());
            return result;
        }

        Arc arc = CreateArcThrough(ArcFactory.swz(start, end), startPoint, endPoint, start);
        AssignSource(arc, (ICurve)start.abjg(), (ICurve)start.abji(), preferFirst, ignoreSources);

        // With sources ignored and abjk unset, an arc whose chosen source is a Circle is rebuilt
        // on that circle's plane from its projected start, mid and end points. If the source is an
        // Arc, domain ends that Utility.AreEqual matches, with 2π passed, are snapped to the
        // source's own domain ends.
        if (!start.abjk() & ignoreSources)
        {
            Tuple<ICurve, bool> source = arc.agfv();
            if (source != null && source.Item1 != null)
            {
                Circle circle = source.Item1 as Circle;
                if (circle != null)
                {
                    Plane plane = circle.Plane;
                    Arc projected = new Arc(plane, plane.Project(arc.StartPoint), plane.Project(arc.MidPoint), plane.Project(arc.EndPoint), false);
                    projected.agfw(source);
                    arc = projected;
                    Utility.aogp(arc);

                    Arc sourceArc = circle as Arc;
                    if (sourceArc != null)
                    {
                        double low = arc.Domain.Low;
                        double high = arc.Domain.High;
                        if (Utility.AreEqual(low, sourceArc.Domain.Low, 2 * Math.PI))
                            low = circle.Domain.Low;
                        if (Utility.AreEqual(high, sourceArc.Domain.High, 2 * Math.PI))
                            high = circle.Domain.High;
                        arc.Domain = new Interval(low, high);
                    }
                }
            }
        }

        return arc;
    }

    /// <summary>
    /// Builds the arc on the plane through center, start and end, flipped so its normal Z is
    /// non-negative when segment.abju is true and non-positive otherwise. The three points are
    /// moved into that plane's frame and passed as 2D points.
    /// </summary>
    internal static Arc CreateArcThrough(ParameterSample sample, Point3D startPoint, Point3D endPoint, ChainSegment segment)
    {
        Point3D center = ToPoint3D(sample.Values);
        Plane plane = new Plane(center, startPoint, endPoint);
        // The three points are collinear for a half circle, such as start (1,0), center (0,0), end
        // (-1,0). No plane is defined then, so XY or YX is chosen from abju.
        if (!plane.IsValid())
        {
            plane = segment.abju() ? Plane.XY : Plane.YX;
        }
        else if (segment.abju())
        {
            if (plane.AxisZ.Z < 0d)
                plane.Flip();
        }
        else if (plane.AxisZ.Z > 0d)
        {
            plane.Flip();
        }

        Transformation alignment = new Align3D(plane, Plane.XY);
        Point3D centerCopy = (Point3D)center.Clone();
        Point3D startCopy = (Point3D)startPoint.Clone();
        Point3D endCopy = (Point3D)endPoint.Clone();
        centerCopy.TransformBy(alignment);
        startCopy.TransformBy(alignment);
        endCopy.TransformBy(alignment);

        Arc arc = new Arc(plane, (Point2D)centerCopy, (Point2D)startCopy, (Point2D)endCopy);
        if (segment.abjk())
            arc.EntityData = StringLookup.GetString(1159850584);

        return arc;
    }

    /// <summary>
    /// Extending turns a pending Line into a two-point LinearPath with the same source tuple, then
    /// appends endPoint as a new vertex. Otherwise a new Line is built and given a source, plus the
    /// tag string when abjk is set.
    /// </summary>
    private static Entity AppendLine(ref Entity current, Point3D startPoint, Point3D endPoint, ChainSegment start, ChainSegment end, bool extend, bool preferFirst, bool ignoreSources)
    {
        if (extend)
        {
            Line line = current as Line;
            if (line != null)
            {
                LinearPath path = new LinearPath(new Point3D[] { line.StartPoint, line.EndPoint });
                path.agfw(current.agfv());
                current = path;
            }

            Point3D[] vertices = ((LinearPath)current).Vertices;
            Array.Resize(ref vertices, vertices.Length + 1);
            vertices[vertices.Length - 1] = endPoint;
            ((LinearPath)current).Vertices = vertices;
            return current;
        }

        Line newLine = new Line(startPoint, endPoint);
        AssignSource(newLine, (ICurve)start.abjg(), (ICurve)start.abji(), preferFirst, ignoreSources);
        if (start.abjk())
            newLine.EntityData = StringLookup.GetString(1159850584);

        return newLine;
    }

    /// <summary>
    /// A segment that carries its own curve cannot be merged, so extension throws. The result is a
    /// clone of that curve whose source tuple points to a second clone with its own source cleared,
    /// marked as not reversed.
    /// </summary>
    private static Entity FromSegmentCurve(ref Entity current, Point3D startPoint, Point3D endPoint, ChainSegment start, ChainSegment end, bool extend, bool hasEntityMap, List<ICurve> curves)
    {
        if (extend)
            throw new EyeshotException(StringLookup.GetString(1159850687));

        Curve result = (Curve)start.abjx().Clone();
        Curve original = (Curve)start.abjx().Clone();
        original.agfw(null);
        result.agfw(new Tuple<ICurve, bool>(original, false));
        return result;
    }

    /// <summary>
    /// Reports whether the curve is planar and lies at an allowed angle to direction. planar, when
    /// given, replaces the planarity test and then needs plane. aligned false always returns false;
    /// aligned true accepts Circles and CompositeCurves without the parallel test. Lines are
    /// accepted whenever they are planar, and other curve types never are.
    /// </summary>
    internal static bool IsAlignedWithPlane(ICurve curve, Vector3D direction, double tolerance, bool? planar, Plane plane, bool? aligned)
    {
        Plane curvePlane = null;
        bool isPlanar;
        if (!planar.HasValue)
        {
            isPlanar = curve.IsPlanar(tolerance, out curvePlane);
        }
        else
        {
            if (plane == null)
                throw new EyeshotException(StringLookup.GetString(1159850710));

            isPlanar = planar.Value;
            curvePlane = plane;
        }

        if (!isPlanar || aligned == false)
            return false;

        Circle circle = curve as Circle;
        if (circle != null)
            return aligned.GetValueOrDefault() || Vector3D.AreParallel(circle.Plane.AxisZ, direction, tolerance);

        if (curve is CompositeCurve)
            return aligned.GetValueOrDefault() || Vector3D.AreParallel(curvePlane.AxisZ, direction, tolerance);

        if (curve is Line)
            return true;

        return false;
    }

    #endregion

    /// <summary>
    /// Supplies both sides' loops, each with the outer at index 0, together with the transformation
    /// used to align them and the source plane. RunOperation inverts that transformation
    /// afterwards.
    /// </summary>
    private delegate void ContourPairSource(out Contour[] first, out Contour[] second, out Transformation transformation, out Plane plane);

    /// <summary>
    /// Gets both outers and their hole lists, and returns buckets that RunOperation turns into
    /// regions: FirstList contours first, SecondList contours after.
    /// </summary>
    private delegate List<ElementBuckets> ContourOperationHandler(Contour first, Contour second, IList<Contour> firstHoles, IList<Contour> secondHoles, out bool flag);
}
