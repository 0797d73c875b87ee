using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class SurfaceMeshBuilder2 : GridAccessor
{
    /// <summary>
    /// Trims the pair to the given parameter range along one axis. It cuts the surface and the
    /// region at range.Low and keeps the upper piece, then cuts at range.High and keeps the lower
    /// piece. Each cut is skipped when the domain end already matches within a tolerance scaled by
    /// the domain length. Both tests use the domain read before any cut, so the High test does not
    /// see the Low cut. The modified pair is returned, and callers reassign it.
    /// </summary>
    internal ReferencePair ExtendSplitToRange(ReferencePair state, devDept.Geometry.Interval range, AxisKind axis)
    {
        bool flag = axis == AxisKind.U;
        devDept.Geometry.Interval interval = flag ? state.Primary.DomainU : state.Primary.DomainV;
        if (!devDept.Geometry.Utility.AreEqual(interval.Low, range.Low, interval.Length))
        {
            SplittableSurface aux;
            // The lower piece goes to aux and is dropped. The region is split at the same value
            // and its Right half kept, so the surface and the region stay aligned.
            SplitNurbsAtParameter(state.Primary, range.Low, out aux, out state.Primary, flag);
            state.Secondary.Split(axis, range.Low);
            state.Secondary = state.Secondary.Right;
        }
        if (!devDept.Geometry.Utility.AreEqual(interval.High, range.High, interval.Length))
        {
            // Keeps the piece that ends at range.High, with the matching Left half of the region.
            SplitNurbsAtParameter(state.Primary, range.High, out state.Primary, out SplittableSurface aux, flag);
            state.Secondary.Split(axis, range.High);
            state.Secondary = state.Secondary.Left;
        }
        return state;
    }

    /// <summary>
    /// Halves a surface/region pair in one direction. The surface is cut at the midpoint of its
    /// domain. The region is split at the high end of the first piece rather than at the midpoint
    /// itself, so it follows the parameter actually used; FindSpanMult takes that parameter by ref
    /// and may return it changed. The first pair gets the lower piece and the Left region, the
    /// second the upper piece and the Right region. The input region object is split in place.
    /// </summary>
    internal static void SplitStateAtMidpoint(ReferencePair state, out ReferencePair first, out ReferencePair second, bool inU)
    {
        // Both pairs start as defaults so their Primary fields can be written as out arguments
        // below.
        first = default(ReferencePair);
        second = default(ReferencePair);
        SplitNurbsAtParameter(state.Primary, (inU ? state.Primary.DomainU : state.Primary.DomainV).Mid, out first.Primary, out second.Primary, inU);
        if (inU)
            state.Secondary.Split(AxisKind.U, first.Primary.DomainU.High);
        else
            state.Secondary.Split(AxisKind.V, first.Primary.DomainV.High);
        first.Secondary = state.Secondary.Left;
        second.Secondary = state.Secondary.Right;
    }

    /// <summary>
    /// Splits a surface at a knot chosen by KnotVectorExtender.Split instead of at a given
    /// parameter. That overload reports the knot index, the knot value and the number of insertions
    /// needed, and copying then proceeds as in SplitNurbsAtParameter. The U case passes adkd,
    /// LastIndexU and DegreeU; the V case passes aejb, LastIndexV and DegreeV.
    /// </summary>
    public static void SplitNurbsByKnots(SplittableSurface surface, out SplittableSurface first, out SplittableSurface second, bool inU)
    {
        int knotIndex;
        double knotValue;
        int insertions;
        if (inU)
            insertions = devDept.Eyeshot.Entities.KnotVectorExtender.Split(surface.adkd, surface.LastIndexU(), surface.DegreeU, out knotIndex, out knotValue);
        else
            insertions = devDept.Eyeshot.Entities.KnotVectorExtender.Split(surface.aejb, surface.LastIndexV(), surface.DegreeV, out knotIndex, out knotValue);
        first = new SplittableSurface();
        second = new SplittableSurface();
        // Flags and shared fields are copied before CopySplitControlPoints resizes the pieces and
        // fills their control points and knots.
        CopyNurbsPieces(surface, first, second, inU);
        CopySplitControlPoints(surface, knotValue, first, second, inU, insertions, knotIndex);
    }

    /// <summary>
    /// Cuts a surface into two pieces at one parameter along U or V. The parameter must lie
    /// strictly inside the domain; a value outside it, or equal to an end within a tolerance scaled
    /// by the domain length, takes the else branch. Inside, the span is located,
    /// KnotVectorExtender.Split reports how many insertions the cut needs and where to divide, and
    /// CopySplitControlPoints builds both pieces from the refined net.
    /// </summary>
    public static void SplitNurbsAtParameter(SplittableSurface surface, double parameter, out SplittableSurface first, out SplittableSurface second, bool inU)
    {
        // Interior test, written out once per direction. For a U domain of 0 to 4, parameter 2
        // passes, while 0, 4 and anything outside fail.
        if (inU && parameter >= surface.DomainU.Low && !devDept.Geometry.Utility.AreEqual(parameter, surface.DomainU.Low, surface.DomainU.Length) && parameter <= surface.DomainU.High && !devDept.Geometry.Utility.AreEqual(parameter, surface.DomainU.High, surface.DomainU.Length) || !inU && parameter >= surface.DomainV.Low && !devDept.Geometry.Utility.AreEqual(parameter, surface.DomainV.Low, surface.DomainV.Length) && parameter <= surface.DomainV.High && !devDept.Geometry.Utility.AreEqual(parameter, surface.DomainV.High, surface.DomainV.Length))
        {
            double minAcceptableKnotDistance;
            int span;
            if (inU)
            {
                // FindSpanMult receives the minimum knot spacing and takes the parameter by ref,
                // so the cut below uses whatever value it returns.
                minAcceptableKnotDistance = devDept.Eyeshot.Entities.KnotVectorExtender.MinAcceptableKnotDistance(surface.adkd, surface.adkc);
                int multiplicity;
                devDept.Eyeshot.Entities.KnotVectorExtender.FindSpanMult(surface.adkd, ref parameter, surface.adkc, minAcceptableKnotDistance, out span, out multiplicity);
            }
            else
            {
                minAcceptableKnotDistance = devDept.Eyeshot.Entities.KnotVectorExtender.MinAcceptableKnotDistance(surface.aejb, surface.aejd);
                int multiplicity;
                devDept.Eyeshot.Entities.KnotVectorExtender.FindSpanMult(surface.aejb, ref parameter, surface.aejd, minAcceptableKnotDistance, out span, out multiplicity);
            }
            int knotIndex;
            int insertions;
            // knotIndex decides the division: the first piece gets knotIndex + 1 control points in
            // the cut direction.
            if (inU)
                insertions = devDept.Eyeshot.Entities.KnotVectorExtender.Split(surface.adkd, parameter, span, surface.LastIndexU(), surface.DegreeU, out knotIndex);
            else
                insertions = devDept.Eyeshot.Entities.KnotVectorExtender.Split(surface.aejb, parameter, span, surface.LastIndexV(), surface.DegreeV, out knotIndex);
            first = new SplittableSurface();
            second = new SplittableSurface();
            CopyNurbsPieces(surface, first, second, inU);
            CopySplitControlPoints(surface, parameter, first, second, inU, insertions, knotIndex);
        }
        else
        {
            // No cut: both outputs come from aeni() on the same surface. CollectPatches detects
            // this case by comparing knot vectors.
            first = surface.aeni();
            second = surface.aeni();
        }
    }

    /// <summary>
    /// Plain-Surface counterpart of SplitNurbsAtParameter. The caller supplies the span, and the
    /// parameter is neither range-checked nor passed through FindSpanMult. Only the fields of
    /// CopySurfaceHalf are copied, and each piece's Trimming is reset to the rectangle of its own
    /// domain through RectangleRegion.
    /// </summary>
    public static void SplitSurfaceAtParameter(
      devDept.Eyeshot.Entities.Surface surface,
      double parameter,
      int span,
      out devDept.Eyeshot.Entities.Surface first,
      out devDept.Eyeshot.Entities.Surface second,
      bool inU)
    {
        int knotIndex;
        int insertions = !inU ? devDept.Eyeshot.Entities.KnotVectorExtender.Split(surface.aejb, parameter, span, surface.LastIndexV(), surface.DegreeV, out knotIndex) : devDept.Eyeshot.Entities.KnotVectorExtender.Split(surface.adkd, parameter, span, surface.LastIndexU(), surface.DegreeU, out knotIndex);
        first = new devDept.Eyeshot.Entities.Surface();
        second = new devDept.Eyeshot.Entities.Surface();
        CopySurfacePieces(surface, first, second, inU);
        CopySplitControlPoints(surface, parameter, first, second, inU, insertions, knotIndex);
        first.Trimming = first.RectangleRegion(devDept.Eyeshot.Entities.Surface.chx.NoChanges);
        second.Trimming = second.RectangleRegion(devDept.Eyeshot.Entities.Surface.chx.NoChanges);
    }

    /// <summary>
    /// Copies the shared fields into both halves, then the boundary flags that only one half
    /// inherits. IsHidden and IsLocked hold the oxe results for the first and last index with false
    /// (see IsPatchAcceptable); IsClosed and IsSelected hold those for the first and last index
    /// with true. A U cut leaves the first half on the source's index-0 side and the second half on
    /// its last side, so only IsHidden or IsLocked carries over there. A V cut does the same with
    /// IsClosed and IsSelected.
    /// </summary>
    public static void CopyNurbsPieces(SplittableSurface source, SplittableSurface first, SplittableSurface second, bool inU)
    {
        CopyNurbsHalf(source, first, inU);
        CopyNurbsHalf(source, second, inU);
        if (inU)
        {
            first.IsHidden = source.IsHidden;
            second.IsLocked = source.IsLocked;
        }
        else
        {
            first.IsClosed = source.IsClosed;
            second.IsSelected = source.IsSelected;
        }
    }

    public static void CopySurfacePieces(
      devDept.Eyeshot.Entities.Surface source,
      devDept.Eyeshot.Entities.Surface first,
      devDept.Eyeshot.Entities.Surface second,
      bool inU)
    {
        CopySurfaceHalf(source, first, inU);
        CopySurfaceHalf(source, second, inU);
    }

    /// <summary>
    /// Copies adki and aejs, plus aejr for a U cut or aejq for a V cut. In this class, control
    /// points and knots are filled afterwards by CopySplitControlPoints.
    /// </summary>
    public static void CopySurfaceHalf(
      devDept.Eyeshot.Entities.Surface source,
      devDept.Eyeshot.Entities.Surface target,
      bool inU)
    {
        target.adki = source.adki;
        target.aejs = source.aejs;
        if (inU)
            target.aejr = source.aejr;
        else
            target.aejq = source.aejq;
    }

    /// <summary>
    /// Copies the same fields as CopySurfaceHalf plus the cached acceptance flags. IsReversed and
    /// IsFlipped go to both halves. So do the two boundary flags for the sides the cut runs across:
    /// IsClosed/IsSelected for a U cut, IsHidden/IsLocked for a V cut. CopyNurbsPieces then adds
    /// the one flag each half keeps on the cut direction.
    /// </summary>
    public static void CopyNurbsHalf(SplittableSurface source, SplittableSurface target, bool inU)
    {
        target.adki = source.adki;
        target.aejs = source.aejs;
        target.IsReversed = source.IsReversed;
        target.IsFlipped = source.IsFlipped;
        if (inU)
        {
            target.IsClosed = source.IsClosed;
            target.IsSelected = source.IsSelected;
            target.aejr = source.aejr;
        }
        else
        {
            target.IsHidden = source.IsHidden;
            target.IsLocked = source.IsLocked;
            target.aejq = source.aejq;
        }
    }

    /// <summary>
    /// Builds both pieces from a clone of the source with the knot inserted numKnotsInserted times,
    /// so the source's own net is not refined. The first piece takes control points 0 to knotIndex
    /// in the cut direction and the second takes knotIndex to the end, so one row or column is
    /// shared. Example for a U cut with 7 refined columns and knotIndex 3: the first piece gets 4
    /// columns and the second gets 7 − 3 = 4, starting at column 3.
    /// </summary>
    private static void CopySplitControlPoints(
      devDept.Eyeshot.Entities.Surface source,
      double knotValue,
      devDept.Eyeshot.Entities.Surface first,
      devDept.Eyeshot.Entities.Surface second,
      bool uDir,
      int numKnotsInserted,
      int knotIndex)
    {
        devDept.Eyeshot.Entities.Surface surface = (devDept.Eyeshot.Entities.Surface)source.Clone();
        // With no insertions the clone is sliced as it is.
        if (numKnotsInserted > 0)
        {
            if (uDir)
                surface.InsertKnotU(knotValue, numKnotsInserted);
            else
                surface.InsertKnotV(knotValue, numKnotsInserted);
        }
        // U cut: knotIndex + 1 columns and every row; a V cut swaps the roles. adkc and aejd are
        // passed through from the refined clone.
        first.Resize(uDir ? knotIndex + 1 : surface.CountU(), uDir ? surface.CountV() : knotIndex + 1, surface.adkc, surface.aejd);
        for (int index1 = 0; index1 < first.CountV(); ++index1)
        {
            for (int index2 = 0; index2 < first.CountU(); ++index2)
                first.aejc[index2, index1] = (devDept.Geometry.Point4D)surface.aejc[index2, index1].Clone();
        }
        for (int index = 0; index < first.CountU() + first.adkc; ++index)
            first.adkd[index] = surface.adkd[index];
        // In each of the first piece's knot arrays, the final entry is copied from the entry
        // before it.
        first.adkd[first.CountU() + first.adkc] = surface.adkd[first.CountU() + first.adkc - 1];
        for (int index = 0; index < first.CountV() + first.aejd; ++index)
            first.aejb[index] = surface.aejb[index];
        first.aejb[first.CountV() + first.aejd] = surface.aejb[first.CountV() + first.aejd - 1];
        // Second piece: the remaining count − knotIndex columns (or rows), starting at the shared
        // index knotIndex.
        second.Resize(uDir ? surface.CountU() - knotIndex : surface.CountU(), uDir ? surface.CountV() : surface.CountV() - knotIndex, surface.adkc, surface.aejd);
        for (int index3 = 0; index3 < second.CountV(); ++index3)
        {
            for (int index4 = 0; index4 < second.CountU(); ++index4)
                second.aejc[index4, index3] = (devDept.Geometry.Point4D)surface.aejc[uDir ? index4 + knotIndex : index4, uDir ? index3 : index3 + knotIndex].Clone();
        }
        // Entries from index 1 on are shifted by knotIndex in the cut direction; entry 0 is set
        // after the loop.
        for (int index = 1; index < second.CountU() + second.adkc + 1; ++index)
            second.adkd[index] = surface.adkd[uDir ? index + knotIndex : index];
        // The first entry repeats the source entry that also lands at index 1.
        second.adkd[0] = surface.adkd[uDir ? knotIndex + 1 : 0];
        for (int index = 1; index < second.CountV() + second.aejd + 1; ++index)
            second.aejb[index] = surface.aejb[uDir ? index : index + knotIndex];
        second.aejb[0] = surface.aejb[uDir ? 0 : knotIndex + 1];
    }

    /// <summary>
    /// Recursively cuts a surface at the knot reported by FindMultipleKnots (called with the degree
    /// and degree − 1), trying U first, and appends pieces with nothing left to cut to surfs. A cut
    /// whose two outputs both keep the input's knot vector (element-wise within 1e-12) has made no
    /// progress, as with the aeni() copies from SplitNurbsAtParameter, so that direction counts as
    /// finished. After a U no-op only V is tried, and a V no-op adds the surface as it is.
    /// </summary>
    private static void CollectPatches(SplittableSurface surface, List<SplittableSurface> surfs)
    {
        int knotIndices1;
        int knotIndices2;
        SplittableSurface first;
        SplittableSurface second;
        if (devDept.Eyeshot.Entities.KnotVectorExtender.FindMultipleKnots(surface.KnotVectorU, surface.DegreeU, surface.DegreeU - 1, out knotIndices1, out knotIndices2))
        {
            SplitNurbsAtParameter(surface, surface.KnotVectorU[knotIndices1], out first, out second, true);
            // Both halves unchanged in U: U cannot be cut further here, so only V is tried on this
            // surface.
            if (devDept.Geometry.Utility.AreArraysEqualElementWise(surface.KnotVectorU, first.KnotVectorU, 1E-12) && devDept.Geometry.Utility.AreArraysEqualElementWise(surface.KnotVectorU, second.KnotVectorU, 1E-12))
            {
                if (!devDept.Eyeshot.Entities.KnotVectorExtender.FindMultipleKnots(surface.KnotVectorV, surface.DegreeV, surface.DegreeV - 1, out knotIndices1, out knotIndices2))
                {
                    surfs.Add(surface);
                }
                else
                {
                    SplitNurbsAtParameter(surface, surface.KnotVectorV[knotIndices1], out first, out second, false);
                    if (devDept.Geometry.Utility.AreArraysEqualElementWise(surface.KnotVectorV, first.KnotVectorV, 1E-12) && devDept.Geometry.Utility.AreArraysEqualElementWise(surface.KnotVectorV, second.KnotVectorV, 1E-12))
                    {
                        surfs.Add(surface);
                    }
                    else
                    {
                        CollectPatches(first, surfs);
                        CollectPatches(second, surfs);
                    }
                }
            }
            else
            {
                // A real U cut: each half is processed again from scratch, so it can be cut again
                // in U and then in V.
                CollectPatches(first, surfs);
                CollectPatches(second, surfs);
            }
        }
        else if (devDept.Eyeshot.Entities.KnotVectorExtender.FindMultipleKnots(surface.KnotVectorV, surface.DegreeV, surface.DegreeV - 1, out knotIndices1, out knotIndices2))
        {
            SplitNurbsAtParameter(surface, surface.KnotVectorV[knotIndices1], out first, out second, false);
            if (devDept.Geometry.Utility.AreArraysEqualElementWise(surface.KnotVectorV, first.KnotVectorV, 1E-12) && devDept.Geometry.Utility.AreArraysEqualElementWise(surface.KnotVectorV, second.KnotVectorV, 1E-12))
            {
                surfs.Add(surface);
            }
            else
            {
                CollectPatches(first, surfs);
                CollectPatches(second, surfs);
            }
        }
        else
            surfs.Add(surface);
    }

    /// <summary>
    /// Entry point for CollectPatches. It starts from aeni() of the input and returns the pieces in
    /// the order the recursion adds them, first half before second.
    /// </summary>
    public static List<SplittableSurface> SplitIntoPatches(devDept.Eyeshot.Entities.Surface surface)
    {
        SplittableSurface surf = surface.aeni();
        List<SplittableSurface> surfs = new List<SplittableSurface>();
        CollectPatches(surf, surfs);
        return surfs;
    }

    /// <summary>
    /// Decides whether a patch's control net is regular enough to stop subdividing. Partial results
    /// are cached in the patch's flags, so halves made through CopyNurbsPieces do not recompute
    /// them. The four boundary flags record GridAccessor.oxe on the first and last index in each
    /// direction. IsReversed is set when both true-direction boundaries and every interior index
    /// pass, and IsFlipped likewise for the false direction. Flags are only ever set to true here.
    /// </summary>
    internal static bool IsPatchAcceptable(SplittableSurface patch, double tol, double angularTol)
    {
        if (!patch.IsHidden)
            patch.IsHidden = GridAccessor.oxe(patch.aejc, 0, false, tol, angularTol);
        if (!patch.IsLocked)
            patch.IsLocked = GridAccessor.oxe(patch.aejc, patch.LastIndexU(), false, tol, angularTol);
        if (!patch.IsClosed)
            patch.IsClosed = GridAccessor.oxe(patch.aejc, 0, true, tol, angularTol);
        if (!patch.IsSelected)
            patch.IsSelected = GridAccessor.oxe(patch.aejc, patch.LastIndexV(), true, tol, angularTol);
        // flag stays true when the scan is skipped and when there is no interior index. With
        // LastIndexV of 1 the loop starts at 1 and stops at once, so a two-row net needs only its
        // two boundaries.
        bool flag = true;
        if (!patch.IsReversed && patch.IsClosed && patch.IsSelected)
        {
            // The scan stops at the first interior index that fails, leaving flag false.
            for (int index = 1; index < patch.LastIndexV() && (flag = GridAccessor.oxe(patch.aejc, index, true, tol, angularTol)); ++index)
                ;
        }
        if (flag && patch.IsClosed && patch.IsSelected)
            patch.IsReversed = true;
        // Reset before the same scan in the false direction, gated by IsHidden and IsLocked.
        flag = true;
        if (!patch.IsFlipped && patch.IsHidden && patch.IsLocked)
        {
            for (int index = 1; index < patch.LastIndexU() && (flag = GridAccessor.oxe(patch.aejc, index, false, tol, angularTol)); ++index)
                ;
        }
        if (flag && patch.IsHidden && patch.IsLocked)
            patch.IsFlipped = true;
        // Acceptance needs both direction flags; a patch with either flag unset is cut again.
        if (!patch.IsFlipped || !patch.IsReversed)
            return false;
        // A zero tolerance skips the corner test and accepts as soon as both flags are set.
        if (tol == 0.0)
            return true;
        // Corners of the control net at (0,0), (0, last V), (last U, 0) and (last U, last V),
        // converted to Euclidean points.
        Vector3 corner1 = PointConverter.ToEuclidean(patch.aejc[0, 0]);
        Vector3 corner2 = PointConverter.ToEuclidean(patch.aejc[0, patch.LastIndexV()]);
        Vector3 corner3 = PointConverter.ToEuclidean(patch.aejc[patch.LastIndexU(), 0]);
        Vector3 corner4 = PointConverter.ToEuclidean(patch.aejc[patch.LastIndexU(), patch.LastIndexV()]);
        // Each corner leads once, with the other three following in the same cyclic order, and
        // every zrb value must be at most tol.
        return zrb(in corner1, in corner2, in corner3, in corner4) <= tol && zrb(in corner2, in corner3, in corner4, in corner1) <= tol && zrb(in corner3, in corner4, in corner1, in corner2) <= tol && zrb(in corner4, in corner1, in corner2, in corner3) <= tol;
    }

    /// <summary>
    /// Recursively subdivides a surface/region pair and marks each region against the trimming
    /// contours in cont. Out regions are marked false. An accepted patch is marked true only when
    /// its status is In; accepted regions that are only partly covered stay unmarked, and
    /// BuildGridConstraints resolves their nodes one by one. A patch that fails IsPatchAcceptable
    /// is halved, and both halves are classified with the refined status.
    /// </summary>
    private void ClassifyRegion(
      ReferencePair clip,
      devDept.Geometry.PolyRegion2D cont,
      double chordalTol,
      double angularTol,
      bool isu,
      int currentLvl,
      devDept.Geometry.polygonStatusType ps,
      double tol)
    {
        SplittableSurface patch = clip.Primary;
        devDept.Geometry.polygonStatusType polygonStatusType = ps;
        // With On or Over inherited, the region's own box is tested against cont with tolerance
        // tol; In and Out are passed down untested.
        if (ps == devDept.Geometry.polygonStatusType.On || ps == devDept.Geometry.polygonStatusType.Over)
            polygonStatusType = cont.IsBoxInside(new devDept.Geometry.Point2D(clip.Secondary.FirstInterval.Low, clip.Secondary.SecondInterval.Low), new devDept.Geometry.Point2D(clip.Secondary.FirstInterval.High, clip.Secondary.SecondInterval.High), tol);
        if (polygonStatusType != devDept.Geometry.polygonStatusType.Out)
        {
            if (IsPatchAcceptable(patch, chordalTol, angularTol))
            {
                // Accepted but not fully In: left unmarked.
                if (polygonStatusType != devDept.Geometry.polygonStatusType.In)
                    return;
                MarkRegion(clip.Secondary, true);
                return;
            }
            // Direction of the next cut. With neither or both of IsReversed and IsFlipped set, it
            // alternates from the parent's. With exactly one set, isu becomes !IsReversed: a set
            // IsReversed sends the cut to V, and a set IsFlipped sends it to U.
            isu = patch.IsReversed == patch.IsFlipped ? !isu : !patch.IsReversed;
            ReferencePair first;
            ReferencePair second;
            SplitStateAtMidpoint(clip, out first, out second, isu);
            ClassifyRegion(first, cont, chordalTol, angularTol, isu, currentLvl + 1, polygonStatusType, tol);
            ClassifyRegion(second, cont, chordalTol, angularTol, isu, currentLvl + 1, polygonStatusType, tol);
        }
        else
            MarkRegion(clip.Secondary, false);
    }

    /// <summary>
    /// Stores the in/out result on the region, its four edges and its trimmed nodes. A true mark
    /// always wins: true overwrites, while false is only written where nothing was set yet. A node
    /// shared with an inside neighbour is therefore kept, whatever order the regions are visited
    /// in.
    /// </summary>
    private void MarkRegion(SplitRegion region, bool inOrOut)
    {
        region.TrimFlag = new bool?(inOrOut);
        MarkEdges(inOrOut, region.BottomEdge, region.TopEdge, region.LeftEdge, region.RightEdge);
        foreach (QuadNode2 node in region.GetTrimmedSegments())
        {
            if (inOrOut)
                node.rem = true;
            else if (!node.rem.HasValue)
                node.rem = false;
        }
    }

    /// <summary>
    /// Marks edges with the same true-wins rule. For each edge whose wpb() is false, a true mark
    /// also descends into that edge's wot and wou, recursively. A false mark does not descend.
    /// </summary>
    private void MarkEdges(bool check, params GridEdge[] edges)
    {
        foreach (GridEdge edge in edges)
        {
            if (check)
            {
                edge.wpa = true;
                if (!edge.wpb())
                    MarkEdges(true, edge.wot, edge.wou);
            }
            else if (!edge.wpa.HasValue)
                edge.wpa = false;
        }
    }

    /// <summary>
    /// Uses the same halving and direction rule as ClassifyRegion, without any contour test.
    /// Patches are subdivided until IsPatchAcceptable accepts them and are then appended to res,
    /// lower half before upper half. The region half of each pair is split alongside but is not
    /// otherwise used here.
    /// </summary>
    internal static void CollectAcceptedPatches(
      ReferencePair clipr,
      double tol,
      double angularTol,
      List<SplittableSurface> res,
      int currentLvl,
      bool isu)
    {
        SplittableSurface patch = clipr.Primary;
        if (IsPatchAcceptable(patch, tol, angularTol))
            res.Add(patch);
        else
        {
            isu = patch.IsReversed == patch.IsFlipped ? !isu : !patch.IsReversed;
            ReferencePair first;
            ReferencePair second;
            SplitStateAtMidpoint(clipr, out first, out second, isu);
            CollectAcceptedPatches(first, tol, angularTol, res, currentLvl + 1, isu);
            CollectAcceptedPatches(second, tol, angularTol, res, currentLvl + 1, isu);
        }
    }

    /// <summary>
    /// Returns the accepted leaf patches of a surface, optionally after first cutting it at
    /// multiple knots through SplitIntoPatches. Each starting patch gets a fresh region spanning
    /// its own domain. Passing isu as true means the first cut goes in V when neither direction
    /// flag is set, because the direction is flipped before cutting.
    /// </summary>
    public static SplittableSurface[] GetAcceptedPatches(
      devDept.Eyeshot.Entities.Surface s,
      double tol,
      double angularTol,
      bool applyKnotInsertions)
    {
        SplittableSurface root = s.aeni();
        List<SplittableSurface> source = new List<SplittableSurface>();
        // With applyKnotInsertions false the whole surface is one root; with true, each knot-free
        // piece is a root.
        List<SplittableSurface> res = !applyKnotInsertions ? new List<SplittableSurface>()
        {
          root
        } : SplitIntoPatches(root);
        foreach (SplittableSurface patch in res)
        {
            ReferencePair state = new ReferencePair()
            {
                Primary = patch,
                Secondary = new SplitRegion(patch.DomainU, patch.DomainV)
            };
            CollectAcceptedPatches(state, tol, angularTol, source, 0, true);
        }
        return source.ToArray();
    }

    /// <summary>
    /// Clamps every polygon point into the j by k box in place, so the caller's polygons change.
    /// For example, a point at X = −0.1 with j from 0 to 1 becomes 0.
    /// </summary>
    private static void ClampPolygons(IList<devDept.Geometry.Polygon2D> res, devDept.Geometry.Interval j, devDept.Geometry.Interval k)
    {
        foreach (devDept.Geometry.Polygon2D re in res)
        {
            foreach (devDept.Geometry.Point2D point in re.Points)
            {
                devDept.Geometry.Utility.LimitRange(j.Min, ref point.X, j.Max);
                devDept.Geometry.Utility.LimitRange(k.Min, ref point.Y, k.Max);
            }
        }
    }

    /// <summary>
    /// Builds the adaptive grid that TryMeshWithGrid meshes against, and loads its kept nodes and
    /// edges into ndi. The surface is first cut down to the bounding box of the first polygon and
    /// classified by ClassifyRegion. Every grid node left unresolved is then tested on its own.
    /// Kept nodes are appended as TaggedPlanePoint elements, and each node's Depth is overwritten
    /// with its element index. All of this works in the surface's unscaled domain coordinates, and
    /// the root SplitRegion comes back through mts.
    /// </summary>
    private void BuildGridConstraints(
      devDept.Eyeshot.Entities.Surface surface,
      double tol,
      double angularTol,
      IList<devDept.Geometry.Polygon2D> res,
      IDocumentModel ndi,
      out SplitRegion mts)
    {
        // Clamping first keeps the bounding-box cuts below inside the domain.
        ClampPolygons(res, surface.DomainU, surface.DomainV);
        SplittableSurface root = surface.aeni();
        mts = new SplitRegion(root.DomainU, root.DomainV);
        ReferencePair state = new ReferencePair()
        {
            Secondary = mts,
            Primary = root
        };
        res[0].UpdateBoundingRect();
        // The grid starts from the first contour's extent in U and then in V, rather than from the
        // whole domain.
        state = ExtendSplitToRange(state, new devDept.Geometry.Interval(res[0].Min.X, res[0].Max.X), AxisKind.U);
        state = ExtendSplitToRange(state, new devDept.Geometry.Interval(res[0].Min.Y, res[0].Max.Y), AxisKind.V);
        devDept.Geometry.PolyRegion2D cont = new devDept.Geometry.PolyRegion2D(res);
        // The box tolerance is one thousandth of the shorter domain side; a 0..10 by 0..2 domain
        // gives 0.002.
        double boxTol = 0.001 * Math.Min(root.DomainU.Length, root.DomainV.Length);
        // Status Over makes the first call test the root box against the contours.
        ClassifyRegion(state, cont, tol, angularTol, true, 0, devDept.Geometry.polygonStatusType.Over, boxTol);
        foreach (QuadNode2 node in mts.GetTrimmedSegments())
        {
            // A node not settled by MarkRegion is tested as a zero-size box at its own position,
            // and only a result of In keeps it.
            if (!node.rem.HasValue)
                node.rem = cont.IsBoxInside((devDept.Geometry.Point2D)node, (devDept.Geometry.Point2D)node, boxTol) == devDept.Geometry.polygonStatusType.In;
            if (node.rem.Value)
            {
                // Depth now holds this node's index in the element list; the edge loop below reads
                // it back.
                node.Depth = ndi.GetElements().Count;
                TaggedPlanePoint point = new TaggedPlanePoint(node.X, node.Y);
                point.SetId(ndi.GetElements().Count);
                ndi.GetElements().Add(point);
            }
        }
        foreach (GridEdge edge in mts.GetEdgeVertices())
        {
            // Every edge marked true must have both end nodes kept above, since their Depth values
            // are read as element indices.
            if (edge.wpa.GetValueOrDefault())
            {
                TaggedPlanePoint nd0 = ndi.GetElements()[edge.woy.Depth.Value];
                TaggedPlanePoint nd1 = ndi.GetElements()[edge.woz.Depth.Value];
                // Adds the edge between the two kept end nodes.
                ndi.GetViews().Add(new PairNode(nd0, nd1));
            }
        }
    }

    /// <summary>
    /// Meshes a trimmed surface and stores the result in s._vertices and s.aekh. The kept trimming
    /// polygons are scaled by scaleU and scaleV, and a spherical or adaptive grid is added as
    /// constraints when no sourceVectorLengths are given. Meshing uses a face mesher when
    /// edgeLength is positive, and otherwise TryMeshWithGrid with plain triangulation as the
    /// fallback. Afterwards vertices are evaluated on the surface, normals are adjusted per
    /// triangle, and the mesh is refined, compacted and cleaned of short boundary edges. Any
    /// exception leaves both arrays empty.
    /// </summary>
    public void TriangulateSurface(
      devDept.Eyeshot.Entities.Surface s,
      double chordalTol,
      double angularTol,
      double[] sourceVectorLengths,
      double edgeLength,
      IList<devDept.Geometry.Polygon2D> polygons,
      devDept.Eyeshot.Meshing.IFaceMesherCreator c)
    {
        List<devDept.Geometry.Polygon2D> list = new List<devDept.Geometry.Polygon2D>();
        devDept.Geometry.Point2D min = devDept.Geometry.Point2D.MaxValue;
        devDept.Geometry.Point2D max = devDept.Geometry.Point2D.MinValue;
        foreach (devDept.Geometry.Polygon2D polygon2D in polygons)
        {
            // Keeps polygons with more than three points; a closed triangle repeats its first
            // point, giving four. The self-intersection test is skipped for polygons of more than
            // 200 points, which are kept.
            if (polygon2D.Points.Length > 3 && (polygon2D.Points.Length > 200 || !polygon2D.IsSelfIntersecting()))
            {
                list.Add(polygon2D);
                // The bounding box covers the kept polygons only.
                if (polygon2D.Min.X < min.X)
                    min.X = polygon2D.Min.X;
                if (polygon2D.Min.Y < min.Y)
                    min.Y = polygon2D.Min.Y;
                if (polygon2D.Max.X > max.X)
                    max.X = polygon2D.Max.X;
                if (polygon2D.Max.Y > max.Y)
                    max.Y = polygon2D.Max.Y;
            }
        }
        // No usable contour gives an empty mesh.
        if (list.Count == 0)
        {
            s._vertices = new devDept.Geometry.Point3D[0];
            s.aekh = new devDept.Geometry.IndexTriangle[0];
            return;
        }
        devDept.Geometry.Size2D size = new devDept.Geometry.Size2D(min, max);
        devDept.Geometry.Size2D domainSpan = devDept.Eyeshot.Entities.Surface.aeyy(s);
        // Base scale per direction: aeyy's span divided by the domain size.
        double scaleU = domainSpan.X / s.DomainSize().X;
        double scaleV = domainSpan.Y / s.DomainSize().Y;
        devDept.Geometry.Size2D spanByPixelsTimesDomainRatio = new devDept.Geometry.Size2D(size.X * scaleU, size.Y * scaleV);
        bool gridAligned = false;
        // Cylinders, and tabulated surfaces with a curved directrix: U is rescaled so the scaled
        // width is at least 20 times the scaled height. Example: size (1, 2), scaleV 3 and
        // domainSpan (4, 12) give height 6 and width 4 · 6 / 12 = 2. The width is raised to 120,
        // so scaleU becomes 120.
        if (s is devDept.Eyeshot.Entities.CylindricalSurface || s is devDept.Eyeshot.Entities.TabulatedSurface && !devDept.Geometry.Utility.IsLine(((devDept.Eyeshot.Entities.TabulatedSurface)s).Directrix))
        {
            double scaledHeight = size.Y * scaleV;
            double scaledWidth = domainSpan.X * scaledHeight / domainSpan.Y;
            double minWidth = scaledHeight * 20.0;
            if (scaledWidth < minWidth)
                scaledWidth = minWidth;
            scaleU = scaledWidth / size.X;
        }
        else
        {
            // One unit normal per control-net cell visited below, from the cross product of the
            // cell's two edges leaving its lower-left corner.
            devDept.Geometry.Vector3D[] vector3DArray = new devDept.Geometry.Vector3D[s.LastIndexU() * s.LastIndexV()];
            int index = 0;
            for (int row = 0; row < s.CountV() - 1; ++row)
            {
                for (int column = 0; column < s.CountU() - 1; ++column)
                {
                    devDept.Geometry.Point3D euclid1 = s.aejc[column, row].Euclid;
                    devDept.Geometry.Point3D euclid2 = s.aejc[column + 1, row].Euclid;
                    devDept.Geometry.Point3D euclid3 = s.aejc[column, row + 1].Euclid;
                    devDept.Geometry.Vector3D lhs1 = devDept.Geometry.Vector3D.Subtract(euclid2, euclid1);
                    devDept.Geometry.Vector3D rhs1 = devDept.Geometry.Vector3D.Subtract(euclid3, euclid1);
                    devDept.Geometry.Vector3D rhs2 = devDept.Geometry.Vector3D.Cross(lhs1, rhs1);
                    rhs2.Normalize();
                    vector3DArray[index++] = rhs2;
                }
            }
            // If all cell normals fit in a sphere of radius below 0.2, the net counts as nearly
            // flat and the alignment tests are skipped.
            bool nearlyFlat = BoundingSphere.FromVectors(vector3DArray.ToList()).Radius < 0.2;
            bool rowsAligned = false;
            bool columnsAligned = false;
            if (!nearlyFlat)
            {
                rowsAligned = AreRowsAligned(s, chordalTol);
                columnsAligned = AreColumnsAligned(s, chordalTol);
            }
            // Rows are tested before columns. Without sourceVectorLengths, V is rescaled so the
            // scaled height is at least 20 times spanByPixelsTimesDomainRatio.X. In either case
            // gridAligned blocks the adaptive grid later.
            if (rowsAligned)
            {
                if (sourceVectorLengths == null)
                {
                    double scaledHeight = domainSpan.Y * spanByPixelsTimesDomainRatio.X / domainSpan.X;
                    double minHeight = spanByPixelsTimesDomainRatio.X * 20.0;
                    if (scaledHeight < minHeight)
                        scaledHeight = minHeight;
                    scaleV = scaledHeight / size.Y;
                }
                gridAligned = true;
            }
            else if (columnsAligned)
            {
                // Columns aligned: the same rescaling with U and V swapped.
                if (sourceVectorLengths == null)
                {
                    double scaledWidth = domainSpan.X * spanByPixelsTimesDomainRatio.Y / domainSpan.Y;
                    double minWidth = spanByPixelsTimesDomainRatio.Y * 20.0;
                    if (scaledWidth < minWidth)
                        scaledWidth = minWidth;
                    scaleU = scaledWidth / size.X;
                }
                gridAligned = true;
            }
        }
        // With sourceVectorLengths, U is scaled by a size of the generating curve instead. That is
        // the circle's radius, the mean of the ellipse's two radii, or the curve length per unit
        // of U domain. For a revolved surface it is the largest distance of a generatrix control
        // point (acdr of its NURBS form) from the segment Center to Center + Axis.
        if (sourceVectorLengths != null)
        {
            if (s is devDept.Eyeshot.Entities.TabulatedSurface)
            {
                devDept.Eyeshot.Entities.TabulatedSurface tabulatedSurface = (devDept.Eyeshot.Entities.TabulatedSurface)s;
                if (tabulatedSurface.Directrix is devDept.Eyeshot.Entities.Circle)
                    scaleU = ((devDept.Eyeshot.Entities.Circle)tabulatedSurface.Directrix).Radius;
                else if (tabulatedSurface.Directrix is devDept.Eyeshot.Entities.Ellipse)
                    scaleU = (((devDept.Eyeshot.Entities.Ellipse)tabulatedSurface.Directrix).RadiusX + ((devDept.Eyeshot.Entities.Ellipse)tabulatedSurface.Directrix).RadiusY) / 2.0;
                else if (tabulatedSurface.Directrix is devDept.Eyeshot.Entities.Curve)
                    scaleU = tabulatedSurface.Directrix.Length() / s.DomainU.Length;
            }
            else if (s is devDept.Eyeshot.Entities.RevolvedSurface)
            {
                devDept.Eyeshot.Entities.RevolvedSurface revolvedSurface = (devDept.Eyeshot.Entities.RevolvedSurface)s;
                devDept.Geometry.Segment3D segment3D = new devDept.Geometry.Segment3D(revolvedSurface.Center, revolvedSurface.Center + revolvedSurface.Axis);
                double maxDistance = double.MinValue;
                foreach (devDept.Geometry.Point4D point4D in revolvedSurface.Generatrix.GetNurbsForm().acdr)
                {
                    double distance = point4D.Euclid.DistanceTo(segment3D);
                    if (distance > maxDistance)
                        maxDistance = distance;
                }
                scaleU = maxDistance;
            }
        }
        // Axis-parallel contour edges, in unscaled coordinates. Edges of constant X go to the
        // first list and edges of constant Y to the second; BuildSphericalGrid skips grid points
        // on those coordinates.
        List<devDept.Geometry.Segment2D> segment2DList1 = new List<devDept.Geometry.Segment2D>();
        List<devDept.Geometry.Segment2D> segment2DList2 = new List<devDept.Geometry.Segment2D>();
        for (int index1 = 0; index1 < list.Count; ++index1)
        {
            for (int index2 = 0; index2 < list[index1].Points.Length - 1; ++index2)
            {
                devDept.Geometry.Segment2D segment2D = new devDept.Geometry.Segment2D(list[index1].Points[index2], list[index1].Points[index2 + 1]);
                if (devDept.Geometry.Utility.Compare(segment2D.P0.X, segment2D.P1.X) == 0)
                    segment2DList1.Add(segment2D);
                else if (devDept.Geometry.Utility.Compare(segment2D.P0.Y, segment2D.P1.Y) == 0)
                    segment2DList2.Add(segment2D);
            }
        }
        // Scaled copies of the kept polygons. Every point must be a Surface.PolygonPoint, or the
        // cast throws into the catch; its TrimCurveIndex is carried over for AddTrimCurvePoints.
        devDept.Geometry.Polygon2D[] polygonArray = new devDept.Geometry.Polygon2D[list.Count];
        for (int index1 = 0; index1 < list.Count; ++index1)
        {
            polygonArray[index1] = new devDept.Geometry.Polygon2D(list[index1].VertexCount);
            for (int index2 = 0; index2 < list[index1].VertexCount; ++index2)
            {
                devDept.Eyeshot.Entities.Surface.PolygonPoint point = (devDept.Eyeshot.Entities.Surface.PolygonPoint)list[index1].Points[index2];
                devDept.Eyeshot.Entities.Surface.PolygonPoint polygonPoint = new devDept.Eyeshot.Entities.Surface.PolygonPoint(point.X * scaleU, point.Y * scaleV, point.TrimCurveIndex);
                polygonArray[index1].Points[index2] = polygonPoint;
            }
            // The bounding rectangle is refreshed for the scaled points.
            polygonArray[index1].UpdateBoundingRect();
        }

        Graph res;
        SplitRegion gridRegion;

        try
        {
            res = new Graph();
            bool isTrimmed = s.IsTrimmed;
            // fastMesh holds for an untrimmed surface or a single convex contour.
            // BuildSphericalGrid skips its crossing tests only when the surface is also untrimmed.
            bool fastMesh = !isTrimmed || isTrimmed && list.Count == 1 && list[0].IsConvex();
            gridRegion = null;
            if (sourceVectorLengths == null)
            {
                // Spheres, and tori (tested inside this branch), get a regular parameter grid.
                // Step counts come from NumberOfSegments with half the chordal tolerance and a
                // quarter-pi angle limit.
                if (s is devDept.Eyeshot.Entities.SphericalSurface)
                {
                    devDept.Eyeshot.Entities.SphericalSurface spherical = (devDept.Eyeshot.Entities.SphericalSurface)s;
                    double length = spherical.Generatrix.Domain.Length;
                    int uSteps;
                    int vSteps;
                    // Tori use MajorRadius + MinorRadius for U, and the scaled step sizes are kept
                    // within a 20:1 ratio. Example: a scaled U extent of 100 over 2 steps (50
                    // each) against a V step of 1 gives 100 / 20 = 5 U steps.
                    if (s is devDept.Eyeshot.Entities.ToroidalSurface)
                    {
                        devDept.Eyeshot.Entities.ToroidalSurface toroidalSurface = (devDept.Eyeshot.Entities.ToroidalSurface)s;
                        uSteps = devDept.Geometry.Utility.NumberOfSegments(toroidalSurface.MajorRadius + toroidalSurface.MinorRadius, toroidalSurface.Angle.Length, chordalTol / 2.0, Math.PI * 0.25);
                        vSteps = devDept.Geometry.Utility.NumberOfSegments(toroidalSurface.MinorRadius, length, chordalTol / 2.0, Math.PI * 0.25);
                        double uStepSize = spherical.Angle.Length * scaleU / uSteps;
                        double vStepSize = length * scaleV / vSteps;
                        if (uStepSize > 20.0 * vStepSize)
                            uSteps = (int)(spherical.Angle.Length * scaleU / (20.0 * vStepSize));
                        else if (vStepSize > 20.0 * uStepSize)
                            vSteps = (int)(length * scaleV / (20.0 * uStepSize));
                    }
                    else
                    {
                        // Spheres get one extra U step.
                        uSteps = devDept.Geometry.Utility.NumberOfSegments(spherical.Radius, spherical.Angle.Length, chordalTol / 2.0, Math.PI * 0.25) + 1;
                        vSteps = devDept.Geometry.Utility.NumberOfSegments(spherical.Radius, length, chordalTol / 2.0, Math.PI * 0.25);
                    }
                    // Each step count is capped at 1024.
                    if (uSteps > 1024)
                        uSteps = 1024;
                    if (vSteps > 1024)
                        vSteps = 1024;
                    BuildSphericalGrid(s, scaleU, scaleV, segment2DList1, segment2DList2, res, polygonArray, s.Trimming.ContourList, uSteps, vSteps, fastMesh, isTrimmed);
                }
                else if (!gridAligned)
                {
                    // Only exact Surface instances, and revolved surfaces of V degree above 1, get
                    // the adaptive grid. It is built from the unscaled list, which ClampPolygons
                    // changes in place.
                    if (s.GetType() == typeof(devDept.Eyeshot.Entities.Surface) || s.GetType() == typeof(devDept.Eyeshot.Entities.RevolvedSurface) && s.DegreeV > 1)
                        BuildGridConstraints(s, chordalTol, angularTol, list, res, out gridRegion);
                }
            }
            // Inserts points along trim-curve edges into the scaled polygons, in place.
            AddTrimCurvePoints(s, polygonArray, s.Trimming.ContourList, scaleU, scaleV, sourceVectorLengths);
            devDept.Geometry.Point2D[] averages = null;
            devDept.Geometry.IndexTriangle[] triangles = null;
            // A positive edgeLength hands the scaled polygons to a face mesher.
            if (edgeLength > 0.0)
                MeshWithFaceMesher(s, sourceVectorLengths, polygonArray, out averages, out triangles, c, scaleU, scaleV);
            else
            {
                bool meshed = false;
                // The grid is in unscaled coordinates, so the polygons are scaled back first.
                if (gridRegion != null)
                {
                    foreach (devDept.Geometry.Polygon2D polygon2D in polygonArray)
                    {
                        foreach (devDept.Geometry.Point2D point2D in polygon2D.Points)
                        {
                            point2D.X = point2D.X / scaleU;
                            point2D.Y = point2D.Y / scaleV;
                        }
                    }
                    // TryMeshWithGrid returns vertices already in domain coordinates. A success
                    // therefore sets both scales to 1 for EvaluateVertex, which divides by them.
                    meshed = TryMeshWithGrid(s, chordalTol, res, polygonArray, gridRegion, out averages, out triangles);
                    if (meshed)
                    {
                        scaleU = 1.0;
                        scaleV = 1.0;
                    }
                    else
                    {
                        // On failure, grid nodes (added unscaled by BuildGridConstraints) and
                        // polygon points are scaled again and node ids reset to 0, so the fallback
                        // triangulates them together in scaled space.
                        foreach (TaggedPlanePoint node in res.GetElements())
                        {
                            node.SetId(0);
                            node.SetX(node.GetX() * scaleU);
                            node.SetY(node.GetY() * scaleV);
                        }
                        foreach (devDept.Geometry.Polygon2D polygon2D in polygonArray)
                        {
                            foreach (devDept.Geometry.Point2D point2D in polygon2D.Points)
                            {
                                point2D.X = point2D.X * scaleU;
                                point2D.Y = point2D.Y * scaleV;
                            }
                        }
                    }
                }
                if (!meshed)
                {
                    // Plain triangulation of the contours together with whatever grid nodes and
                    // edges res already holds.
                    AddContours(res, polygonArray);
                    Triangulate(res, out averages, out triangles);
                }
            }
            // Filled lazily by EvaluateVertex; entries stay null for vertices that no triangle
            // uses.
            devDept.Geometry.Point3D[] vertices = new devDept.Geometry.Point3D[averages.Length];
            List<devDept.Geometry.IndexTriangle> list1 = new List<devDept.Geometry.IndexTriangle>(triangles);
            // When aeww() is true, triangles with two coincident 3D corners skip the normal
            // adjustments below but stay in the list. The other triangles get the pole checks.
            bool flag = s.aeww();
            // Triangles are processed from last to first. Vertex objects are shared, so a normal
            // changed for one triangle is already changed when a neighbour visits it.
            for (int index1 = list1.Count - 1; index1 > -1; --index1)
            {
                devDept.Geometry.IndexTriangle it = list1[index1];
                devDept.Geometry.Vector3D[] normalsArr = new devDept.Geometry.Vector3D[3]
                {
                    EvaluateVertex(it.V1, averages, vertices, s, scaleU, scaleV),
                    EvaluateVertex(it.V2, averages, vertices, s, scaleU, scaleV),
                    EvaluateVertex(it.V3, averages, vertices, s, scaleU, scaleV)
                };
                if (flag)
                {
                    devDept.Geometry.Point3D point3D1 = vertices[it.V1];
                    devDept.Geometry.Point3D point3D2 = vertices[it.V2];
                    devDept.Geometry.Point3D point3D3 = vertices[it.V3];
                    if (point3D1 == point3D2 || point3D2 == point3D3 || point3D3 == point3D1)
                        continue;
                }
                devDept.Geometry.PointNormalUv point1 = (devDept.Geometry.PointNormalUv)vertices[it.V1];
                devDept.Geometry.PointNormalUv point2 = (devDept.Geometry.PointNormalUv)vertices[it.V2];
                devDept.Geometry.PointNormalUv point3 = (devDept.Geometry.PointNormalUv)vertices[it.V3];
                // Cones: a null normal from EvaluateVertex (degenerate derivatives) is replaced by
                // the first non-null normal in the same triangle.
                if (s is devDept.Eyeshot.Entities.ConicalSurface)
                {
                    devDept.Geometry.Vector3D vector3D = normalsArr.First(tv => tv != (devDept.Geometry.Vector3D)null);
                    for (int index2 = 0; index2 < 3; ++index2)
                    {
                        if (normalsArr[index2] == (devDept.Geometry.Vector3D)null)
                        {
                            switch (index2)
                            {
                                case 0:
                                    point1.Nx = vector3D.X;
                                    point1.Ny = vector3D.Y;
                                    point1.Nz = vector3D.Z;
                                    continue;
                                case 1:
                                    point2.Nx = vector3D.X;
                                    point2.Ny = vector3D.Y;
                                    point2.Nz = vector3D.Z;
                                    continue;
                                case 2:
                                    point3.Nx = vector3D.X;
                                    point3.Ny = vector3D.Y;
                                    point3.Nz = vector3D.Z;
                                    continue;
                                default:
                                    continue;
                            }
                        }
                    }
                }
                else if (flag)
                {
                    // Each of the Point3D fields bottomEdge, rightEdge, leftEdge and topEdge is
                    // tried as a pole; null ones are ignored inside FixPoleNormals.
                    FixPoleNormals(s.bottomEdge, it, vertices);
                    FixPoleNormals(s.rightEdge, it, vertices);
                    FixPoleNormals(s.leftEdge, it, vertices);
                    FixPoleNormals(s.topEdge, it, vertices);
                }
                // Exact Surface instances with adkc and aejd above 1: any vertex normal more than
                // 90 degrees from the triangle's plane normal is negated, so it agrees with the
                // triangle's winding.
                if (s.adkc > 1 && s.aejd > 1 && s.GetType() == typeof(devDept.Eyeshot.Entities.Surface))
                {
                    devDept.Geometry.Plane plane = new devDept.Geometry.Plane((devDept.Geometry.Point3D)point1, (devDept.Geometry.Point3D)point2, (devDept.Geometry.Point3D)point3);
                    if (devDept.Geometry.Vector3D.AngleBetween(plane.AxisZ, point1.Normal) > Math.PI / 2.0)
                    {
                        point1.Nx = -1.0 * point1.Nx;
                        point1.Ny = -1.0 * point1.Ny;
                        point1.Nz = -1.0 * point1.Nz;
                    }
                    if (devDept.Geometry.Vector3D.AngleBetween(plane.AxisZ, point2.Normal) > Math.PI / 2.0)
                    {
                        point2.Nx = -1.0 * point2.Nx;
                        point2.Ny = -1.0 * point2.Ny;
                        point2.Nz = -1.0 * point2.Nz;
                    }
                    if (devDept.Geometry.Vector3D.AngleBetween(plane.AxisZ, point3.Normal) > Math.PI / 2.0)
                    {
                        point3.Nx = -1.0 * point3.Nx;
                        point3.Ny = -1.0 * point3.Ny;
                        point3.Nz = -1.0 * point3.Nz;
                    }
                }
            }
            devDept.Geometry.IndexTriangle[] array = list1.ToArray();
            // Normal-based refinement only in the same adkc/aejd case, and only when no face
            // mesher was used.
            if (s.adkc > 1 && s.aejd > 1 && edgeLength == 0.0)
                RefineByNormalDeviation(ref vertices, ref array, scaleU, scaleV, s, angularTol);
            {
                devDept.Geometry.Point3D[] cleanVertices;
                // Compact produces cleanVertices from vertices and array. These feed the
                // short-edge collapse, which writes the final arrays.
                devDept.Geometry.Utility.Compact(vertices, array, out cleanVertices);
                CollapseShortBoundaryEdges(array, cleanVertices, out s.aekh, out s._vertices);
            }
        }
        catch (Exception)
        {
            // Any failure in the pipeline, such as a failed cast or an exception from
            // retriangulation, leaves the surface with an empty mesh.
            s._vertices = new devDept.Geometry.Point3D[0];
            s.aekh = new devDept.Geometry.IndexTriangle[0];
        }
    }

    /// <summary>
    /// Removes boundary edges shorter than the tolerance ComputeTolerance derives from the vertex
    /// set. An edge with no second triangle (Dad &lt; 0) is collapsed onto its V2 end. Passes
    /// repeat until one completes with no collapse.
    /// </summary>
    private void CollapseShortBoundaryEdges(
      devDept.Geometry.IndexTriangle[] indices,
      devDept.Geometry.Point3D[] vertices,
      out devDept.Geometry.IndexTriangle[] cleanIndices,
      out devDept.Geometry.Point3D[] cleanVertices)
    {
        double minLength = devDept.Geometry.Utility.ComputeTolerance((IList<devDept.Geometry.Point3D>)vertices);
        devDept.Eyeshot.MeshEditor meshEditor = new devDept.Eyeshot.MeshEditor(vertices, indices);
        bool flag = false;
        while (!flag)
        {
            flag = true;
            for (int index = 0; index < meshEditor.SharedEdges.Length; ++index)
            {
                LinkedListNode<devDept.Geometry.SharedEdge> node = meshEditor.SharedEdges[index].First;
                while (node != null)
                {
                    devDept.Geometry.SharedEdge sharedEdge = node.Value;
                    // The next list node is taken before Collapse, which can change the edge
                    // lists.
                    node = node.Next;
                    if (sharedEdge.Dad < 0 && meshEditor.Vertices[index].DistanceTo(meshEditor.Vertices[sharedEdge.V2]) < minLength && meshEditor.Collapse(index, sharedEdge, meshEditor.Vertices[sharedEdge.V2]))
                        flag = false;
                }
            }
        }
        // Apply(true) commits the edits before the cleaned triangles and vertices are read.
        meshEditor.Apply(true);
        cleanIndices = meshEditor.Triangles;
        cleanVertices = meshEditor.Vertices;
    }

    /// <summary>
    /// Copies a graph with every node mapped forward through the ArcLengthMapper. Nodes keep their
    /// order, so each edge can be rebuilt from the two element indices its Total() and Used()
    /// return.
    /// </summary>
    private Graph RemapGraph(Graph tempLayer, ArcLengthMapper converter)
    {
        Graph remapped = new Graph(tempLayer.GetElements().Count);
        remapped.GetElements().AddRange(tempLayer.GetElements().Select(node => new TaggedPlanePoint(converter.MapXForward(node.GetX()), converter.MapYForward(node.GetY()))));
        foreach (IElementSource edge in tempLayer.GetViews())
            remapped.GetViews().Add(new PairNode(remapped.GetElements()[edge.Total()], remapped.GetElements()[edge.Used()]));
        return remapped;
    }

    /// <summary>
    /// Meshes the contours together with the adaptive grid and reports whether the result is
    /// usable. Work happens in the mapped space of an ArcLengthMapper built from the grid's
    /// parameter samples. Each contour edge's start point is linked to a kept grid node on the
    /// interior side, and the points where the edge crosses grid lines are inserted and linked too.
    /// After triangulation and mapping back, those points are collapsed into the edge's end
    /// vertices, steep boundary triangles are rebuilt, and edges are flipped toward the surface
    /// normals.
    /// </summary>
    private bool TryMeshWithGrid(
      devDept.Eyeshot.Entities.Surface a,
      double tol,
      Graph tempLayer,
      devDept.Geometry.Polygon2D[] contour,
      SplitRegion ogs,
      out devDept.Geometry.Point2D[] averages,
      out devDept.Geometry.IndexTriangle[] triangles)
    {
        ArcLengthMapper converter = new ArcLengthMapper(ogs.GetParameterSamples(AxisKind.U), ogs.GetParameterSamples(AxisKind.V));
        // Only the local reference is replaced by the remapped copy; the caller's graph is not
        // changed here.
        tempLayer = RemapGraph(tempLayer, converter);
        // Grid nodes hold indices 0 to nextIndex − 1 and contour nodes are numbered from here.
        // minStartIndex keeps this boundary for the cleanup and for FlipEdgesForNormals.
        int nextIndex = tempLayer.GetElements().Count;
        int minStartIndex = nextIndex;
        // Point tolerance relative to the shorter domain side, scaled by Utility.also.
        double pointTol = Math.Min(a.DomainU.Length, a.DomainV.Length) * devDept.Geometry.Utility.also;
        devDept.Geometry.PolyRegion2D region = new devDept.Geometry.PolyRegion2D((IList<devDept.Geometry.Polygon2D>)contour);
        Queue<PendingCollapse> pendingQueue = new Queue<PendingCollapse>();
        for (int index1 = 0; index1 < contour.Length; ++index1)
        {
            devDept.Geometry.Polygon2D polygon2D = contour[index1];
            // Duplicates are removed by replacing the polygon's own Points array, which changes
            // the caller's polygon too.
            polygon2D.Points = devDept.Geometry.Utility.RemoveDuplicates<devDept.Geometry.Point2D>(polygon2D.Points, pointTol);
            // Makes the outer contour (index 0) counterclockwise and every hole clockwise: the
            // array is reversed when its clockwise test differs from whether it is a hole.
            if (devDept.Geometry.Utility.IsOrientedClockwise<devDept.Geometry.Point2D>((IList<devDept.Geometry.Point2D>)polygon2D.Points) != index1 > 0)
                Array.Reverse(polygon2D.Points);
            List<devDept.Geometry.Point2D> list = new List<devDept.Geometry.Point2D>(polygon2D.Points.Length);
            // Indices are counted in list order: the first point, then for each edge its inserted
            // points followed by its end point. The closing point gets no index of its own. The
            // numbering holds only if tempLayer.Add stores the list in that order.
            int firstIndex = nextIndex++;
            list.Add(polygon2D.Points[0]);
            for (int index2 = 1; index2 < polygon2D.Points.Length; ++index2)
            {
                int lastPointIndex = nextIndex - 1;
                devDept.Geometry.Point2D previous = polygon2D.Points[index2 - 1];
                devDept.Geometry.Point2D point = polygon2D.Points[index2];
                // Z × edge direction gives the edge's left normal. With the orientations set above
                // it points into the trimmed region, and its sign chooses which side of a grid
                // line to search for a kept node.
                devDept.Geometry.Vector3D vector3D = devDept.Geometry.Vector3D.Cross(devDept.Geometry.Vector3D.AxisZ, new devDept.Geometry.Vector3D(point.X - previous.X, point.Y - previous.Y));
                // A non-horizontal edge is linked to the grid along U and a non-vertical one along
                // V; a slanted edge gets both links.
                if (Math.Abs(point.Y - previous.Y) > 1E-12)
                {
                    devDept.Geometry.Segment2D outsideSegment = FindGridConnection(region, new ValueTuple<int, int>(index1, index2), ogs, previous, AxisKind.U, vector3D.X < 0.0, pointTol);
                    if (outsideSegment != null)
                        tempLayer.GetViews().Add(new PairNode(new TaggedPlanePoint(converter.MapXForward(outsideSegment.P0.X), converter.MapYForward(outsideSegment.P0.Y)), new TaggedPlanePoint(converter.MapXForward(outsideSegment.P1.X), converter.MapYForward(outsideSegment.P1.Y))));
                }
                if (Math.Abs(point.X - previous.X) > 1E-12)
                {
                    devDept.Geometry.Segment2D outsideSegment = FindGridConnection(region, new ValueTuple<int, int>(index1, index2), ogs, previous, AxisKind.V, vector3D.Y < 0.0, pointTol);
                    if (outsideSegment != null)
                        tempLayer.GetViews().Add(new PairNode(new TaggedPlanePoint(converter.MapXForward(outsideSegment.P0.X), converter.MapYForward(outsideSegment.P0.Y)), new TaggedPlanePoint(converter.MapXForward(outsideSegment.P1.X), converter.MapYForward(outsideSegment.P1.Y))));
                }
                List<int> pointIndices = new List<int>();
                AddGridIntersections(tempLayer, ogs, converter, region, new ValueTuple<int, int>(index1, index2), previous, point, list, pointIndices, ref nextIndex, pointTol);
                // Inserted points are queued for collapse between the edge's start index and its
                // end index. For the closing edge the end index is the contour's first index.
                if (pointIndices.Count > 0)
                {
                    int endIndex = index2 < polygon2D.Points.Length - 1 ? nextIndex : firstIndex;
                    pendingQueue.Enqueue(new PendingCollapse(lastPointIndex, endIndex, pointIndices));
                }
                list.Add(point);
                if (index2 < polygon2D.Points.Length - 1)
                    ++nextIndex;
            }
            // Every contour after the first is added as a hole.
            tempLayer.Add(new ModelNode2(list.Select(pt => new TaggedPlanePoint(converter.MapXForward(pt.X), converter.MapYForward(pt.Y)))), index1 > 0);
        }
        // Indices from minStartIndex up to this count are contour points and their inserted
        // points.
        int contourEndIndex = tempLayer.GetElements().Count;
        Triangulate(tempLayer, out averages, out triangles);
        // Maps the triangulated positions back to domain coordinates; the mesh is then built from
        // them as points with zero Z.
        converter.MapInverse((IList<devDept.Geometry.Point2D>)averages);
        devDept.Geometry.Point3D[] source = new devDept.Geometry.Point3D[averages.Length];
        for (int index = 0; index < averages.Length; ++index)
        {
            devDept.Geometry.Point2D average = averages[index];
            source[index] = new devDept.Geometry.Point3D(average.X, average.Y);
        }
        TriangulationMesh mesh = new TriangulationMesh(source, triangles);
        // Each pending entry merges its inserted points away. Points first move into the start
        // vertex while each collapse is valid and its quality is not worse than collapsing toward
        // the end. The remaining points then go into the end vertex.
        while (pendingQueue.Count > 0)
        {
            PendingCollapse pending = pendingQueue.Dequeue();
            int start = pending.StartNode;
            int end = pending.EndNode;
            devDept.Geometry.Point3D startPos = mesh.Vertices[start];
            devDept.Geometry.Point3D endPos = mesh.Vertices[end];
            // An entry is left alone when both its end vertices pass a.aewv.
            if (!a.aewv((devDept.Geometry.Point2D)startPos, pointTol) || !a.aewv((devDept.Geometry.Point2D)endPos, pointTol))
            {
                int collapsed = 0;
                foreach (int iv in pending.PendingIndices)
                {
                    // Average quality if the point is merged into start versus into end.
                    double startQuality = AverageQualityAfterCollapse(start, iv, mesh);
                    double endQuality = AverageQualityAfterCollapse(end, iv, mesh);
                    if (!IsCollapseValid(start, iv, mesh))
                        break;
                    if (endQuality < startQuality)
                        break;
                    if (!mesh.Collapse(start, iv, startPos))
                        break;
                    // If the collapse kept iv rather than start, later collapses continue from iv.
                    if (mesh.IsVertexDead(start))
                        start = iv;
                    ++collapsed;
                }
                bool retriangulate = false;
                // The remaining points, from the last one back to the first not merged toward
                // start, go into the end vertex.
                for (int index1 = pending.PendingIndices.Count - 1; index1 >= collapsed; --index1)
                {
                    int index2 = pending.PendingIndices[index1];
                    // An invalid collapse is still performed, but the fan around end is rebuilt
                    // afterwards.
                    if (!IsCollapseValid(end, index2, mesh))
                        retriangulate = true;
                    // If the plain collapse fails, the vertex opposite the edge in its Mum
                    // triangle is dissolved (when Dissolvable3 allows) and the collapse retried.
                    // Any failure here returns false, so the caller falls back.
                    if (!mesh.Collapse(end, index2, endPos))
                    {
                        devDept.Geometry.SharedEdge edge = mesh.GetEdge(index2, end);
                        if (edge == null)
                            return false;
                        int opposite = TriangleTopology.foo(mesh.Triangles[edge.Mum], index2, end);
                        if (!mesh.Dissolvable3(opposite))
                            return false;
                        mesh.Dissolve3(opposite);
                        if (!mesh.Collapse(end, index2, endPos))
                            return false;
                    }
                    // When end is the vertex that disappears, the survivor becomes the new end,
                    // and a next queued entry that starts at the old end is retargeted.
                    if (mesh.IsVertexDead(end))
                    {
                        if (pendingQueue.Count > 0)
                        {
                            PendingCollapse peek = pendingQueue.Peek();
                            if (peek.StartNode == end)
                                peek.StartNode = index2;
                        }
                        end = index2;
                    }
                }
                // Rebuilds the star of end: its adjacent triangles are sorted and their ring
                // collected. The ring is end, then TriangleTopology.foq of the first triangle,
                // then fos of every triangle. The triangles are deleted and the ring
                // retriangulated into the freed slots.
                if (retriangulate)
                {
                    mesh.SortAdjacency(end);
                    List<int> intList = new List<int>(mesh.Adjacency[end].Count + 3)
                    {
                      end
                    };
                    foreach (int triangleIndex in mesh.Adjacency[end])
                    {
                        devDept.Geometry.IndexTriangle triangle = mesh.Triangles[triangleIndex];
                        if (intList.Count == 1)
                            intList.Add(TriangleTopology.foq(triangle, end));
                        intList.Add(TriangleTopology.fos(triangle, end));
                    }
                    int[] array = mesh.Adjacency[end].ToArray();
                    foreach (int triangleIndex in array)
                        mesh.DeleteTriangle(triangleIndex, true);
                    RetriangulatePolygon(mesh, intList, array);
                }
            }
        }
        devDept.Geometry.Point3D[] vertices = new devDept.Geometry.Point3D[averages.Length];
        devDept.Geometry.Vector3D[] normals = new devDept.Geometry.Vector3D[averages.Length];
        // Dead vertices keep null entries in both arrays.
        for (int index = 0; index < vertices.Length; ++index)
        {
            if (!mesh.IsVertexDead(index))
            {
                devDept.Geometry.Point3D uv = mesh.Vertices[index];
                // Normals and 3D points are evaluated at each live vertex's final UV.
                normals[index] = a.NormalAt((devDept.Geometry.Point2D)uv);
                vertices[index] = a.PointAt((devDept.Geometry.Point2D)uv);
            }
        }
        FixFlippedNormals(mesh.Triangles, normals);
        // Repeats until a pass changes nothing. A boundary edge at least tol long in 3D is checked
        // when its opposite vertex is not a contour point and projects within 5% to 95% along the
        // edge. If that triangle's normal differs by more than 72 degrees (2π/5) from the mean of
        // its vertex normals, the opposite vertex is removed.
        bool done = false;
        while (!done)
        {
            done = true;
            for (int vertexIndex = 0; vertexIndex < mesh.SharedEdges.Length; ++vertexIndex)
            {
                LinkedListNode<devDept.Geometry.SharedEdge> node = mesh.SharedEdges[vertexIndex].First;
                while (node != null)
                {
                    devDept.Geometry.SharedEdge sharedEdge = node.Value;
                    node = node.Next;
                    if (sharedEdge.Mum >= 0 && sharedEdge.Dad < 0 && vertices[vertexIndex].DistanceTo(vertices[sharedEdge.V2]) >= tol)
                    {
                        devDept.Geometry.IndexTriangle indexTriangle = mesh.Triangles[sharedEdge.Mum];
                        int opposite = TriangleTopology.foo(indexTriangle, vertexIndex, sharedEdge.V2);
                        // Contour points, indices minStartIndex up to contourEndIndex, are never
                        // removed here.
                        if (opposite < minStartIndex || opposite >= contourEndIndex)
                        {
                            // Projection parameter of the opposite vertex onto the edge, in domain
                            // coordinates.
                            double t = new devDept.Geometry.Segment2D((devDept.Geometry.Point2D)mesh.Vertices[vertexIndex], (devDept.Geometry.Point2D)mesh.Vertices[sharedEdge.V2]).Project(mesh.Vertices[opposite]);
                            if (t >= 0.05 && t <= 0.95)
                            {
                                devDept.Geometry.Vector3D vector3D = ComputeTriangleNormal(vertices, indexTriangle.V1, indexTriangle.V2, indexTriangle.V3);
                                devDept.Geometry.Vector3D rhs = (normals[vertexIndex] + normals[sharedEdge.V2] + normals[opposite]) / 3.0;
                                rhs.Normalize();
                                if (devDept.Geometry.Vector3D.AngleBetween(vector3D, rhs) > Math.PI * 2.0 / 5.0)
                                {
                                    // The vertex's ring (Cell) is taken before its triangles are
                                    // deleted, then retriangulated into the freed slots.
                                    int[] cell = mesh.Cell(opposite);
                                    int[] array = mesh.Adjacency[opposite].ToArray();
                                    foreach (int triangleIndex in array)
                                        mesh.DeleteTriangle(triangleIndex, true);
                                    mesh.DeleteOrphanVertex(opposite);
                                    RetriangulatePolygon(mesh, cell, array);
                                    done = false;
                                }
                            }
                        }
                    }
                }
            }
        }
        // Commits the edits before the edge flips and before the arrays are read.
        mesh.Apply(true);
        FlipEdgesForNormals(mesh, a, minStartIndex, pointTol);
        averages = mesh.Vertices;
        triangles = mesh.Triangles;
        // Success only if every final triangle passes mesh.gpf.
        return Enumerable.All(triangles, new Func<devDept.Geometry.IndexTriangle, bool>(mesh.gpf));
    }

    /// <summary>
    /// Triangulates a ring of mesh vertices by their X/Y positions and writes the triangles into
    /// the given slots, mapping local indices back through poly. More triangles than slots throws
    /// an EyeshotException. Slots left over are not written.
    /// </summary>
    private void RetriangulatePolygon(
      devDept.Eyeshot.MeshEditor editor,
      IList<int> poly,
      IList<int> triIndices)
    {
        Graph graph = new Graph();
        TaggedPlanePoint[] nds = new TaggedPlanePoint[poly.Count];
        for (int index = 0; index < nds.Length; ++index)
        {
            devDept.Geometry.Point3D vertex = editor.Vertices[poly[index]];
            nds[index] = new TaggedPlanePoint(vertex.X, vertex.Y);
        }
        devDept.Geometry.IndexTriangle[] triangles;
        graph.Add(new ModelNode2((IEnumerable<TaggedPlanePoint>)nds), false);
        devDept.Geometry.Point2D[] averages;
        Triangulate(graph, out averages, out triangles);
        if (triangles.Length > triIndices.Count)
            throw new devDept.Eyeshot.EyeshotException(StringResources.GetString(923226026));
        for (int index = 0; index < triangles.Length; ++index)
        {
            devDept.Geometry.IndexTriangle indexTriangle = triangles[index];
            editor.ReplaceTriangle(triIndices[index], new devDept.Geometry.IndexTriangle(poly[indexTriangle.V1], poly[indexTriangle.V2], poly[indexTriangle.V3]));
        }
    }

    /// <summary>
    /// Negates at most one normal per triangle: the one more than 0.8π (144 degrees) from both
    /// others. Normals are negated in place, so later triangles sharing the vertex see the change.
    /// Triangles with any null normal are skipped.
    /// </summary>
    private static void FixFlippedNormals(
      devDept.Geometry.IndexTriangle[] indices,
      devDept.Geometry.Vector3D[] normals)
    {
        foreach (devDept.Geometry.IndexTriangle index in indices)
        {
            devDept.Geometry.Vector3D normal1 = normals[index.V1];
            devDept.Geometry.Vector3D normal2 = normals[index.V2];
            devDept.Geometry.Vector3D normal3 = normals[index.V3];
            if (!(normal1 == (devDept.Geometry.Vector3D)null) && !(normal2 == (devDept.Geometry.Vector3D)null) && !(normal3 == (devDept.Geometry.Vector3D)null))
            {
                double angle12 = devDept.Geometry.Vector3D.AngleBetween(normal1, normal2);
                double angle13 = devDept.Geometry.Vector3D.AngleBetween(normal1, normal3);
                double angle23 = devDept.Geometry.Vector3D.AngleBetween(normal2, normal3);
                if (angle12 > Math.PI * 0.8 && angle13 > Math.PI * 0.8)
                    normal1.Negate();
                else if (angle12 > Math.PI * 0.8 && angle23 > Math.PI * 0.8)
                    normal2.Negate();
                else if (angle13 > Math.PI * 0.8 && angle23 > Math.PI * 0.8)
                    normal3.Negate();
            }
        }
    }

    /// <summary>
    /// True if checkSeg hits any contour edge (by EdgeSegment.njo with tolerance tol) other than
    /// the one curId names. curId is given as (contour index, index of the edge's end point).
    /// </summary>
    private bool IntersectsContour(
      EdgeSegment checkSeg,
      devDept.Geometry.PolyRegion2D contour,
      ValueTuple<int, int> curId,
      double tol)
    {
        for (int index = 0; index < contour.ContourList.Count; ++index)
        {
            devDept.Geometry.Polygon2D contour1 = contour.ContourList[index];
            for (int idx = 1; idx < contour1.Points.Length; ++idx)
            {
                if (index != curId.Item1 || idx != curId.Item2)
                {
                    if (checkSeg.njo(contour1.Points[idx - 1], contour1.Points[idx], tol, out double _))
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Finds the kept grid node that a contour point links to along the given direction. For V the
    /// coordinates are swapped, so u always runs along the grid line and v across it. A grid line
    /// within tol of v whose span covers u is walked to a kept node on the upRight side. Returns
    /// null when no line or node is found, or when the link would cross another contour edge.
    /// </summary>
    private devDept.Geometry.Segment2D FindGridConnection(
      devDept.Geometry.PolyRegion2D contour,
      ValueTuple<int, int> curId,
      SplitRegion ogs,
      devDept.Geometry.Point2D curPoint,
      AxisKind dir,
      bool upRight,
      double tol)
    {
        double u = curPoint.X;
        double v = curPoint.Y;
        if (dir == AxisKind.V)
            devDept.Geometry.Utility.Swap<double>(ref u, ref v);
        GridEdge itr;
        if (!FindEdgeAt(ogs, dir, v, u, tol, out itr))
            return null;
        QuadNode2 node;
        if (!FindMarkedNode(itr, u, upRight, out node))
            return null;
        // Candidate link from the contour point to the node, along the edge's direction wov.
        EdgeSegment checkSeg = new EdgeSegment(curPoint, (devDept.Geometry.Point2D)node, itr.wov);
        return IntersectsContour(checkSeg, contour, curId, tol) ? null : new devDept.Geometry.Segment2D(curPoint, (devDept.Geometry.Point2D)node);
    }

    /// <summary>
    /// Takes the first grid edge within tol of v whose wow interval, widened by tol at both ends,
    /// contains u.
    /// </summary>
    private bool FindEdgeAt(SplitRegion ogs, AxisKind dir, double v, double u, double tol, out GridEdge itr)
    {
        List<GridEdge> edges = CollectGridEdges(ogs, dir, v - tol, v + tol);
        itr = null;
        foreach (GridEdge edge in edges)
        {
            if (edge.wow.Low - tol <= u && edge.wow.High + tol >= u)
            {
                itr = edge;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Tests whether collapsing removed into intact leaves every surviving neighbour triangle
    /// passing mesh.gpf. Triangles that already contain intact are skipped, because the collapse
    /// deletes them; the others are checked with removed replaced by intact.
    /// </summary>
    private bool IsCollapseValid(int intact, int removed, TriangulationMesh mesh)
    {
        foreach (int triangleIndex in mesh.Adjacency[removed])
        {
            devDept.Geometry.IndexTriangle indexTriangle = mesh.Triangles[triangleIndex];
            if (!TriangleTopology.fon(indexTriangle, intact))
            {
                int index2 = indexTriangle.V1 == removed ? intact : indexTriangle.V1;
                int index3 = indexTriangle.V2 == removed ? intact : indexTriangle.V2;
                int index4 = indexTriangle.V3 == removed ? intact : indexTriangle.V3;
                if (!mesh.gpf(index2, index3, index4))
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Mean Triangle.Quality of the triangles left around removed after collapsing it into kept,
    /// using the same substitution as IsCollapseValid. When every triangle around removed contains
    /// kept, count is 0 and the result is NaN; the caller's endQuality &lt; startQuality test is
    /// then false.
    /// </summary>
    private double AverageQualityAfterCollapse(int kept, int removed, TriangulationMesh mesh)
    {
        double qualitySum = 0.0;
        double count = 0.0;
        foreach (int triangleIndex in mesh.Adjacency[removed])
        {
            devDept.Geometry.IndexTriangle indexTriangle = mesh.Triangles[triangleIndex];
            if (!TriangleTopology.fon(indexTriangle, kept))
            {
                int index2 = indexTriangle.V1 == removed ? kept : indexTriangle.V1;
                int index3 = indexTriangle.V2 == removed ? kept : indexTriangle.V2;
                int index4 = indexTriangle.V3 == removed ? kept : indexTriangle.V3;
                qualitySum += devDept.Eyeshot.Entities.Triangle.Quality(mesh.Vertices[index2], mesh.Vertices[index3], mesh.Vertices[index4]);
                ++count;
            }
        }
        return qualitySum / count;
    }

    /// <summary>
    /// Collects the points where segment p1–p2 crosses grid lines: U lines when Y changes, V lines
    /// when X changes. Both directions fill one list ordered by distance from p1, which is then
    /// appended to points; indices for the new points come from idx.
    /// </summary>
    private void AddGridIntersections(
      Graph tempLayer,
      SplitRegion ogs,
      ArcLengthMapper converter,
      devDept.Geometry.PolyRegion2D contour,
      ValueTuple<int, int> curId,
      devDept.Geometry.Point2D p1,
      devDept.Geometry.Point2D p2,
      List<devDept.Geometry.Point2D> points,
      List<int> pointIndices,
      ref int idx,
      double tol)
    {
        List<devDept.Geometry.Point2D> point2DList = new List<devDept.Geometry.Point2D>();
        if (Math.Abs(p1.Y - p2.Y) > 1E-12)
            AddGridIntersectionsInDirection(point2DList, ogs, converter, tempLayer, contour, curId, p1, p2, AxisKind.U, pointIndices, ref idx, tol);
        if (Math.Abs(p1.X - p2.X) > 1E-12)
            AddGridIntersectionsInDirection(point2DList, ogs, converter, tempLayer, contour, curId, p1, p2, AxisKind.V, pointIndices, ref idx, tol);
        points.AddRange(point2DList);
    }

    /// <summary>
    /// For each grid line between the segment's end coordinates, finds the crossing with
    /// EdgeSegment.njo. Each kept crossing is linked to a kept grid node on the interior side when
    /// that link crosses no contour. It is then inserted at its sorted place and given the next
    /// index, whether or not a link was made.
    /// </summary>
    private void AddGridIntersectionsInDirection(
      List<devDept.Geometry.Point2D> added,
      SplitRegion ogs,
      ArcLengthMapper converter,
      Graph tempLayer,
      devDept.Geometry.PolyRegion2D contour,
      ValueTuple<int, int> curId,
      devDept.Geometry.Point2D p1,
      devDept.Geometry.Point2D p2,
      AxisKind dir,
      List<int> pointIndices,
      ref int idx,
      double tol)
    {
        DistanceComparer comparer = new DistanceComparer(p1);
        double start = dir == AxisKind.U ? p1.Y : p1.X;
        double end = dir == AxisKind.U ? p2.Y : p2.X;
        foreach (GridEdge gridEdge in CollectGridEdges(ogs, dir, start, end))
        {
            EdgeSegment segClip = new EdgeSegment(gridEdge.wow, gridEdge.wox, gridEdge.wov);
            double t;
            if (segClip.njo(p1, p2, tol, out t))
            {
                devDept.Geometry.Point2D p = segClip.njp(t);
                devDept.Geometry.Vector3D vector3D = devDept.Geometry.Vector3D.Cross(devDept.Geometry.Vector3D.AxisZ, new devDept.Geometry.Vector3D(p2.X - p1.X, p2.Y - p1.Y));
                // Crossings within tol of the segment's own end points are left to those points.
                if (p.DistanceTo(p2) >= tol && p.DistanceTo(p1) >= tol)
                {
                    // BinarySearch with DistanceComparer keeps added ordered by distance from p1.
                    // A negative result is the complement of the insertion index, and a crossing
                    // at an equal distance is dropped.
                    int index = added.BinarySearch(p, comparer);
                    if (index < 0)
                    {
                        int insertAt = ~index;
                        // Also dropped when within tol of the neighbour on either side, so a point
                        // where a U and a V line meet is inserted once.
                        if (insertAt >= added.Count || added[insertAt].DistanceTo(p) >= tol)
                        {
                            if (insertAt <= 0 || added[insertAt - 1].DistanceTo(p) >= tol)
                            {
                                if (FindMarkedNode(gridEdge, t, dir == AxisKind.U ? vector3D.X < 0.0 : vector3D.Y < 0.0, out QuadNode2 rov) && !IntersectsContour(new EdgeSegment((devDept.Geometry.Point2D)rov, p, dir), contour, curId, tol))
                                    tempLayer.GetViews().Add(new PairNode(new TaggedPlanePoint(converter.MapXForward(rov.X), converter.MapYForward(rov.Y)), new TaggedPlanePoint(converter.MapXForward(p.X), converter.MapYForward(p.Y))));
                                added.Insert(insertAt, p);
                                pointIndices.Add(idx++);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks from one end of a grid edge (woz when upReg, woy otherwise) through neighbouring
    /// nodes. It stops at a node with rem true whose coordinate along the edge is on the requested
    /// side of val: below it when upReg, at or above it otherwise. It gives up after more than two
    /// steps land on that side without success, or when it runs out of nodes. Every node reached
    /// must already have rem set, since rem.Value is read.
    /// </summary>
    private bool FindMarkedNode(GridEdge itr, double val, bool upReg, out QuadNode2 rov)
    {
        rov = null;
        QuadNode2 node = upReg ? itr.woz : itr.woy;
        int crossings = 0;
        // Signed offset of the current node from val along the edge's direction wov.
        double offset = (itr.wov == AxisKind.U ? node.X : node.Y) - val;
        while ((devDept.Geometry.Point2D)node != (devDept.Geometry.Point2D)null && (offset < 0.0 != upReg || !node.rem.Value))
        {
            if (itr.wov == AxisKind.U)
            {
                // U edges step through req or SouthEast, V edges through NorthEast or NorthWest.
                node = upReg ? node.req : node.SouthEast;
                if ((devDept.Geometry.Point2D)node != (devDept.Geometry.Point2D)null)
                {
                    offset = node.X - val;
                    if (offset < 0.0 == upReg)
                        ++crossings;
                }
            }
            else
            {
                node = upReg ? node.NorthEast : node.NorthWest;
                if ((devDept.Geometry.Point2D)node != (devDept.Geometry.Point2D)null)
                {
                    offset = node.Y - val;
                    if (offset < 0.0 == upReg)
                        ++crossings;
                }
            }
            if (crossings > 2)
                return false;
        }
        rov = node;
        return (devDept.Geometry.Point2D)node != (devDept.Geometry.Point2D)null;
    }

    /// <summary>
    /// Orders start and end and returns no edges for an empty range; otherwise gathers the region
    /// tree's dividing lines within the range, in tree order.
    /// </summary>
    private List<GridEdge> CollectGridEdges(SplitRegion ogs, AxisKind dir, double start, double end)
    {
        if (end < start)
            devDept.Geometry.Utility.Swap<double>(ref end, ref start);
        List<GridEdge> itrs = new List<GridEdge>();
        if (end == start)
            return itrs;
        CollectGridEdges(ogs, itrs, dir, start, end);
        return itrs;
    }

    /// <summary>
    /// Descends the region tree, skipping leaves and the subtrees rejected by the bounds tests
    /// below. At a region split in a direction other than dir, the dividing line is added when its
    /// wox lies between start and end. For U that line is the left child's bottom edge, for V its
    /// right edge.
    /// </summary>
    private void CollectGridEdges(SplitRegion ogs, List<GridEdge> itrs, AxisKind dir, double start, double end)
    {
        if (ogs.IsLeaf())
            return;
        if (dir == AxisKind.U && (ogs.TopEdge.wox >= end || ogs.BottomEdge.wox <= start))
            return;
        if (dir == AxisKind.V && (ogs.LeftEdge.wox >= end || ogs.RightEdge.wox <= start))
            return;
        if (ogs.SplitDirection != dir)
        {
            GridEdge edge = dir == AxisKind.U ? ogs.Left.BottomEdge : ogs.Left.RightEdge;
            if (edge.wox >= start && edge.wox <= end)
                itrs.Add(edge);
        }
        CollectGridEdges(ogs.Left, itrs, dir, start, end);
        CollectGridEdges(ogs.Right, itrs, dir, start, end);
    }

    /// <summary>
    /// Flips interior edges so the triangles follow the surface better. Only edges with at least
    /// one end at index startIdx or above are considered, and a flip only when both resulting
    /// triangles pass gpf. It is taken at once when either current triangle fails gpf. Otherwise,
    /// when neither end passes surface.aewv, it is taken if it lowers the normal deviation by at
    /// least 5 degrees and its fold angle drops or is below 0.8 × Utility.alsp. Passes repeat until
    /// nothing flips.
    /// </summary>
    private static void FlipEdgesForNormals(
      TriangulationMesh mesh,
      devDept.Eyeshot.Entities.Surface surface,
      int startIdx,
      double tol)
    {
        devDept.Geometry.Point3D[] points = new devDept.Geometry.Point3D[mesh.Vertices.Length];
        devDept.Geometry.Vector3D[] normals = new devDept.Geometry.Vector3D[mesh.Vertices.Length];
        for (int index = 0; index < mesh.Vertices.Length; ++index)
        {
            points[index] = surface.PointAt((devDept.Geometry.Point2D)mesh.Vertices[index]);
            normals[index] = surface.NormalAt((devDept.Geometry.Point2D)mesh.Vertices[index]);
        }
        FixFlippedNormals(mesh.Triangles, normals);
        bool done = false;
        while (!done)
        {
            done = true;
            for (int vertexIndex = 0; vertexIndex < mesh.SharedEdges.Length; ++vertexIndex)
            {
                LinkedListNode<devDept.Geometry.SharedEdge> node = mesh.SharedEdges[vertexIndex].First;
                while (node != null)
                {
                    devDept.Geometry.SharedEdge edge = node.Value;
                    node = node.Next;
                    if (edge.Dad >= 0 && (edge.V2 >= startIdx || vertexIndex >= startIdx))
                    {
                        devDept.Geometry.IndexTriangle mum = mesh.Triangles[edge.Mum];
                        devDept.Geometry.IndexTriangle dad = mesh.Triangles[edge.Dad];
                        // Four corners of the quad around the shared edge between vertexIndex and
                        // V2.
                        int[] corners = devDept.Eyeshot.MeshEditor.Quad(mum, dad, vertexIndex, edge.V2);
                        if (mesh.gpf(corners[1], corners[2], corners[3]) && mesh.gpf(corners[3], corners[0], corners[1]))
                        {
                            if (!mesh.gpf(mum) || !mesh.gpf(dad))
                            {
                                if (mesh.Flip(vertexIndex, edge))
                                    done = false;
                            }
                            else if (!surface.aewv((devDept.Geometry.Point2D)mesh.Vertices[vertexIndex], tol) && !surface.aewv((devDept.Geometry.Point2D)mesh.Vertices[edge.V2], tol))
                            {
                                // The same corners started one later, so the diagonal runs 1–3
                                // instead of 0–2. QuadFoldAngle and QuadNormalDeviation split the
                                // quad at indices 0 and 2.
                                int[] flipped = new int[4]
                                {
                                    corners[1],
                                    corners[2],
                                    corners[3],
                                    corners[0]
                                };
                                double currentDeviation = QuadNormalDeviation(normals, points, corners);
                                double flippedDeviation = QuadNormalDeviation(normals, points, flipped);
                                if (currentDeviation - flippedDeviation >= devDept.Geometry.Utility.DegToRad(5.0))
                                {
                                    double currentFold = QuadFoldAngle(points, corners);
                                    double flippedFold = QuadFoldAngle(points, flipped);
                                    if (flippedFold < currentFold || flippedFold < devDept.Geometry.Utility.alsp / 5.0 * 4.0)
                                    {
                                        if (mesh.Flip(vertexIndex, edge))
                                            done = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unit normal of three vertices given by index.
    /// </summary>
    private static devDept.Geometry.Vector3D ComputeTriangleNormal(
      devDept.Geometry.Point3D[] vertices,
      int p1,
      int p2,
      int p3)
    {
        return ComputeTriangleNormal(vertices[p1], vertices[p2], vertices[p3]);
    }

    /// <summary>
    /// Normalised cross product of p2 − p1 and p3 − p1, so counterclockwise corners give the
    /// right-hand normal. For collinear points the cross product is zero, which is why
    /// RefineByNormalDeviation checks IsUnit on the results.
    /// </summary>
    private static devDept.Geometry.Vector3D ComputeTriangleNormal(
      devDept.Geometry.Point3D p1,
      devDept.Geometry.Point3D p2,
      devDept.Geometry.Point3D p3)
    {
        devDept.Geometry.Vector3D forward = (p2 - p1).AsVector;
        devDept.Geometry.Vector3D up = (p3 - p1).AsVector;
        devDept.Geometry.Vector3D vector3D = devDept.Geometry.Vector3D.Cross(forward, up);
        vector3D.Normalize();
        return vector3D;
    }

    /// <summary>
    /// Angle between the normals of triangles (0,1,2) and (2,3,0), which measures how sharply the
    /// quad bends along its 0–2 diagonal; it is 0 for a flat quad.
    /// </summary>
    private static double QuadFoldAngle(
      devDept.Geometry.Point3D[] verts,
      int[] indices)
    {
        devDept.Geometry.Vector3D from = ComputeTriangleNormal(verts, indices[0], indices[1], indices[2]);
        devDept.Geometry.Vector3D to = ComputeTriangleNormal(verts, indices[2], indices[3], indices[0]);
        return devDept.Geometry.Vector3D.AngleBetween(from, to);
    }

    /// <summary>
    /// Sum over the two triangles split along the 0–2 diagonal of the angle between each triangle's
    /// geometric normal and the normalised mean of its three vertex normals from nrm.
    /// </summary>
    private static double QuadNormalDeviation(
      devDept.Geometry.Vector3D[] nrm,
      devDept.Geometry.Point3D[] verts,
      int[] indices)
    {
        devDept.Geometry.Vector3D from = ComputeTriangleNormal(verts, indices[0], indices[1], indices[2]);
        devDept.Geometry.Vector3D to = ComputeTriangleNormal(verts, indices[2], indices[3], indices[0]);
        devDept.Geometry.Vector3D vector3D1 = (nrm[indices[0]] + nrm[indices[1]] + nrm[indices[2]]) / 3.0;
        vector3D1.Normalize();
        devDept.Geometry.Vector3D vector3D2 = (nrm[indices[2]] + nrm[indices[3]] + nrm[indices[0]]) / 3.0;
        vector3D2.Normalize();
        return devDept.Geometry.Vector3D.AngleBetween(from, vector3D1) + devDept.Geometry.Vector3D.AngleBetween(to, vector3D2);
    }

    /// <summary>
    /// Chooses SurfaceMesher over PlaneMesher in several cases: cones; surfaces with adkc and aejd
    /// above 1; revolved surfaces whose generatrix is an arc, or a line not parallel to the axis;
    /// tabulated surfaces on a non-circular ellipse; surfaces for which aeza is false; and lengths
    /// with a coefficient of variation above 0.4. sourceVectorLengths must not be null; an empty
    /// array skips the variation test.
    /// </summary>
    private static bool RequiresSurfaceMesher(devDept.Eyeshot.Entities.Surface s, double[] sourceVectorLengths)
    {
        bool flag = s is devDept.Eyeshot.Entities.ConicalSurface || s.adkc > 1 && s.aejd > 1;
        if (s is devDept.Eyeshot.Entities.RevolvedSurface revolvedSurface)
            flag = flag || revolvedSurface.Generatrix is devDept.Eyeshot.Entities.Line && !devDept.Geometry.Vector3D.AreParallel(revolvedSurface.Axis, revolvedSurface.Generatrix.StartTangent) || revolvedSurface.Generatrix is devDept.Eyeshot.Entities.Arc;
        if (s is devDept.Eyeshot.Entities.TabulatedSurface tabulatedSurface)
            flag = flag || tabulatedSurface.Directrix is devDept.Eyeshot.Entities.Ellipse && !((devDept.Eyeshot.Entities.Ellipse)tabulatedSurface.Directrix).IsCircle;
        flag = flag || !devDept.Eyeshot.Entities.Surface.aeza(s);
        flag = flag || sourceVectorLengths.Length != 0 && SampleStatistics.CoefficientOfVariation(sourceVectorLengths) > 0.4;
        return flag;
    }

    /// <summary>
    /// The PlaneMesher path uses the longest source length (0 when there are none), sets tqw(true)
    /// and tra(2) on its options and applies them with agne. The SurfaceMesher path passes
    /// edgeLength, tol and two thirds of the shortest source length (0 when there are none).
    /// </summary>
    internal static devDept.Eyeshot.Meshing.Mesher CreateFaceMesher(devDept.Eyeshot.Entities.Surface s, IList<devDept.Geometry.Polygon2D> polygons, double[] sourceVectorLengths, double edgeLength, double tol)
    {
        if (!RequiresSurfaceMesher(s, sourceVectorLengths))
        {
            devDept.Eyeshot.Meshing.PlaneMesher planeMesher = new devDept.Eyeshot.Meshing.PlaneMesher(new devDept.Geometry.PolyRegion2D(polygons), sourceVectorLengths.Length != 0 ? sourceVectorLengths.Max() : 0.0, (IList<devDept.Geometry.Point2D>)null, (IList<IList<devDept.Geometry.Point2D>>)null);
            BuildOptions options = new BuildOptions();
            options.tqw(true);
            options.tra(2);
            planeMesher.agne(options);
            return planeMesher;
        }
        return new devDept.Eyeshot.Meshing.SurfaceMesher(s, polygons.ToArray(), edgeLength, tol, sourceVectorLengths.Length != 0 ? sourceVectorLengths.Min() * (2.0 / 3.0) : 0.0);
    }

    /// <summary>
    /// Lets the caller's creator make the mesher first, and falls back to CreateFaceMesher when
    /// there is no creator or it returns null. A SurfaceMesher's mesh comes from agrg(false), with
    /// its vertices cast to Point2D. Any other mesher is run with DoWork, its vertices are reduced
    /// to X/Y and its Tria3 elements are turned into triangles. averages is null when no vertices
    /// were produced, and the caller's next use of it then ends in its catch.
    /// </summary>
    private static void MeshWithFaceMesher(
      devDept.Eyeshot.Entities.Surface a,
      double[] sourceVectorLengths,
      IList<devDept.Geometry.Polygon2D> polygons,
      out devDept.Geometry.Point2D[] averages,
      out devDept.Geometry.IndexTriangle[] triangles,
      devDept.Eyeshot.Meshing.IFaceMesherCreator c,
      double su,
      double sv)
    {
        devDept.Eyeshot.Meshing.Mesher mesher = null;
        if (c != null)
            mesher = c.CreateFaceMesher(a, polygons, sourceVectorLengths, su, sv);
        if (mesher == null)
            mesher = CreateFaceMesher(a, polygons, sourceVectorLengths, su, sv);
        if (mesher is devDept.Eyeshot.Meshing.SurfaceMesher surfaceMesher)
        {
            devDept.Eyeshot.Entities.Mesh mesh = surfaceMesher.agrg(false);
            averages = Enumerable.ToArray(Enumerable.Cast<devDept.Geometry.Point2D>((IEnumerable)mesh.Vertices));
            triangles = mesh.Triangles;
        }
        else
        {
            mesher.DoWork();
            devDept.Geometry.Point3D[] vertices = mesher.Result.Vertices;
            if (vertices != null)
            {
                averages = new devDept.Geometry.Point2D[mesher.Result.Vertices.Length];
                for (int index = 0; index < averages.Length; ++index)
                    averages[index] = new devDept.Geometry.Point2D(vertices[index].X, vertices[index].Y);
            }
            else
                averages = null;
            triangles = Enumerable.Cast<devDept.Eyeshot.Fem.Tria3>((IEnumerable)mesher.Result.Elements).Select(element => new devDept.Geometry.IndexTriangle(element.Connection[0], element.Connection[1], element.Connection[2])).ToArray();
        }
    }

    /// <summary>
    /// Runs the graph triangulator (Utility.alxh with options tra(2) and tqw(true)) and copies its
    /// result out. Each shell becomes an IndexTriangle of its first three node indices, and each
    /// element an X/Y point, indexed in the order the body lists them.
    /// </summary>
    private static void Triangulate(
      Graph graph,
      out devDept.Geometry.Point2D[] averages,
      out devDept.Geometry.IndexTriangle[] triangles)
    {
        BuildOptions options = new BuildOptions();
        options.tra(2);
        options.tqw(true);
        IBodyModel body = devDept.Geometry.Utility.alxh(graph, options, null);
        triangles = new devDept.Geometry.IndexTriangle[body.GetShells().Count];
        int index1 = 0;
        foreach (GraphNode2 element in body.GetShells())
            triangles[index1++] = new devDept.Geometry.IndexTriangle(element.__n90ff240f1899281285a8bbc6(0), element.__n90ff240f1899281285a8bbc6(1), element.__n90ff240f1899281285a8bbc6(2));
        averages = new devDept.Geometry.Point2D[body.GetElements().Count];
        int index2 = 0;
        foreach (TaggedPlanePoint node in body.GetElements())
            averages[index2++] = new devDept.Geometry.Point2D(node.GetX(), node.GetY());
    }

    /// <summary>
    /// For a triangle corner equal to the pole point p (skipped when p is null), negates its normal
    /// whenever it is more than 90 degrees from another corner's normal. The other two corners are
    /// checked in turn, and the second check sees the normal as left by the first. The
    /// PointNormalUv is changed in place, so every triangle sharing the vertex sees the result.
    /// </summary>
    private static void FixPoleNormals(
      devDept.Geometry.Point3D p,
      devDept.Geometry.IndexTriangle ti,
      devDept.Geometry.Point3D[] vertices)
    {
        int[] numArr = ti.ToArray();
        for (int index1 = 0; index1 < 3; ++index1)
        {
            devDept.Geometry.PointNormalUv vertice = (devDept.Geometry.PointNormalUv)vertices[numArr[index1]];
            if (p != (devDept.Geometry.Point3D)null && (devDept.Geometry.Point3D)vertice == p)
            {
                for (int index2 = 0; index2 < 3; ++index2)
                {
                    if (index2 != index1)
                    {
                        devDept.Geometry.PointNormalUv vertex = (devDept.Geometry.PointNormalUv)vertices[numArr[index2]];
                        if (devDept.Geometry.Vector3D.AngleBetween(vertice.Normal, vertex.Normal) > Math.PI / 2.0)
                        {
                            vertice.Nx = -vertice.Nx;
                            vertice.Ny = -vertice.Ny;
                            vertice.Nz = -vertice.Nz;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds each polygon without its closing point, which repeats the first. Contour i is passed
    /// with index i, as a hole when i is not 0, and with its convexity.
    /// </summary>
    private static void AddContours(Graph tempLayer, IList<devDept.Geometry.Polygon2D> contour)
    {
        for (int i = 0; i < contour.Count; ++i)
        {
            devDept.Geometry.Polygon2D polygon2D = contour[i];
            int length = polygon2D.Points.Length;
            TaggedPlanePoint[] nds = new TaggedPlanePoint[length - 1];
            for (int index = 0; index < length - 1; ++index)
            {
                devDept.Geometry.Point2D point = polygon2D.Points[index];
                nds[index] = new TaggedPlanePoint(point.X, point.Y);
            }
            tempLayer.__n3ab141e063529dfec97513c1((IEnumerable<TaggedPlanePoint>)nds, i, i != 0, polygon2D.IsConvex());
        }
    }

    /// <summary>
    /// Adds vertices where neighbouring vertex normals disagree most. Each pass rebuilds the edges,
    /// picks the interior edge with the largest qualifying normal angle at or above tol, and splits
    /// it at its UV midpoint into four triangles. The loop ends on a pass that finds no edge, or
    /// after ⌊√n⌋ + 1 passes for n starting vertices; 400 vertices allow 21 splits. Vertices must
    /// be PointNormalUv with U/V in domain coordinates, and su and sv only scale them for the shape
    /// test.
    /// </summary>
    private static void RefineByNormalDeviation(
      ref devDept.Geometry.Point3D[] vertices,
      ref devDept.Geometry.IndexTriangle[] triangles,
      double su,
      double sv,
      devDept.Eyeshot.Entities.Surface a,
      double tol)
    {
        int remaining = (int)Math.Sqrt((double)vertices.Length);
        int current;
        bool flag;
        do
        {
            flag = false;
            devDept.Geometry.SharedEdge bestEdge = null;
            LinkedList<devDept.Geometry.SharedEdge>[] lls;
            // Rebuilt each pass, because the previous split changed the triangles.
            devDept.Geometry.Utility.GetEdgesWithoutDuplicates((IList<devDept.Geometry.IndexTriangle>)triangles, vertices.Length, out lls);
            double bestAngle = double.MinValue;
            int bestVertex = -1;
            for (int index2 = 0; index2 < lls.Length; ++index2)
            {
                LinkedList<devDept.Geometry.SharedEdge> linkedList = lls[index2];
                if (linkedList.Count != 0)
                {
                    LinkedListNode<devDept.Geometry.SharedEdge> linkedListNode = linkedList.First;
                    LinkedListNode<devDept.Geometry.SharedEdge> next;
                    do
                    {
                        devDept.Geometry.SharedEdge sharedEdge2 = linkedListNode.Value;
                        // Interior edges only (Dad is not -1), and both adjacent triangles must
                        // pass IsWellShaped in scaled UV.
                        if (sharedEdge2.Dad != -1 && IsWellShaped(vertices, triangles, su, sv, sharedEdge2.Mum) && IsWellShaped(vertices, triangles, su, sv, sharedEdge2.Dad))
                        {
                            devDept.Geometry.PointNormalUv vertice1 = (devDept.Geometry.PointNormalUv)vertices[index2];
                            devDept.Geometry.PointNormalUv vertice2 = (devDept.Geometry.PointNormalUv)vertices[sharedEdge2.V2];
                            double angle = devDept.Geometry.Vector3D.AngleBetween(vertice1.Normal, vertice2.Normal);
                            if (angle >= tol)
                            {
                                // Surface point at the UV midpoint. If it lies within 1e-12 of the
                                // chord between the two vertices, the edge is already straight on
                                // the surface and is skipped.
                                devDept.Geometry.Point2D uv = new devDept.Geometry.Point2D((vertice1.U + vertice2.U) * 0.5, (vertice1.V + vertice2.V) * 0.5);
                                devDept.Geometry.Point3D point3D = a.PointAt(uv);
                                devDept.Geometry.Segment3D segment3D = new devDept.Geometry.Segment3D((devDept.Geometry.Point3D)vertice1, (devDept.Geometry.Point3D)vertice2);
                                if (segment3D.PointAt(segment3D.ClosestPointTo(point3D)).DistanceTo(point3D) >= 1E-12)
                                {
                                    devDept.Geometry.IndexTriangle indexTriangle1 = triangles[sharedEdge2.Mum];
                                    devDept.Geometry.IndexTriangle indexTriangle2 = triangles[sharedEdge2.Dad];
                                    // The four triangles a split would create fan around the
                                    // surface midpoint. The largest angle between neighbouring fan
                                    // normals must stay below the edge's own normal angle, and
                                    // that angle must be below 5/6 of Utility.alsp. Pairs
                                    // involving a fan normal that is not IsUnit count as 0.
                                    int[] quad = devDept.Eyeshot.MeshEditor.Quad(indexTriangle1, indexTriangle2);
                                    devDept.Geometry.Vector3D vector3D1 = ComputeTriangleNormal(vertices[quad[0]], vertices[quad[1]], point3D);
                                    devDept.Geometry.Vector3D vector3D2 = ComputeTriangleNormal(vertices[quad[1]], vertices[quad[2]], point3D);
                                    devDept.Geometry.Vector3D vector3D3 = ComputeTriangleNormal(vertices[quad[2]], vertices[quad[3]], point3D);
                                    devDept.Geometry.Vector3D vector3D4 = ComputeTriangleNormal(vertices[quad[3]], vertices[quad[0]], point3D);
                                    double angle12 = vector3D1.IsUnit && vector3D2.IsUnit ? devDept.Geometry.Vector3D.AngleBetween(vector3D1, vector3D2) : 0.0;
                                    double angle23 = vector3D2.IsUnit && vector3D3.IsUnit ? devDept.Geometry.Vector3D.AngleBetween(vector3D2, vector3D3) : 0.0;
                                    double angle34 = vector3D3.IsUnit && vector3D4.IsUnit ? devDept.Geometry.Vector3D.AngleBetween(vector3D3, vector3D4) : 0.0;
                                    double angle41 = vector3D4.IsUnit && vector3D1.IsUnit ? devDept.Geometry.Vector3D.AngleBetween(vector3D4, vector3D1) : 0.0;
                                    double maxAngle = Math.Max(angle12, Math.Max(angle23, Math.Max(angle34, angle41)));
                                    if (angle > bestAngle && maxAngle < angle && angle < devDept.Geometry.Utility.alsp * 5.0 / 6.0)
                                    {
                                        bestAngle = angle;
                                        bestEdge = sharedEdge2;
                                        bestVertex = index2;
                                    }
                                }
                            }
                        }
                        next = linkedListNode.Next;
                        linkedListNode = next;
                    }
                    while (next != null);
                }
            }
            // Splits the chosen edge at its UV midpoint. The new vertex gets its point and normal
            // from aenw, and the two old triangle slots plus two appended slots form the fan.
            if (bestEdge != null && bestAngle > tol)
            {
                int start = bestVertex;
                int end = bestEdge.V2;
                // index2 is the corner across the edge in Mum, index3 in Dad.
                int index2 = OppositeVertex(start, end, triangles[bestEdge.Mum]);
                int index3 = OppositeVertex(start, end, triangles[bestEdge.Dad]);
                int length = vertices.Length;
                Array.Resize<devDept.Geometry.Point3D>(ref vertices, length + 1);
                devDept.Geometry.PointNormalUv vertice1 = (devDept.Geometry.PointNormalUv)vertices[start];
                devDept.Geometry.PointNormalUv vertice2 = (devDept.Geometry.PointNormalUv)vertices[end];
                devDept.Geometry.Segment2D uv = new devDept.Geometry.Segment2D(new devDept.Geometry.Point2D(vertice1.U, vertice1.V), new devDept.Geometry.Point2D(vertice2.U, vertice2.V));
                devDept.Geometry.Point2D midPoint = uv.MidPoint;
                devDept.Geometry.Point3D point;
                devDept.Geometry.Vector3D derivativeU;
                devDept.Geometry.Vector3D derivativeV;
                devDept.Geometry.Vector3D normal;
                a.aenw(midPoint.X, midPoint.Y, out point, out derivativeU, out derivativeV, out normal);
                vertices[length] = new devDept.Geometry.PointNormalUv(point.X, point.Y, point.Z, midPoint.X, midPoint.Y);
                ((devDept.Geometry.PointNormalUv)vertices[length]).Nx = normal.X;
                ((devDept.Geometry.PointNormalUv)vertices[length]).Ny = normal.Y;
                ((devDept.Geometry.PointNormalUv)vertices[length]).Nz = normal.Z;
                int index4 = triangles.Length;
                Array.Resize<devDept.Geometry.IndexTriangle>(ref triangles, index4 + 2);
                // The Mum slot takes start–new–index3 and the Dad slot index3–new–end. The
                // appended slots take the two triangles on the index2 side, each oriented
                // counterclockwise in UV.
                SetTriangleOriented(vertices, triangles, bestEdge.Mum, start, length, index3);
                SetTriangleOriented(vertices, triangles, bestEdge.Dad, index3, length, end);
                SetTriangleOriented(vertices, triangles, index4, start, index2, length);
                SetTriangleOriented(vertices, triangles, index4 + 1, length, index2, end);
                flag = true;
            }
            // The budget counts passes, not splits, and is fixed from the starting vertex count.
            current = remaining;
            remaining = current - 1;
        }
        while (current > 0 & flag);
    }

    /// <summary>
    /// Shape test on the triangle's UV corners scaled by su and sv. The value abc /
    /// (8(s−a)(s−b)(s−c)), with s the half perimeter, is the circumradius over twice the inradius,
    /// and it must be below 1000. An equilateral triangle of side 1 gives 1 / (8 · 0.5³) = 1, and
    /// the value grows without bound as the triangle flattens. A degenerate triangle divides by
    /// zero and fails.
    /// </summary>
    private static bool IsWellShaped(
      devDept.Geometry.Point3D[] vertices,
      devDept.Geometry.IndexTriangle[] triangles,
      double su,
      double sv,
      int i)
    {
        devDept.Geometry.PointNormalUv vertice1 = (devDept.Geometry.PointNormalUv)vertices[triangles[i].V1];
        devDept.Geometry.PointNormalUv vertice2 = (devDept.Geometry.PointNormalUv)vertices[triangles[i].V2];
        devDept.Geometry.PointNormalUv vertice3 = (devDept.Geometry.PointNormalUv)vertices[triangles[i].V3];
        devDept.Geometry.Point2D p1 = new devDept.Geometry.Point2D(vertice1.U * su, vertice1.V * sv);
        devDept.Geometry.Point2D p2 = new devDept.Geometry.Point2D(vertice2.U * su, vertice2.V * sv);
        devDept.Geometry.Point2D p3 = new devDept.Geometry.Point2D(vertice3.U * su, vertice3.V * sv);
        double length1 = new devDept.Geometry.Vector2D(p1, p2).Length;
        double length2 = new devDept.Geometry.Vector2D(p2, p3).Length;
        double length3 = new devDept.Geometry.Vector2D(p3, p1).Length;
        double halfPerimeter = (length1 + length2 + length3) / 2.0;
        return length1 * length2 * length3 / (8.0 * (halfPerimeter - length1) * (halfPerimeter - length2) * (halfPerimeter - length3)) < 1000.0;
    }

    /// <summary>
    /// Writes slot i, swapping the last two vertices when their UV signed area is negative, so
    /// every triangle written here is counterclockwise in UV.
    /// </summary>
    private static void SetTriangleOriented(
      devDept.Geometry.Point3D[] vertices,
      devDept.Geometry.IndexTriangle[] triangles,
      int i,
      int p0i,
      int p1i,
      int p2i)
    {
        devDept.Geometry.PointNormalUv vertice1 = (devDept.Geometry.PointNormalUv)vertices[p0i];
        devDept.Geometry.PointNormalUv vertice2 = (devDept.Geometry.PointNormalUv)vertices[p1i];
        devDept.Geometry.PointNormalUv vertice3 = (devDept.Geometry.PointNormalUv)vertices[p2i];
        if (devDept.Eyeshot.Entities.Triangle.Area2D(vertice1.U, vertice1.V, vertice2.U, vertice2.V, vertice3.U, vertice3.V) < 0.0)
            triangles[i] = new devDept.Geometry.IndexTriangle(p0i, p2i, p1i);
        else
            triangles[i] = new devDept.Geometry.IndexTriangle(p0i, p1i, p2i);
    }

    /// <summary>
    /// Third corner of a triangle given two of its corners. If V1 and V2 are both in the pair, V3
    /// is returned without checking it.
    /// </summary>
    private static int OppositeVertex(int i0, int i1, devDept.Geometry.IndexTriangle it)
    {
        if (it.V1 != i0 && it.V1 != i1)
            return it.V1;
        return it.V2 != i0 && it.V2 != i1 ? it.V2 : it.V3;
    }

    /// <summary>
    /// True when every index along V passes GridAccessor.oxe in the true direction with tol and a
    /// 30-degree angle limit.
    /// </summary>
    private bool AreRowsAligned(devDept.Eyeshot.Entities.Surface a, double tol)
    {
        for (int v = 0; v < a.CountV(); ++v)
        {
            if (!GridAccessor.oxe(a.aejc, v, true, tol, Math.PI / 6.0))
                return false;
        }
        return true;
    }

    /// <summary>
    /// True when every index along U passes GridAccessor.oxe in the false direction with tol and a
    /// 30-degree angle limit.
    /// </summary>
    private bool AreColumnsAligned(devDept.Eyeshot.Entities.Surface a, double tol)
    {
        for (int u = 0; u < a.CountU(); ++u)
        {
            if (!GridAccessor.oxe(a.aejc, u, false, tol, Math.PI / 6.0))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Evaluates a triangulation point on the surface once and caches it as a PointNormalUv in
    /// vertices[id]. The point is divided by su and sv to get domain U/V. The first call returns
    /// null when either partial derivative is shorter than 1e-12; later calls return the cached
    /// normal, even for such a point.
    /// </summary>
    private devDept.Geometry.Vector3D EvaluateVertex(
      int id,
      IList<devDept.Geometry.Point2D> averages,
      IList<devDept.Geometry.Point3D> vertices,
      devDept.Eyeshot.Entities.Surface a,
      double su,
      double sv)
    {
        if (vertices[id] != (devDept.Geometry.Point3D)null)
            return ((devDept.Geometry.PointNormalUv)vertices[id]).Normal;
        devDept.Geometry.Point2D average = averages[id];
        double u = average.X / su;
        double v = average.Y / sv;
        double evaluationV = v;
        devDept.Geometry.Point3D point3D;
        devDept.Geometry.Vector3D derivativeU;
        devDept.Geometry.Vector3D derivativeV;
        devDept.Geometry.Vector3D normal;
        // On cones and spheres with a topEdge or bottomEdge point, the normal is taken 0.1% of the
        // V length inside the domain from that side; a V length of 2 gives 0.002.
        if (a is devDept.Eyeshot.Entities.ConicalSurface || a is devDept.Eyeshot.Entities.SphericalSurface)
        {
            if (a.topEdge != (devDept.Geometry.Point3D)null)
                evaluationV -= a.DomainV.Length * 0.001;
            else if (a.bottomEdge != (devDept.Geometry.Point3D)null)
                evaluationV += a.DomainV.Length * 0.001;
            a.aenw(u, evaluationV, out point3D, out derivativeU, out derivativeV, out normal);
            // The position itself is evaluated at the exact v.
            point3D = a.Evaluate(u, v);
        }
        else
            a.aenw(u, v, out point3D, out derivativeU, out derivativeV, out normal);
        vertices[id] = new devDept.Geometry.PointNormalUv(point3D.X, point3D.Y, point3D.Z, u, v);
        ((devDept.Geometry.PointNormalUv)vertices[id]).Nx = normal.X;
        ((devDept.Geometry.PointNormalUv)vertices[id]).Ny = normal.Y;
        ((devDept.Geometry.PointNormalUv)vertices[id]).Nz = normal.Z;
        if (derivativeU.Length > 1E-12 && derivativeV.Length > 1E-12)
            return normal;
        return null;
    }

    /// <summary>
    /// Meshes a planar face in its own UV coordinates. Pinch points, where a boundary passes the
    /// same vertex twice, are removed from the polygons and replaced by separate triangles. Holes
    /// that aluh reports as touching the outer boundary are merged into it when they touch at
    /// exactly one point. All vertices get the plane's Z axis as normal, and a triangle index past
    /// the vertex array, or any exception, leaves the mesh empty.
    /// </summary>
    public void TriangulatePlanarSurface(
      devDept.Eyeshot.Entities.PlanarSurface a,
      double[] sourceVectorLengths,
      double edgeLength,
      IList<devDept.Geometry.Polygon2D> polygons,
      devDept.Eyeshot.Meshing.IFaceMesherCreator c)
    {
        try
        {
            // A closed outer polygon needs at least four points, the last repeating the first.
            if (polygons[0].Points.Length < 4)
            {
                a._vertices = new devDept.Geometry.Point3D[0];
                a.aekh = new devDept.Geometry.IndexTriangle[0];
                return;
            }
            List<(devDept.Geometry.Point2D seg0, devDept.Geometry.Point2D seg1, devDept.Geometry.Point2D newPoint)> pinches = ExtractPinchTriangles(polygons[0]).ToList();
            List<devDept.Geometry.Polygon2D> list = new List<devDept.Geometry.Polygon2D>(polygons);
            if (list.Count > 1)
            {
                // Touching holes are handled from the last reported index back to the first; hole
                // points are read from the polygons passed in.
                List<int> intList = devDept.Geometry.Utility.aluh(a, a.Trimming.ContourList);
                if (intList.Count > 0)
                {
                    devDept.Geometry.Point2D[] points = list[0].Points;
                    bool flag = false;
                    for (int index = intList.Count - 1; index >= 0; --index)
                    {
                        // Null means the hole did not touch at exactly one point and stays a
                        // separate contour.
                        devDept.Geometry.Point2D[] other = MergeTouchingHole(points, polygons[intList[index]].Points);
                        if (other != null)
                        {
                            flag = true;
                            points = other;
                            list[0] = new devDept.Geometry.Polygon2D((IList<devDept.Geometry.Point2D>)other);
                            list.RemoveAt(intList[index]);
                        }
                    }
                    polygons = list.ToArray();
                    // A merged outline can contain new pinches, so the outer polygon's pinches are
                    // recomputed.
                    if (flag)
                        pinches = ExtractPinchTriangles(polygons[0]).ToList();
                }
            }
            for (int index = 1; index < polygons.Count; ++index)
                pinches.AddRange(ExtractPinchTriangles(polygons[index]));
            devDept.Geometry.Point2D[] averages;
            devDept.Geometry.IndexTriangle[] triangles;
            if (edgeLength > 0.0)
            {
                // Scale factors of 1: planar UV is used as it is.
                MeshWithFaceMesher(a, sourceVectorLengths, polygons, out averages, out triangles, c, 1.0, 1.0);
            }
            else
            {
                // Polygons with fewer than four points are left out; each is added with id it + 1,
                // and as a hole after the first.
                Graph graph = new Graph(polygons[0].Points.Length, sourceVectorLengths != null);
                for (int it = 0; it < polygons.Count; ++it)
                {
                    devDept.Geometry.Polygon2D polygon = polygons[it];
                    if (polygon.Points.Length >= 4)
                        graph.Add(devDept.Geometry.Utility.alxd(polygon.Points, it + 1, null), it > 0);
                }
                Triangulate(graph, out averages, out triangles);
                // Pinch triangles are appended, with their corners found as the first
                // triangulation points equal to the stored ones.
                if (pinches.Count > 0)
                {
                    Array.Resize<devDept.Geometry.IndexTriangle>(ref triangles, triangles.Length + pinches.Count);
                    for (int pinchIndex = 0; pinchIndex < pinches.Count; ++pinchIndex)
                    {
                        (devDept.Geometry.Point2D seg0, devDept.Geometry.Point2D seg1, devDept.Geometry.Point2D newPoint) pinch = pinches[pinchIndex];
                        int first = Array.FindIndex(averages, p => p == pinch.seg0);
                        int second = Array.FindIndex(averages, p => p == pinch.seg1);
                        int third = Array.FindIndex(averages, p => p == pinch.newPoint);
                        triangles[triangles.Length - pinches.Count + pinchIndex] = new devDept.Geometry.IndexTriangle(first, second, third);
                    }
                }
            }
            a.Vertices = new devDept.Geometry.Point3D[averages.Length];
            // Every vertex gets the plane's Z axis as normal and keeps its U/V.
            devDept.Geometry.Vector3D vector3D = (devDept.Geometry.Vector3D)a.Plane.AxisZ.Clone();
            for (int index = 0; index < averages.Length; ++index)
            {
                devDept.Geometry.Point3D point3D = a.PointAt(averages[index].X, averages[index].Y);
                a.Vertices[index] = new devDept.Geometry.PointNormalUv(point3D.X, point3D.Y, point3D.Z, averages[index].X, averages[index].Y);
                ((devDept.Geometry.PointNormalUv)a.Vertices[index]).Nx = vector3D.X;
                ((devDept.Geometry.PointNormalUv)a.Vertices[index]).Ny = vector3D.Y;
                ((devDept.Geometry.PointNormalUv)a.Vertices[index]).Nz = vector3D.Z;
            }
            foreach (devDept.Geometry.IndexTriangle indexTriangle in triangles)
            {
                int length = a.Vertices.Length;
                // Any triangle referring past the vertex array voids the whole mesh.
                if (indexTriangle.V1 >= length || indexTriangle.V2 >= length || indexTriangle.V3 >= length)
                {
                    a._vertices = new devDept.Geometry.Point3D[0];
                    a.aekh = new devDept.Geometry.IndexTriangle[0];
                    return;
                }
            }
            a.aekh = triangles;
        }
        catch (Exception)
        {
            a._vertices = new devDept.Geometry.Point3D[0];
            a.aekh = new devDept.Geometry.IndexTriangle[0];
        }
    }

    /// <summary>
    /// Finds points a polygon visits twice and removes the repeats. One triangle is returned per
    /// repeat, made of the last kept point, the earlier occurrence and the next point. Example: A,
    /// B, C, B, D, A keeps A, B, C, D and yields (C, B, D), and the polygon's Points becomes A, B,
    /// C, D, A. A repeat at the last open point wraps to the first point, and the polygon is
    /// rewritten only when a repeat is found.
    /// </summary>
    private (devDept.Geometry.Point2D seg0, devDept.Geometry.Point2D seg1, devDept.Geometry.Point2D newPoint)[] ExtractPinchTriangles(
      devDept.Geometry.Polygon2D points)
    {
        List<devDept.Geometry.IndexTriangle> triangles = new List<devDept.Geometry.IndexTriangle>();
        devDept.Geometry.Point2D[] point2DArray = new devDept.Geometry.Point2D[points.Points.Length];
        int count = 0;
        for (int index1 = 0; index1 < points.Points.Length - 1; ++index1)
        {
            devDept.Geometry.Point2D point = points.Points[index1];
            // Searches only the points kept so far.
            int index2 = Array.FindIndex<devDept.Geometry.Point2D>(point2DArray, 0, count, l => l == point);
            if (index2 == -1)
            {
                point2DArray[count] = point;
                ++count;
            }
            else if (index1 < points.Points.Length - 2)
                triangles.Add(new devDept.Geometry.IndexTriangle(count - 1, index2, count));
            else
                triangles.Add(new devDept.Geometry.IndexTriangle(count - 1, index2, 0));
        }
        if (triangles.Count > 0)
        {
            // Closes the rewritten polygon by repeating its first point.
            point2DArray[count] = points.Points.First();
            ++count;
            Array.Resize<devDept.Geometry.Point2D>(ref point2DArray, count);
            points.Points = point2DArray.ToArray();
        }
        (devDept.Geometry.Point2D, devDept.Geometry.Point2D, devDept.Geometry.Point2D)[] valueTupleArray = new (devDept.Geometry.Point2D, devDept.Geometry.Point2D, devDept.Geometry.Point2D)[triangles.Count];
        int index = 0;
        foreach (devDept.Geometry.IndexTriangle indexTriangle in triangles)
            valueTupleArray[index++] = (points.Points[indexTriangle.V1], points.Points[indexTriangle.V2], points.Points[indexTriangle.V3]);
        return valueTupleArray;
    }

    /// <summary>
    /// Splices a hole into the outer outline when one hole vertex lies on an outer edge within
    /// 1e-12. The hole's vertices are inserted right after the start of that edge. It returns null
    /// when there is no touch or a second distinct touch. A touch at the very start of the first
    /// edge (t at or below double machine epsilon) is not counted. The hole's closing point repeats
    /// its first, so a touch seen again at the same position is ignored.
    /// </summary>
    private devDept.Geometry.Point2D[] MergeTouchingHole(
      devDept.Geometry.Point2D[] primaryPoints,
      devDept.Geometry.Point2D[] secondaryPoints)
    {
        // Working copy; primaryPoints itself is not changed.
        List<devDept.Geometry.Point2D> list = new List<devDept.Geometry.Point2D>(primaryPoints);
        int touches = 0;
        devDept.Geometry.Point2D p1 = null;
        for (int index1 = 0; index1 < secondaryPoints.Length; ++index1)
        {
            devDept.Geometry.Point2D p2 = secondaryPoints[index1];
            for (int index2 = 0; index2 < primaryPoints.Length - 1; ++index2)
            {
                devDept.Geometry.Segment2D segment2D = new devDept.Geometry.Segment2D(primaryPoints[index2], primaryPoints[index2 + 1]);
                double t = segment2D.ClosestPointTo(p2);
                devDept.Geometry.Point2D expected = segment2D.PointAt(t);
                if (p2.DistanceTo(expected) < 1E-12 && (index2 != 0 || t > 2.2204460492503131E-16) && (!(p1 != (devDept.Geometry.Point2D)null) || p2.DistanceTo(p1) >= 1E-12))
                {
                    p1 = segment2D.PointAt(t);
                    ++touches;
                    if (touches > 1)
                        return null;
                    int index3 = 0;
                    // Clockwise hole: the points after the touching vertex to the end, then from
                    // the start up to just before it.
                    if (devDept.Geometry.Utility.IsOrientedClockwise<devDept.Geometry.Point2D>((IList<devDept.Geometry.Point2D>)secondaryPoints))
                    {
                        if (index1 != secondaryPoints.Length - 1)
                        {
                            for (int index4 = index1 + 1; index4 < secondaryPoints.Length; ++index4)
                            {
                                list.Insert(index2 + 1 + index3, secondaryPoints[index4]);
                                ++index3;
                            }
                        }
                        for (int index4 = 0; index4 < index1; ++index4)
                        {
                            list.Insert(index2 + 1 + index3, secondaryPoints[index4]);
                            ++index3;
                        }
                    }
                    else
                    {
                        // Counterclockwise hole: from the touching vertex back to the first point,
                        // then from the second-last point back to the touching vertex.
                        for (int index4 = index1; index4 >= 0; --index4)
                        {
                            list.Insert(index2 + 1 + index3, secondaryPoints[index4]);
                            ++index3;
                        }
                        if (index1 != secondaryPoints.Length - 1)
                        {
                            for (int index4 = secondaryPoints.Length - 2; index4 >= index1; --index4)
                            {
                                list.Insert(index2 + 1 + index3, secondaryPoints[index4]);
                                ++index3;
                            }
                        }
                    }
                }
            }
        }
        return touches <= 0 ? null : list.ToArray();
    }

    /// <summary>
    /// Adds a regular ustep by vstep grid of scaled parameter points to ndi, with edges between
    /// horizontal and vertical neighbours. Border rows and columns are left out unless the surface
    /// is not a torus and the outer polygon is a plain five-point rectangle covering the whole
    /// scaled domain. Points on the coordinate of an axis-parallel contour edge are skipped, and on
    /// trimmed surfaces so are points outside the polygons. Edges are added directly for fastMesh
    /// on an untrimmed surface, otherwise only when they cross no polygon.
    /// </summary>
    private static void BuildSphericalGrid(
      devDept.Eyeshot.Entities.Surface a,
      double su,
      double sv,
      List<devDept.Geometry.Segment2D> uSegs,
      List<devDept.Geometry.Segment2D> vSegs,
      IDocumentModel ndi,
      devDept.Geometry.Polygon2D[] polygons,
      IList<devDept.Eyeshot.Entities.ICurve> trimCurves,
      int ustep,
      int vstep,
      bool fastMesh,
      bool isTrimmed)
    {
        int u = 1;
        int v = 1;
        if (!(a is devDept.Eyeshot.Entities.ToroidalSurface) && polygons[0].Points.Length == 5 && devDept.Geometry.Utility.Compare(polygons[0].Size.X, a.DomainU.Length * su) == 0 && devDept.Geometry.Utility.Compare(polygons[0].Size.Y, a.DomainV.Length * sv) == 0)
        {
            u = 0;
            v = 0;
        }
        // -1 marks a skipped point. Entries in an omitted border stay 0, but the edge loops below
        // never read them.
        int[,] numArray = new int[ustep + 1, vstep + 1];
        for (int index1 = v; index1 <= vstep - v; ++index1)
        {
            for (int index2 = u; index2 <= ustep - u; ++index2)
            {
                numArray[index2, index1] = -1;
                // Fraction index/(ustep − u) of each domain. With ustep 4 and borders kept (u =
                // 0), columns 0 to 4 sit at 0, 1/4, … 1; with u = 1, columns 1 to 3 sit at 1/3,
                // 2/3 and 1.
                devDept.Geometry.Point3D point3D = new devDept.Geometry.Point3D(a.DomainU.ParameterAt((double)index2 / (double)(ustep - u)) * su, a.DomainV.ParameterAt((double)index1 / (double)(vstep - v)) * sv);
                bool flag = false;
                // Tolerances scale with the scaled domain length, since segment coordinates are
                // multiplied by su or sv to match.
                foreach (devDept.Geometry.Segment2D segment2D in uSegs)
                {
                    if (devDept.Geometry.Utility.AreEqual(point3D.X, segment2D.P0.X * su, a.DomainU.Length * su))
                        flag = true;
                }
                if (!flag)
                {
                    foreach (devDept.Geometry.Segment2D segment2D in vSegs)
                    {
                        if (devDept.Geometry.Utility.AreEqual(point3D.Y, segment2D.P0.Y * sv, a.DomainV.Length * sv))
                            flag = true;
                    }
                    if (!flag)
                    {
                        if (isTrimmed)
                        {
                            if (devDept.Geometry.Utility.PointInPolygon((devDept.Geometry.Point2D)point3D, (IList<devDept.Geometry.Polygon2D>)polygons))
                            {
                                numArray[index2, index1] = ndi.GetElements().Count;
                                ndi.GetElements().Add(new TaggedPlanePoint(point3D.X, point3D.Y));
                            }
                        }
                        else
                        {
                            numArray[index2, index1] = ndi.GetElements().Count;
                            ndi.GetElements().Add(new TaggedPlanePoint(point3D.X, point3D.Y));
                        }
                    }
                }
            }
        }
        for (int index1 = v; index1 <= vstep - v - 1; ++index1)
        {
            for (int index2 = u; index2 <= ustep - u - 1; ++index2)
            {
                int index3 = index2;
                int index4 = index2 + 1;
                int index5 = index1;
                int index6 = index1 + 1;
                // Horizontal neighbour edge, between columns index3 and index4 on row index5.
                if (numArray[index3, index5] != -1 && numArray[index4, index5] != -1)
                {
                    if (fastMesh && !isTrimmed)
                    {
                        ndi.GetViews().Add(new PairNode(ndi.GetElements()[numArray[index3, index5]], ndi.GetElements()[numArray[index4, index5]]));
                    }
                    else
                    {
                        devDept.Geometry.Segment2D segment2D = new devDept.Geometry.Segment2D(new devDept.Geometry.Point2D(ndi.GetElements()[numArray[index3, index5]].GetX(), ndi.GetElements()[numArray[index3, index5]].GetY()), new devDept.Geometry.Point2D(ndi.GetElements()[numArray[index4, index5]].GetX(), ndi.GetElements()[numArray[index4, index5]].GetY()));
                        bool flag = false;
                        foreach (devDept.Geometry.Polygon2D polygon in polygons)
                        {
                            if (polygon.Intersect(segment2D))
                            {
                                flag = true;
                                break;
                            }
                        }
                        if (!flag)
                            ndi.GetViews().Add(new PairNode(ndi.GetElements()[numArray[index3, index5]], ndi.GetElements()[numArray[index4, index5]]));
                    }
                }
                // Vertical neighbour edge, between rows index5 and index6 in column index3.
                if (numArray[index3, index5] != -1 && numArray[index3, index6] != -1)
                {
                    if (fastMesh && !isTrimmed)
                    {
                        ndi.GetViews().Add(new PairNode(ndi.GetElements()[numArray[index3, index5]], ndi.GetElements()[numArray[index3, index6]]));
                    }
                    else
                    {
                        devDept.Geometry.Segment2D segment2D = new devDept.Geometry.Segment2D(new devDept.Geometry.Point2D(ndi.GetElements()[numArray[index3, index5]].GetX(), ndi.GetElements()[numArray[index3, index5]].GetY()), new devDept.Geometry.Point2D(ndi.GetElements()[numArray[index3, index6]].GetX(), ndi.GetElements()[numArray[index3, index6]].GetY()));
                        bool flag = false;
                        foreach (devDept.Geometry.Polygon2D polygon in polygons)
                        {
                            if (polygon.Intersect(segment2D))
                            {
                                flag = true;
                                break;
                            }
                        }
                        if (!flag)
                            ndi.GetViews().Add(new PairNode(ndi.GetElements()[numArray[index3, index5]], ndi.GetElements()[numArray[index3, index6]]));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Enriches contour polygons with points from their trim curves, so that straight contour
    /// segments follow the curve in the triangulation. For each segment that starts at a trim-curve
    /// point, the matching TrimCurve is found. Segments running along U or V get the curve's
    /// interior vertices projected onto them, segments along a seam use the seam projections, and
    /// segments at a pole are left as they are. Coordinates are scaled by su and sv throughout.
    /// </summary>
    internal static void AddTrimCurvePoints(
      devDept.Eyeshot.Entities.Surface s,
      IList<devDept.Geometry.Polygon2D> contours,
      IList<devDept.Eyeshot.Entities.ICurve> trimCurves,
      double su,
      double sv,
      double[] sourceVectorLengths)
    {
        foreach (devDept.Geometry.Polygon2D contour in contours)
        {
            List<devDept.Geometry.Point2D> list = new List<devDept.Geometry.Point2D>(contour.Points);
            // contour.Points.Length is read on every pass, so the loop covers inserted points' new
            // length. The index jumps past inserted points, so they are not processed again.
            for (int index = 0; index < contour.Points.Length - 1; ++index)
            {
                devDept.Eyeshot.Entities.Surface.PolygonPoint point1 = (devDept.Eyeshot.Entities.Surface.PolygonPoint)contour.Points[index];
                devDept.Eyeshot.Entities.Surface.PolygonPoint point2 = (devDept.Eyeshot.Entities.Surface.PolygonPoint)contour.Points[index + 1];
                if (point1.TrimCurveIndex != -1)
                {
                    devDept.Geometry.Segment2D segment2D = new devDept.Geometry.Segment2D((devDept.Geometry.Point2D)point1, (devDept.Geometry.Point2D)point2);
                    devDept.Eyeshot.Entities.TrimCurve trimCurve = FindTrimCurve(trimCurves, point1);
                    // Skips curves flagged afgi, point edges when sourceVectorLengths is set, and
                    // edges whose Vertices are null or a single point. Cones bypass the Vertices
                    // check.
                    if (!trimCurve.afgi && (!trimCurve.Edge.IsPoint || sourceVectorLengths == null) && (s is devDept.Eyeshot.Entities.ConicalSurface || ((devDept.Eyeshot.Entities.Entity)trimCurve.Edge).Vertices != null && ((devDept.Eyeshot.Entities.Entity)trimCurve.Edge).Vertices.Length != 1))
                    {
                        devDept.Eyeshot.Entities.ICurve edge = trimCurve.Edge;
                        // Tolerance derived from the edge through aews and aewt.
                        double tol = devDept.Eyeshot.Entities.Surface.aewt(devDept.Eyeshot.Entities.Surface.aews(new devDept.Eyeshot.Entities.ICurve[] { edge }));
                        double deltaV = Math.Abs(segment2D.P1.Y - segment2D.P0.Y);
                        double deltaU = Math.Abs(segment2D.P1.X - segment2D.P0.X);
                        // alongU: the segment has relatively constant V against the scaled V
                        // length, or it comes from a circle on a revolved surface whose plane is
                        // perpendicular to the axis and runs more in U than in V.
                        bool alongU = edge is devDept.Eyeshot.Entities.Circle && s is devDept.Eyeshot.Entities.RevolvedSurface && devDept.Geometry.Vector3D.AreParallel(((devDept.Eyeshot.Entities.Circle)edge).Plane.AxisZ, ((devDept.Eyeshot.Entities.RevolvedSurface)s).Axis) && deltaU > deltaV || devDept.Geometry.Utility.AreRelativelyEqual(segment2D.P0.Y, segment2D.P1.Y, s.DomainV.Length * sv);
                        bool atVLow = devDept.Geometry.Utility.AreEqual(segment2D.P0.Y, s.DomainV.Low * sv, s.DomainV.Length * sv);
                        bool atVHigh = devDept.Geometry.Utility.AreEqual(segment2D.P0.Y, s.DomainV.High * sv, s.DomainV.Length * sv);
                        bool handled = false;
                        // A U-wise segment on a V boundary where the surface has a pole point
                        // (topEdge or bottomEdge) gets no extra points.
                        if (alongU && (atVHigh && s.topEdge != (devDept.Geometry.Point3D)null || atVLow && s.bottomEdge != (devDept.Geometry.Point3D)null))
                            handled = true;
                        bool onVBoundary = atVLow || atVHigh;
                        // Along a V-side seam, curved edges are projected with V fixed at the
                        // segment's value.
                        if (s.SeamV != null && alongU && onVBoundary && !devDept.Geometry.Utility.IsLine(edge))
                        {
                            devDept.Geometry.Point2D[] pointsOverSeam = ProjectEdgeOnSeamV(s, ((devDept.Eyeshot.Entities.Entity)edge).Vertices, segment2D, point1, segment2D.P0.Y, tol, su, sv);
                            if (pointsOverSeam.Length != 0)
                            {
                                list.InsertRange(index + 1, pointsOverSeam);
                                contour.Points = list.ToArray();
                                index += pointsOverSeam.Length;
                                handled = true;
                            }
                        }
                        // alongV: relatively constant U, or a circle edge on a non-spherical
                        // surface that runs more in V than in U.
                        bool alongV = edge is devDept.Eyeshot.Entities.Circle && deltaV > deltaU && !(s is devDept.Eyeshot.Entities.SphericalSurface) || devDept.Geometry.Utility.AreRelativelyEqual(segment2D.P0.X, segment2D.P1.X, s.DomainU.Length * su);
                        bool atULow = devDept.Geometry.Utility.AreEqual(segment2D.P0.X, s.DomainU.Low * su, s.DomainU.Length * su);
                        bool atUHigh = devDept.Geometry.Utility.AreEqual(segment2D.P0.X, s.DomainU.High * su, s.DomainU.Length * su);
                        bool onUBoundary = atULow || atUHigh;
                        // Along a U-side seam, edges are projected with U fixed. The exception is
                        // straight edges when no sourceVectorLengths are given, which are left as
                        // they are.
                        if (s.SeamU != null && alongV && onUBoundary && !handled)
                        {
                            if (sourceVectorLengths != null || !devDept.Geometry.Utility.IsLine(edge))
                            {
                                devDept.Geometry.Point2D[] pointsOverSeam = ProjectEdgeOnSeamU(s, ((devDept.Eyeshot.Entities.Entity)edge).Vertices, segment2D, point1, segment2D.P0.X, tol, su, sv);
                                if (pointsOverSeam.Length != 0)
                                {
                                    list.InsertRange(index + 1, pointsOverSeam);
                                    contour.Points = list.ToArray();
                                    index += pointsOverSeam.Length;
                                    handled = true;
                                }
                            }
                            else
                                handled = true;
                        }
                        if (!handled)
                        {
                            // Other U- or V-wise segments get projected points. Any other segment
                            // advances the index by Vertices.Length − 2; with the loop's
                            // increment, a 5-vertex curve moves the next segment examined 4 points
                            // further on.
                            if (alongU || alongV)
                            {
                                devDept.Geometry.Point2D[] projected = ProjectEdgeOnSegment(s, ((devDept.Eyeshot.Entities.Entity)edge).Vertices, segment2D, point1, tol, alongU, su, sv);
                                if (projected.Length != 0)
                                {
                                    list.InsertRange(index + 1, projected);
                                    contour.Points = list.ToArray();
                                    index += projected.Length;
                                }
                            }
                            else
                                index += ((devDept.Eyeshot.Entities.Entity)edge).Vertices.Length - 2;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// First individual curve, of any trim curve, whose non-negative Index equals the point's
    /// TrimCurveIndex; null when none matches.
    /// </summary>
    private static devDept.Eyeshot.Entities.TrimCurve FindTrimCurve(
      IList<devDept.Eyeshot.Entities.ICurve> trimCurves,
      devDept.Eyeshot.Entities.Surface.PolygonPoint cur)
    {
        foreach (devDept.Eyeshot.Entities.ICurve trimCurve1 in trimCurves)
        {
            foreach (devDept.Eyeshot.Entities.TrimCurve individualCurve in trimCurve1.GetIndividualCurves())
            {
                int index = individualCurve.Index;
                if (index > -1 && index == cur.TrimCurveIndex)
                    return individualCurve;
            }
        }
        return null;
    }

    /// <summary>
    /// Projects an edge's interior vertices onto the contour segment, skipping the first and last.
    /// Each is inverted to U/V, and the segment's constant coordinate is forced: V when uVariable,
    /// U otherwise. A point is kept only if it projects strictly inside the segment. For
    /// local-inversion surfaces, each inversion starts from the previous result and falls back to a
    /// global PointInversion when refinement fails or misses by more than tol. Results are scaled
    /// by su and sv and duplicates removed.
    /// </summary>
    private static devDept.Geometry.Point2D[] ProjectEdgeOnSegment(
      devDept.Eyeshot.Entities.Surface a,
      devDept.Geometry.Point3D[] edgeSrc,
      devDept.Geometry.Segment2D curSeg,
      devDept.Eyeshot.Entities.Surface.PolygonPoint curSegEnd,
      double tol,
      bool uVariable,
      double su,
      double sv)
    {
        int length = edgeSrc.Length;
        List<devDept.Geometry.Point2D> points = new List<devDept.Geometry.Point2D>(length);
        double lastU = curSegEnd.X / su;
        double lastV = curSegEnd.Y / sv;
        devDept.Geometry.Vector2D dir = null;
        bool localInversion = UsesLocalInversion(a);
        for (int index = 1; index < length - 1; ++index)
        {
            double u;
            double v;
            bool found;
            if (localInversion)
            {
                u = lastU;
                v = lastV;
                devDept.Geometry.Vector3D distance;
                devDept.Geometry.Vector3D derivativeU;
                devDept.Geometry.Vector3D derivativeV;
                found = a.RefinePointInversion(edgeSrc[index], ref u, ref v, false, out distance, out derivativeU, out derivativeV, out dir);
                if (!found || distance.Length > tol)
                    found = a.PointInversion(edgeSrc[index], tol, out u, out v);
            }
            else
                found = a.PointInversion(edgeSrc[index], tol, out u, out v);
            if (uVariable)
                v = curSegEnd.Y / sv;
            else
                u = curSegEnd.X / su;
            devDept.Geometry.Point2D point = new devDept.Geometry.Point2D(u * su, v * sv);
            bool inside = IsInterior(curSeg.Project(point));
            // If no inversion succeeded, the overload that also returns dir is tried.
            if (!found)
            {
                a.PointInversion(edgeSrc[index], tol, out u, out v, out dir);
                if (uVariable)
                    v = curSegEnd.Y / sv;
                else
                    u = curSegEnd.X / su;
                point = new devDept.Geometry.Point2D(u * su, v * sv);
                inside = IsInterior(curSeg.Project(point));
            }
            // The next vertex's refinement starts from here.
            lastU = u;
            lastV = v;
            if (inside)
            {
                // A dir more than 30 degrees off the segment's tangent triggers a fresh global
                // inversion, and the point is dropped if that one lands outside the segment.
                if (dir != (devDept.Geometry.Vector2D)null)
                {
                    dir.Normalize();
                    if (devDept.Geometry.Vector2D.AngleBetween(curSeg.Tan(), dir) > Math.PI / 6.0)
                    {
                        a.PointInversion(edgeSrc[index], tol, out u, out v, out dir);
                        if (uVariable)
                            v = curSegEnd.Y / sv;
                        else
                            u = curSegEnd.X / su;
                        point = new devDept.Geometry.Point2D(u * su, v * sv);
                        if (!IsInterior(curSeg.Project(point)))
                            continue;
                    }
                }
                points.Add(point);
            }
        }
        if (points.Count > 1)
            points = new List<devDept.Geometry.Point2D>(devDept.Geometry.Utility.RemoveDuplicates<devDept.Geometry.Point2D>((IList<devDept.Geometry.Point2D>)points));
        return points.ToArray();
    }

    /// <summary>
    /// Exact Surface type, or a TabulatedSurface that is not IsOrthogonal(); all other surface
    /// types use global inversion only.
    /// </summary>
    private static bool UsesLocalInversion(devDept.Eyeshot.Entities.Surface a)
    {
        return a.GetType() == typeof(devDept.Eyeshot.Entities.Surface) || a.GetType() == typeof(devDept.Eyeshot.Entities.TabulatedSurface) && !((devDept.Eyeshot.Entities.TabulatedSurface)a).IsOrthogonal();
    }

    /// <summary>
    /// Strictly inside the unit parameter range with a 1e-12 margin at each end, so a segment's end
    /// points are never inserted again.
    /// </summary>
    private static bool IsInterior(double t)
    {
        return t > 1E-12 && t < 0.999999999999;
    }

    /// <summary>
    /// Seam variant of ProjectEdgeOnSegment for U-wise segments. V is forced to sVal, which is
    /// already scaled and so is divided by sv. There is no direction check and no duplicate
    /// removal.
    /// </summary>
    private static devDept.Geometry.Point2D[] ProjectEdgeOnSeamV(
      devDept.Eyeshot.Entities.Surface a,
      devDept.Geometry.Point3D[] edgeSrc,
      devDept.Geometry.Segment2D curSeg,
      devDept.Eyeshot.Entities.Surface.PolygonPoint curSegEnd,
      double sVal,
      double tol,
      double su,
      double sv)
    {
        int length = edgeSrc.Length;
        List<devDept.Geometry.Point2D> points = new List<devDept.Geometry.Point2D>(length);
        double lastU = curSegEnd.X / su;
        double lastV = curSegEnd.Y / sv;
        bool localInversion = UsesLocalInversion(a);
        for (int index = 1; index < length - 1; ++index)
        {
            double u;
            double v;
            if (localInversion)
            {
                u = lastU;
                v = lastV;
                devDept.Geometry.Vector3D distance;
                devDept.Geometry.Vector3D derivativeU;
                devDept.Geometry.Vector3D derivativeV;
                devDept.Geometry.Vector2D dir;
                if (!a.RefinePointInversion(edgeSrc[index], ref u, ref v, false, out distance, out derivativeU, out derivativeV, out dir) || distance.Length > tol)
                    a.PointInversion(edgeSrc[index], tol, out u, out v);
            }
            else
                a.PointInversion(edgeSrc[index], tol, out u, out v);
            v = sVal / sv;
            lastU = u;
            lastV = v;
            devDept.Geometry.Point2D point = new devDept.Geometry.Point2D(u * su, v * sv);
            if (IsInterior(curSeg.Project(point)))
                points.Add(point);
        }
        return points.ToArray();
    }

    /// <summary>
    /// Seam variant for V-wise segments: U is forced to sVal / su, otherwise as in
    /// ProjectEdgeOnSeamV.
    /// </summary>
    private static devDept.Geometry.Point2D[] ProjectEdgeOnSeamU(
      devDept.Eyeshot.Entities.Surface a,
      devDept.Geometry.Point3D[] edgeSrc,
      devDept.Geometry.Segment2D curSeg,
      devDept.Eyeshot.Entities.Surface.PolygonPoint curSegEnd,
      double sVal,
      double tol,
      double su,
      double sv)
    {
        int length = edgeSrc.Length;
        List<devDept.Geometry.Point2D> points = new List<devDept.Geometry.Point2D>(length);
        double lastU = curSegEnd.X / su;
        double lastV = curSegEnd.Y / sv;
        bool localInversion = UsesLocalInversion(a);
        for (int index = 1; index < length - 1; ++index)
        {
            double u;
            double v;
            if (localInversion)
            {
                u = lastU;
                v = lastV;
                devDept.Geometry.Vector3D distance;
                devDept.Geometry.Vector3D derivativeU;
                devDept.Geometry.Vector3D derivativeV;
                devDept.Geometry.Vector2D dir;
                if (!a.RefinePointInversion(edgeSrc[index], ref u, ref v, false, out distance, out derivativeU, out derivativeV, out dir) || distance.Length > tol)
                    a.PointInversion(edgeSrc[index], tol, out u, out v);
            }
            else
                a.PointInversion(edgeSrc[index], tol, out u, out v);
            u = sVal / su;
            lastU = u;
            lastV = v;
            devDept.Geometry.Point2D point = new devDept.Geometry.Point2D(u * su, v * sv);
            if (IsInterior(curSeg.Project(point)))
                points.Add(point);
        }
        return points.ToArray();
    }

    /// <summary>
    /// Orders points by distance from a fixed origin. In AddGridIntersectionsInDirection the points
    /// all lie on one segment from p1, so they sort in order along it.
    /// </summary>
    private sealed class DistanceComparer : IComparer<devDept.Geometry.Point2D>
    {
        private readonly devDept.Geometry.Point2D origin;

        public DistanceComparer(devDept.Geometry.Point2D start) => this.origin = start;

        public int Compare(devDept.Geometry.Point2D first, devDept.Geometry.Point2D second)
        {
            return this.origin.DistanceTo(first).CompareTo(this.origin.DistanceTo(second));
        }
    }

    /// <summary>
    /// Contour points inserted on one edge, queued until after triangulation so that
    /// TryMeshWithGrid can merge them into the edge's end vertices.
    /// </summary>
    private sealed class PendingCollapse
    {
        /// <summary>
        /// Mutable: TryMeshWithGrid retargets it when the previous entry's end vertex disappears in
        /// a collapse.
        /// </summary>
        public int StartNode;
        /// <summary>
        /// Index of the edge's end vertex, which is the contour's first vertex for the closing
        /// edge.
        /// </summary>
        public int EndNode;
        /// <summary>
        /// Vertex indices of the inserted points, in the order they were numbered.
        /// </summary>
        public readonly List<int> PendingIndices;

        public PendingCollapse(int startId, int endId, List<int> ids)
        {
            this.StartNode = startId;
            this.EndNode = endId;
            this.PendingIndices = ids;
        }
    }
}
