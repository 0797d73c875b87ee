/*
 * Builds parameter ranges (Edge2) along segment chains by querying the milling geometry's
 * triangles near each chain and passing every candidate through the tool's contact routines in
 * parallel. Configure must run first to supply the setup, geometry and optional bounds that Sweep
 * and the nested SliceContext read. Tool, Items and the ConstrainX and ConstrainY flags come from
 * the base group. Sweep builds one SliceContext per chain and runs SliceContext.Process for each
 * candidate triangle on the thread pool. Only after that loop ends are the collected ranges
 * appended to the chain, and their count is added to the caller's counter.
 */
using devDept.Eyeshot;
using devDept.Geometry;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

internal sealed class LayerBuilder : TransformGroup
{
    // Fields
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private devDept.Eyeshot.Milling.Setup setup;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private devDept.Eyeshot.Milling.Geometry3D geometry;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private BoundingBox bounds;

    // Methods
    public LayerBuilder()
    {
    }

    /// <summary>
    /// Stores the state that every later sweep reads, so it must be called before any SweepSegment
    /// or SweepSegments call; nothing is validated here.
    /// </summary>
    public void Configure(devDept.Eyeshot.Milling.Setup setup, devDept.Eyeshot.Milling.Geometry3D geom, BoundingBox pass)
    {
        this.setup = setup;
        this.geometry = geom;
        this.bounds = pass;
    }

    /// <summary>
    /// Sweeps each chain in Items without collecting touched triangles; the foreach casts every
    /// item to SegmentChain, so any other item type throws.
    /// </summary>
    public void SweepSegments(double step, double maxdepth, ref int points)
    {
        foreach (SegmentChain cell2 in this.Items)
        {
            this.Sweep(cell2, step, maxdepth, ref points, null);
        }
    }

    /// <summary>
    /// Same as above, but every triangle that passes the filters in Process is added to paintList
    /// once.
    /// </summary>
    public void SweepSegments(double step, double maxdepth, ref int points, List<SurfaceMapper> paintList)
    {
        foreach (SegmentChain cell2 in this.Items)
        {
            this.Sweep(cell2, step, maxdepth, ref points, paintList);
        }
    }

    /// <summary>
    /// Sweeps a single chain, which need not belong to Items.
    /// </summary>
    public void SweepSegment(SegmentChain cell, double step, double maxdepth, ref int points, List<SurfaceMapper> paintList)
    {
        this.Sweep(cell, step, maxdepth, ref points, paintList);
    }

    private void Sweep(SegmentChain cell, double step, double maxdepth, ref int points, List<SurfaceMapper> paintList)
    {
        SliceContext context = new SliceContext();
        context.owner = this;
        context.segment = cell;
        context.offset = step;
        context.collected = paintList;
        context.state = new IncumbentPoint();
        ParameterRange cylRange = new ParameterRange();
        // The tool radius pads both the across-chain window and each triangle's extent in Process,
        // so triangles within one radius of the chain still count.
        context.tolerance = this.Tool.GetRadius();
        // With ConstrainX the across-chain window is taken in Y around the chain's start Y; its
        // bounds go into the range's X fields, which FindTrianglesX receives. E.g. start Y 20 and
        // radius 3 give 17..23, cut to 18..23 when the bounds span Y 18..40.
        if (this.ConstrainX)
        {
            context.state.X = 0;
            context.state.Y = context.segment.Start.Y;
            context.state.Z = context.segment.Start.Z;
            Interval interval = new Interval(context.state.Y - context.tolerance, context.state.Y + context.tolerance);
            cylRange.MinX = interval.Low;
            cylRange.MaxX = interval.High;
            if (this.bounds != null)
            {
                Interval interval2 = new Interval(this.bounds.Min.Y, this.bounds.Max.Y);
                Interval interval3 = Interval.Intersection(interval, interval2);
                // A window that does not meet the bounds (zero length) ends the sweep before any
                // query, leaving points unchanged.
                if (interval3.Length == 0)
                {
                    return;
                }
                cylRange.MinX = interval3.Low;
                cylRange.MaxX = interval3.High;
            }
        }
        else if (this.ConstrainY)
        {
            // Mirror case: the across-chain window is taken in X around the chain's start X.
            context.state.X = context.segment.Start.X;
            context.state.Y = 0;
            context.state.Z = context.segment.Start.Z;
            Interval interval4 = new Interval(context.state.X - context.tolerance, context.state.X + context.tolerance);
            cylRange.MinX = interval4.Low;
            cylRange.MaxX = interval4.High;
            if (this.bounds != null)
            {
                Interval interval5 = new Interval(this.bounds.Min.X, this.bounds.Max.X);
                Interval interval6 = Interval.Intersection(interval4, interval5);
                if (interval6.Length == 0)
                {
                    return;
                }
                cylRange.MinX = interval6.Low;
                cylRange.MaxX = interval6.High;
            }
        }
        // The range's Y fields hold the height band starting at the chain's Z. E.g. Z 10, maxdepth
        // 5 and step 0.5 give 10..15.5; a maxdepth of zero or less uses the tool length instead.
        cylRange.MinY = context.state.Z;
        cylRange.MaxY = context.state.Z + ((maxdepth > 0) ? (maxdepth + context.offset) : this.Tool.GetLength());
        // Any case other than ConstrainX uses the Y query.
        IEnumerable<SurfaceMapper> enumerable = this.ConstrainX ? this.geometry.FindTrianglesX(this.setup, cylRange) : this.geometry.FindTrianglesY(this.setup, cylRange);
        // ConcurrentBag lets many Process calls add results at once.
        context.results = new ConcurrentBag<Edge2>();
        // The chain is only read during this loop, so OverlapsAnyPiece in Process sees pieces from
        // earlier sweeps, never pieces from this sweep.
        Parallel.ForEach<SurfaceMapper>(enumerable, new Action<SurfaceMapper>(context.Process));
        points += context.results.Count;
        // Pieces are appended serially, after all threads finish.
        foreach (Edge2 edge in context.results)
        {
            context.segment.AddPiece(edge);
        }
    }

    /// <summary>
    /// Returns true to discard p when the chain points at p.Min and p.Max show it lies wholly
    /// outside the chain along the active axis; otherwise it resets an overshooting end to 0 or 1.
    /// E.g. chain X 0..10, with Min at X -2 and Max at X 12: Min becomes 0, Max becomes 1, and the
    /// result is false. Min at X 10 or beyond, or Max at X 0 or before, discards p.
    /// </summary>
    private bool ClipToSegment(SegmentChain cell, Edge2 p)
    {
        if (this.ConstrainX)
        {
            Vector32 startPoint = cell.PointAt(p.Min);
            if (startPoint.X < cell.Start.X)
            {
                p.Min = 0;
            }
            if (startPoint.X >= cell.End.X)
            {
                return true;
            }
            Vector32 endPoint = cell.PointAt(p.Max);
            if (endPoint.X > cell.End.X)
            {
                p.Max = 1;
            }
            if (endPoint.X <= cell.Start.X)
            {
                return true;
            }
        }
        else
        {
            // Same rules applied to Y coordinates when ConstrainX is false.
            Vector32 startPoint = cell.PointAt(p.Min);
            if (startPoint.Y < cell.Start.Y)
            {
                p.Min = 0;
            }
            if (startPoint.Y >= cell.End.Y)
            {
                return true;
            }
            Vector32 endPoint = cell.PointAt(p.Max);
            if (endPoint.Y > cell.End.Y)
            {
                p.Max = 1;
            }
            if (endPoint.Y <= cell.Start.Y)
            {
                return true;
            }
        }
        return false;
    }

    // Nested Types
    private sealed class SliceContext
    {
        // Fields
        public LayerBuilder owner;
        /// <summary>
        /// Tool radius set by Sweep; it pads the triangle extents in Process.
        /// </summary>
        public double tolerance;
        public SegmentChain segment;
        /// <summary>
        /// The chain start with its along-chain coordinate zeroed; Process reads only its Z.
        /// </summary>
        public IncumbentPoint state;
        /// <summary>
        /// The sweep step, which also sets the Z comparison argument in Process.
        /// </summary>
        public double offset;
        /// <summary>
        /// The caller's paint list or null; it is shared across threads, so access is locked.
        /// </summary>
        public List<SurfaceMapper> collected;
        public ConcurrentBag<Edge2> results;

        // Methods
        public SliceContext()
        {
        }

        /// <summary>
        /// Runs on pool threads, once per candidate triangle. It skips triangles that lie too far
        /// along the chain, are already covered, or sit level with the chain. Otherwise it builds
        /// one Edge2 from the tool's triangle, edge and corner contacts and queues it unless
        /// ClipToSegment rejects it.
        /// </summary>
        internal void Process(SurfaceMapper elem)
        {
            if (this.owner.ConstrainX)
            {
                double low = elem.Source.Bounds.Min.X - this.tolerance;
                double high = elem.Source.Bounds.Max.X + this.tolerance;
                // The padded triangle extent lies entirely before the chain start or after its
                // end. E.g. chain X 0..10, radius 1 and triangle X 11.5..14 give low 10.5 > 10, so
                // the triangle is skipped.
                if ((low > this.segment.End.X) || (high < this.segment.Start.X))
                {
                    return;
                }
                // The padded extent is turned into chain parameters; if that span overlaps a piece
                // already on the chain, the triangle is skipped.
                Edge2 span = new Edge2(this.segment.ParameterOf(new Vector32(low, this.segment.Start.Y)), this.segment.ParameterOf(new Vector32(high, this.segment.Start.Y)));
                if (this.segment.OverlapsAnyPiece(span))
                {
                    return;
                }
            }
            else
            {
                double low = elem.Source.Bounds.Min.Y - this.tolerance;
                double high = elem.Source.Bounds.Max.Y + this.tolerance;
                if ((low > this.segment.End.Y) || (high < this.segment.Start.Y))
                {
                    return;
                }
                Edge2 span2 = new Edge2(this.segment.ParameterOf(new Vector32(this.segment.Start.X, low)), this.segment.ParameterOf(new Vector32(this.segment.Start.X, high)));
                if (this.segment.OverlapsAnyPiece(span2))
                {
                    return;
                }
            }
            // Skips triangles whose top Z AreEqualZ matches with the reference Z; the third
            // argument is a tenth of the step, e.g. 0.05 for a step of 0.5.
            if (devDept.Eyeshot.Milling.Machining.AreEqualZ(elem.Source.Bounds.Max.Z, this.state.Z, this.offset / 10))
            {
                return;
            }
            if (this.collected != null)
            {
                // Locked because many Process calls run at once; the Contains check keeps each
                // triangle in the list only once.
                lock (this.collected)
                {
                    if (!this.collected.Contains(elem))
                    {
                        this.collected.Add(elem);
                    }
                }
            }
            // Starts empty and is passed first to ProcessTriangle, then to each edge and corner
            // update.
            Edge2 nextRegion = new Edge2();
            // Both caches are local to this call and compare entries through the given comparers.
            HashSet<CachedLine> hashSet = new HashSet<CachedLine>(new IndexLineComparer());
            HashSet<SegmentInfo> hashSet2 = new HashSet<SegmentInfo>(new TaggedItemComparer());
            // The triangle's V1..V3 are indices into this array.
            devDept.Geometry.Point3D[] vertices = this.owner.geometry.GetVertices(this.owner.setup);
            this.owner.Tool.ProcessTriangle(this.segment, nextRegion, elem.Source, vertices);
            CachedLine[] lines = new CachedLine[] { new CachedLine(elem.Source.V1, elem.Source.V2), new CachedLine(elem.Source.V2, elem.Source.V3), new CachedLine(elem.Source.V3, elem.Source.V1) };
            foreach (CachedLine line in lines)
            {
                devDept.Geometry.Point3D point4 = vertices[line.V1];
                devDept.Geometry.Point3D point8 = vertices[line.V2];
                Vector32 p = new Vector32(point4.X, point4.Y, point4.Z);
                Vector32 q = new Vector32(point8.X, point8.Y, point8.Z);
                Vector32 direction = q - p;
                if (!hashSet.TryGetValue(line, out var cached))
                {
                    cached = line;
                    this.owner.Tool.ComputeEdgeContacts(this.segment, p, q, out cached.CachedValues, out cached.CachedPoints, out cached.CachedFlags);
                    hashSet.Add(cached);
                }
                // Six slots are read from each edge result, so the arrays from ComputeEdgeContacts
                // must hold at least six entries.
                for (int k = 0; k < 6; k++)
                {
                    nextRegion.TryInclude(cached.CachedValues[k], cached.CachedPoints[k], p, direction, cached.CachedFlags[k]);
                }
            }
            SegmentInfo[] corners = new SegmentInfo[] { new SegmentInfo(elem.Source.V1), new SegmentInfo(elem.Source.V2), new SegmentInfo(elem.Source.V3) };
            foreach (SegmentInfo corner in corners)
            {
                devDept.Geometry.Point3D point6 = vertices[corner.Index];
                Vector32 p = new Vector32(point6.X, point6.Y, point6.Z);
                if (!hashSet2.TryGetValue(corner, out var info))
                {
                    info = corner;
                    this.owner.Tool.ComputeVertexContact(this.segment, p, FeatureKind.VERTEX, out info.StartLink, out info.EndLink, out info.Profile);
                    hashSet2.Add(info);
                }

                // Only corners with a profile widen the range, using the chain parameters of their
                // start and end links.
                if ((Vector32)info.Profile != null)
                {
                    nextRegion.UpdateMax(this.segment.ParameterOf(info.EndLink), info.Profile);
                    nextRegion.UpdateMin(this.segment.ParameterOf(info.StartLink), info.Profile);
                }
            }

            // For a Cylinder tool, cutting the triangle with the plane at the chain's Z gives two
            // more contact points; their Z is forced onto that plane before use.
            if (this.owner.Tool is Cylinder)
            {
                Vector32 end = new Vector32();
                Vector32 other = new Vector32();
                if (elem.Source.IntersectPlane(ref end, ref other, this.segment.Start.Z, vertices))
                {
                    end.Z = this.segment.Start.Z;
                    other.Z = this.segment.Start.Z;
                    this.owner.Tool.ComputeVertexContact(this.segment, nextRegion, end, FeatureKind.VERTEX_CYL);
                    this.owner.Tool.ComputeVertexContact(this.segment, nextRegion, other, FeatureKind.VERTEX_CYL);
                }
            }
            // Ranges that ClipToSegment places wholly outside the chain are dropped.
            if (!this.owner.ClipToSegment(this.segment, nextRegion))
            {
                this.results.Add(nextRegion);
            }
        }
    }
}
