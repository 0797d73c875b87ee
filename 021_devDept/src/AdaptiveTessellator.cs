/*
 * Builds two sets of axis-parallel slice lines across a padded bounding box. Horizontal slices go
 * into SegmentsAlongX and vertical ones into SegmentsAlongY, placed adaptively along a CurveSource
 * built on the box's diagonal. ComputeBounds runs the two sets on parallel tasks. Each task seeds
 * its list with the slice at parameter 0, then recursively bisects the parameter range and sends
 * every probed slice to its own SortedItemWriter child. Draw and ComputeSequential both rebuild
 * the slices first, then pass the two lists to BuildSegmentsA or BuildSegmentsB.
 */
using System;
using System.Collections.Generic;

internal sealed class AdaptiveTessellator : GridSegments
{
    #region Private
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected double MinX, MaxX, MinY, MaxY, MinTolerance, FlatnessLimit;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected List<SegmentSet> SegmentsAlongX = new List<SegmentSet>(), SegmentsAlongY = new List<SegmentSet>();
    #endregion

    public AdaptiveTessellator()
    {
        Children.Clear();
        // Children[0] receives only slices from the X task and Children[1] only slices from the Y
        // task, so the two parallel tasks never share a writer.
        Children.Add(new SortedItemWriter());
        Children.Add(new SortedItemWriter());

        Children[0].Begin();
        Children[1].Finish();

        Index = 1u;
        Scale = 1;
        MinTolerance = 0.1;
        FlatnessLimit = 0.999;
    }

    public override void Dispose()
    {
        Children.Clear();

        base.Dispose();
    }

    public void SetTolerance(double a)
    {
        MinTolerance = a;
    }

    public void SetFlatnessLimit(double a)
    {
        FlatnessLimit = a;
    }

    public override void Draw()
    {
        ComputeBounds();
        BuildSegmentsA(SegmentsAlongX, SegmentsAlongY);
    }

    public override void ComputeSequential()
    {
        ComputeBounds();
        BuildSegmentsB(SegmentsAlongX, SegmentsAlongY);
    }

    public override void SetScale(double a)
    {
        Scale = a;
        // Overrides any earlier SetTolerance value. For example, Scale 5 gives MinTolerance 0.5,
        // so call SetTolerance afterwards to keep a custom value.
        MinTolerance = Scale / 10;
    }

    protected void ComputeBounds()
    {
        // Pads each side by twice the spatial index tolerance: X bounds 0 to 10 with tolerance
        // 0.01 become -0.02 to 10.02.
        MinX = Context.Bounds.Min.X - 2 * SpatialIndex.GetTolerance();
        MaxX = Context.Bounds.Max.X + 2 * SpatialIndex.GetTolerance();
        MinY = Context.Bounds.Min.Y - 2 * SpatialIndex.GetTolerance();
        MaxY = Context.Bounds.Max.Y + 2 * SpatialIndex.GetTolerance();

        Segment tempbb = new Segment(new Coord3(MinX, MinY, spacing), new Coord3(MaxX, MaxY, spacing));
        // Slice positions are read from this source at parameters in [0, 1]. CreateMatrix(t).Y
        // places a horizontal slice and CreateMatrix(t).X places a vertical one.
        ModelBase surface = new CurveSource(tempbb);

        System.Threading.Tasks.Task t0 = System.Threading.Tasks.Task.Run(() =>
        {
            SegmentsAlongX.Clear();

            SegmentSet vSlice0;
            SegmentSet vSlice1;
            Coord3 startPoint1 = new Coord3(MinX, surface.CreateMatrix(0).Y, spacing);
            Coord3 endPoint1 = new Coord3(MaxX, surface.CreateMatrix(0).Y, spacing);
            Coord3 startPoint2 = new Coord3(MinX, surface.CreateMatrix(1).Y, spacing);
            Coord3 endPoint2 = new Coord3(MaxX, surface.CreateMatrix(1).Y, spacing);

            vSlice0 = new SegmentSet(startPoint1, endPoint1);
            vSlice1 = new SegmentSet(startPoint2, endPoint2);
            // Both end slices go to the writer, but only the parameter-0 slice is listed here. The
            // parameter-1 slice enters the list as the upper slice of the last accepted interval.
            Children[0].ProcessItem(vSlice0);
            Children[0].ProcessItem(vSlice1);
            SegmentsAlongX.Add(vSlice0);
            RefineAlongX(surface, 0, 1, new SegmentSet(vSlice0), new SegmentSet(vSlice1));
        });
        System.Threading.Tasks.Task t1 = System.Threading.Tasks.Task.Run(() =>
        {
            SegmentsAlongY.Clear();

            SegmentSet uSlice0;
            SegmentSet uSlice1;
            Coord3 startPoint1 = new Coord3(surface.CreateMatrix(0).X, MinY, spacing);
            Coord3 endPoint1 = new Coord3(surface.CreateMatrix(0).X, MaxY, spacing);
            Coord3 startPoint2 = new Coord3(surface.CreateMatrix(1).X, MinY, spacing);
            Coord3 endPoint2 = new Coord3(surface.CreateMatrix(1).X, MaxY, spacing);

            uSlice0 = new SegmentSet(startPoint1, endPoint1);
            uSlice1 = new SegmentSet(startPoint2, endPoint2);
            Children[1].ProcessItem(uSlice0);
            Children[1].ProcessItem(uSlice1);
            SegmentsAlongY.Add(uSlice0);
            RefineAlongY(surface, 0, 1, new SegmentSet(uSlice0), new SegmentSet(uSlice1));
        });

        System.Threading.Tasks.Task.WaitAll(t0, t1);
    }

    /// <summary>
    /// Every call sends its midpoint slice to Children[0], even when that slice is not kept. The
    /// gap tested is only between the two end slices. With Scale 1, end slices at Y 0 and Y 3 give
    /// error 3, so both halves recurse without a flatness test. At Y 0 and Y 0.8 the three slices
    /// are checked for collinearity instead.
    /// </summary>
    protected void RefineAlongX(ModelBase surface, double v0, double v1, SegmentSet vMinSlice, SegmentSet v1Slice)
    {
        double vMid = v0 + (v1 - v0) / 2;
        SegmentSet vMidSlice;
        double error;

        Coord3 starPoint = new Coord3(MinX, surface.CreateMatrix(vMid).Y, spacing);
        Coord3 endPoint = new Coord3(MaxX, surface.CreateMatrix(vMid).Y, spacing);
        vMidSlice = new SegmentSet(starPoint, endPoint);

        Children[0].ProcessItem(vMidSlice);

        error = Math.Abs(vMinSlice.Start.Y - v1Slice.Start.Y);

        if (error > Scale)
        {
            RefineAlongX(surface, v0, vMid, new SegmentSet(vMinSlice), new SegmentSet(vMidSlice));
            RefineAlongX(surface, vMid, v1, new SegmentSet(vMidSlice), new SegmentSet(v1Slice));
        }
        else if (!IsFlatSegment(new SegmentSet(vMinSlice), new SegmentSet(vMidSlice), new SegmentSet(v1Slice)))
        {
            // A curved interval is split only while it is wider than MinTolerance. Below that the
            // interval is accepted and adds its upper slice, which ends the recursion.
            if (error > MinTolerance)
            {
                RefineAlongX(surface, v0, vMid, new SegmentSet(vMinSlice), new SegmentSet(vMidSlice));
                RefineAlongX(surface, vMid, v1, new SegmentSet(vMidSlice), new SegmentSet(v1Slice));
            }
            else
            {
                SegmentsAlongX.Add(v1Slice);
            }
        }
        else
        {
            // A flat interval keeps only its upper slice.
            SegmentsAlongX.Add(v1Slice);
        }

    }

    /// <summary>
    /// Mirrors RefineAlongX for vertical slices. Positions come from CreateMatrix(u).X, the gap is
    /// measured on Start.X, and probed slices go to Children[1].
    /// </summary>
    protected void RefineAlongY(ModelBase surface, double u0, double u1, SegmentSet uMinSlice, SegmentSet u1Slice)
    {
        double uMid = u0 + (u1 - u0) / 2;
        SegmentSet uMidSlice;
        double error;

        Coord3 starPoint = new Coord3(surface.CreateMatrix(uMid).X, MinY, spacing);
        Coord3 endPoint = new Coord3(surface.CreateMatrix(uMid).X, MaxY, spacing);
        uMidSlice = new SegmentSet(starPoint, endPoint);

        Children[1].ProcessItem(uMidSlice);

        error = Math.Abs(uMinSlice.Start.X - u1Slice.Start.X);

        if (error > Scale)
        {
            RefineAlongY(surface, u0, uMid, new SegmentSet(uMinSlice), new SegmentSet(uMidSlice));
            RefineAlongY(surface, uMid, u1, new SegmentSet(uMidSlice), new SegmentSet(u1Slice));
        }
        else if (!IsFlatSegment(new SegmentSet(uMinSlice), new SegmentSet(uMidSlice), new SegmentSet(u1Slice)))
        {
            if (error > MinTolerance)
            {
                RefineAlongY(surface, u0, uMid, new SegmentSet(uMinSlice), new SegmentSet(uMidSlice));
                RefineAlongY(surface, uMid, u1, new SegmentSet(uMidSlice), new SegmentSet(u1Slice));
            }
            else
            {
                SegmentsAlongY.Add(u1Slice);
            }
        }
        else
        {
            SegmentsAlongY.Add(u1Slice);
        }
    }

    // Controllo sull'allineamento dei segmenti
    protected bool IsFlatSegment(SegmentSet minSlice, SegmentSet mid, SegmentSet u1Slice)
    {
        // Three slices count as flat only if they have equal GetCount and, at each index, their
        // end points and then their start points pass IsFlatAt. Slices with a count of zero count
        // as flat.
        if (minSlice.GetCount() != u1Slice.GetCount())
            return false;

        if (minSlice.GetCount() != mid.GetCount())
            return false;

        if (mid.GetCount() != u1Slice.GetCount())
            return false;

        if (!minSlice.IsEmpty())
        {
            for (int i = 0; i < minSlice.GetCount(); i++)
            {
                if (!IsFlatAt(minSlice.GetEndPoint(i), mid.GetEndPoint(i), u1Slice.GetEndPoint(i)))
                    return false;

                if (!IsFlatAt(minSlice.GetStartPoint(i), mid.GetStartPoint(i), u1Slice.GetStartPoint(i)))
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The normalized dot product of the steps min→mid and mid→max is the cosine of the bend. For
    /// example, (0,0), (1,0), (2,0.01) give about 0.99995, which is above 0.999, so the points
    /// count as flat.
    /// </summary>
    protected bool IsFlatAt(Coord3 minPoint, Coord3 midPoint, Coord3 maxPoint)
    {
        Coord3 vec1 = midPoint - minPoint;
        Coord3 vec2 = maxPoint - midPoint;

        vec1.Normalize();
        vec2.Normalize();

        double cos = vec1.Dot(vec2);
        if (cos > FlatnessLimit)
            return true;
        else
            return false;
    }
}
