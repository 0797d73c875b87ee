/*
 * Holds a list of SegmentChain items and attaches Edge2 pieces to each one, made by mua.hlj
 * against triangles from the collector given to BeginScan. BeginScan must run first: it stores the
 * collector in mub and builds muc over its faces, with dimensions chosen by the X or Y constraint,
 * so the constraint must be set before it. ApplyAll pairs every chain with every face.
 * ApplyConstrained and UpdateParallel take only the triangles muc.QueryCircle returns for a point
 * built from the chain start with the constrained coordinate set to 0. mty counts the edges added
 * by the latest pass.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;

internal class TransformGroup : ToolpathCommand
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected List<SegmentChain> Items;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected bool ConstrainX;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected bool ConstrainY;
    public TransformGroup()
    {
        Items = new List<SegmentChain>();
        mty = 0;
        mue = 1u;
        mua = null;
        mtz = 1u;
        muc = new bzw();
    }
    /// <summary>
    /// Disposes every chain still in Items; Finish, by contrast, clears the list without disposing
    /// the chains.
    /// </summary>
    public override void Dispose()
    {
        if (Items != null)
        {
            foreach (SegmentChain chain in Items)
            {
                chain.Dispose();
            }
        }
        if (muc != null)
        {
            muc.Initialize();
        }
        base.Dispose();
    }
    public override void BeginScan(TriangleCollector collector)
    {
        mub = collector;
        muc.SetLeafCapacity((int)mtz);
        if (ConstrainX)
        {
            muc.SelectDimensionsB();
        }
        else if (ConstrainY)
        {
            muc.SelectDimensionsC();
        }
        muc.Build(collector.faces);
    }
    /// <summary>
    /// The two constraints exclude each other: setting one clears the other.
    /// </summary>
    public override void ConstrainToX()
    {
        ConstrainX = true;
        ConstrainY = false;
    }
    public override void ConstrainToY()
    {
        ConstrainX = false;
        ConstrainY = true;
    }
    public override void __na64eb183f78d8910ea39ccfe(SegmentChain chain)
    {
        Items.Add(chain);
    }
    public override void Recompute()
    {
        UpdateParallel(null);
    }
    public void UpdateWithPoints(Point3D[] points)
    {
        UpdateParallel(points);
    }
    public override List<SegmentChain> GetItems()
    {
        return Items;
    }
    public override void Finish()
    {
        Items.Clear();
    }
    protected void ApplyAll()
    {
        mty = 0;
        foreach (SegmentChain chain in Items)
        {
            foreach (LevelTriangle triangle in mub.faces)
            {
                Edge2 edge = new Edge2();
                mua.hlj(chain, edge, triangle, null);
                chain.AddPiece(edge);
                mty++;
            }
        }
    }
    protected void ApplyConstrained()
    {
        mty = 0;
        foreach (SegmentChain chain in Items)
        {
            IncumbentPoint point = new IncumbentPoint();
            if (ConstrainX)
            {
                point.X = 0.0;
                point.Y = chain.Start.Y;
                point.Z = chain.Start.Z;
            }
            else if (ConstrainY)
            {
                point.X = chain.Start.X;
                point.Y = 0.0;
                point.Z = chain.Start.Z;
            }
            foreach (LevelTriangle triangle in muc.QueryCircle(mua, point))
            {
                Edge2 edge = new Edge2();
                mua.hlj(chain, edge, triangle, null);
                chain.AddPiece(edge);
                mty++;
            }
        }
    }
    /// <summary>
    /// Runs one parallel iteration per chain, so each chain's AddPiece calls all come from a single
    /// iteration. Recompute passes null points. The edge count is kept with Interlocked and copied
    /// into mty after Parallel.For returns, which it does only once every iteration has finished.
    /// </summary>
    protected void UpdateParallel(Point3D[] points)
    {
        mty = 0;
        uint processed = 0u;
        System.Threading.Tasks.Parallel.For(0, Items.Count, index =>
        {
            IncumbentPoint point = new IncumbentPoint();
            if (ConstrainX)
            {
                point.X = 0.0;
                point.Y = Items[index].Start.Y;
                point.Z = Items[index].Start.Z;
            }
            else if (ConstrainY)
            {
                point.X = Items[index].Start.X;
                point.Y = 0.0;
                point.Z = Items[index].Start.Z;
            }
            foreach (LevelTriangle triangle in muc.QueryCircle(mua, point))
            {
                Edge2 edge = new Edge2();
                mua.hlj(Items[index], edge, triangle, points);
                Items[index].AddPiece(edge);
                System.Threading.Interlocked.Increment(ref processed);
            }
        }
        ); mty = (int)processed;
    }
}
