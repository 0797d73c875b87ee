/*
 * Queues tracked points and tests each one against nearby triangles of the current entity
 * collection on every draw, counting the pairs that pass in HitCount. SetContext stores the
 * collection and rebuilds NeighborCache. Process appends points. Draw runs ProcessAndDelete, which
 * takes candidates from NeighborCache.kzq and calls SpatialIndex.ezz on each pair that passes ezx
 * and IsBelowMinimum. Points stay queued until Flush or Dispose, so every later draw tests them
 * again.
 */
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot;

internal sealed class ClipProcessor : SceneNode
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected List<TrackedPoint> PendingItems;

    public ClipProcessor()
    {
        PendingItems = new List<TrackedPoint>();
        HitCount = 0;
        // The processing methods call members of SpatialIndex, so an instance must be assigned
        // before any points are processed.
        SpatialIndex = null;
        Depth = 1;
        NeighborCache = new SpatialIndex();
    }

    public override void Dispose()
    {
        PendingItems.Clear();
        bool hasCache = NeighborCache != null;
        if (hasCache)
        {
            NeighborCache.__n23b46fe0a921b9e1fc2e1fd2();
        }
        base.Dispose();
    }

    public override void SetContext(EntityCollection context)
    {
        Context = context;
        // NeighborCache is rebuilt in this order on every context change, and Depth is truncated
        // to int for kzk.
        NeighborCache.kzl();
        NeighborCache.kzk((int)Depth);
        NeighborCache.kzo(context.Entities);
    }

    public override void Process(TrackedPoint item)
    {
        PendingItems.Add(item);
    }

    public override void Draw()
    {
        ProcessAndDelete();
    }

    public override List<TrackedPoint> GetPoints()
    {
        // Returns the live queue, not a copy.
        List<TrackedPoint> points = PendingItems;
        return points;
    }

    public override void Flush()
    {
        PendingItems.Clear();
    }

    #region Computation Methods

    /// <summary>
    /// Brute force: every pending point is tested against every entity of Context, so the work
    /// grows as points times entities. There is no ezx check and no cache lookup.
    /// </summary>
    protected void ProcessPairs()
    {
        HitCount = 0;
        bool hit;
        foreach (TrackedPoint item in PendingItems)
            foreach (Triangle2 candidate in Context.Entities)
            {
                hit = item.IsBelowMinimum(candidate);
                if (hit)
                {
                    SpatialIndex.ezz(item, candidate);
                    HitCount++;
                }
            }
    }

    /// <summary>
    /// Same test as ProcessPairs, but only against the candidates NeighborCache.kzq returns for
    /// each point.
    /// </summary>
    protected void ProcessCandidates()
    {
        HitCount = 0;
        LinkedList<Triangle2> candidates;
        bool hit;
        foreach (TrackedPoint item in PendingItems)
        {
            candidates = NeighborCache.kzq(SpatialIndex, item);
            foreach (Triangle2 candidate in candidates)
            {
                hit = item.IsBelowMinimum(candidate);
                if (hit)
                {
                    SpatialIndex.ezz(item, candidate);
                    HitCount++;
                }
            }
        }
    }

    /// <summary>
    /// Adds the ezx check, so IsBelowMinimum runs only for candidates that pass it.
    /// </summary>
    protected void ProcessChecked()
    {
        HitCount = 0;
        LinkedList<Triangle2> candidates;
        bool inside, hit;
        foreach (TrackedPoint item in PendingItems)
        {
            candidates = NeighborCache.kzq(SpatialIndex, item);
            foreach (Triangle2 candidate in candidates)
            {
                inside = SpatialIndex.ezx(item, candidate);
                if (inside)
                {
                    hit = item.IsBelowMinimum(candidate);
                    if (hit)
                    {
                        SpatialIndex.ezz(item, candidate);
                        HitCount++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Makes three passes per point over one candidate snapshot, calling ezy, then
    /// __n27e3dc41aeb024ca63dff665, then __nc9d04f62126bc35ad16fe246 on passing pairs. The test is
    /// evaluated again in each pass, so later passes see whatever state the earlier calls left.
    /// Only the first pass is counted.
    /// </summary>
    protected void ProcessAndMove()
    {
        HitCount = 0;
        int hits = 0;
        List<TrackedPoint> items = PendingItems;
        // Read once, so points added during the loop wait for the next call.
        int count = items.Count;
        for (int index = 0; index < count; index++)
        {
            // The copy gives the loops a list of their own, unaffected by later changes to the
            // collection kzq returned.
            LinkedList<Triangle2> candidates = new LinkedList<Triangle2>(NeighborCache.kzq(SpatialIndex, items[index]));

            foreach (Triangle2 candidate in candidates)
            {
                if (SpatialIndex.ezx(items[index], candidate) && items[index].IsBelowMinimum(candidate))
                {
                    SpatialIndex.ezy(items[index], candidate);
                    hits++;
                }
            }

            foreach (Triangle2 candidate in candidates)
            {
                if (SpatialIndex.ezx(items[index], candidate) && items[index].IsBelowMinimum(candidate))
                {
                    SpatialIndex.__n27e3dc41aeb024ca63dff665(items[index], candidate);
                }
            }

            foreach (Triangle2 candidate in candidates)
            {
                if (SpatialIndex.ezx(items[index], candidate) && items[index].IsBelowMinimum(candidate))
                {
                    SpatialIndex.__nc9d04f62126bc35ad16fe246(items[index], candidate);
                }
            }
        }
        HitCount = hits;
    }

    /// <summary>
    /// This is the variant Draw uses: one pass, with ezx and IsBelowMinimum joined by &amp;&amp;.
    /// HitCount stays 0 during the loop and receives the total only afterwards.
    /// </summary>
    protected void ProcessAndDelete()
    {
        HitCount = 0;
        int hits = 0;
        List<TrackedPoint> items = PendingItems;
        int count = items.Count;
        for (int index = 0; index < count; index++)
        {
            LinkedList<Triangle2> candidates = new LinkedList<Triangle2>(NeighborCache.kzq(SpatialIndex, items[index]));
            foreach (Triangle2 candidate in candidates)
            {
                if (SpatialIndex.ezx(items[index], candidate) && items[index].IsBelowMinimum(candidate))
                {
                    SpatialIndex.ezz(items[index], candidate);
                    hits++;
                }
            }
        }
        HitCount = hits;
    }
    #endregion
}
