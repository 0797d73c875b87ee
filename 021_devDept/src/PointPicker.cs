using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using devDept.Eyeshot.Dicom;
using static devDept.Eyeshot.Environment;
using devDept.Eyeshot;

internal sealed class PointPicker : SceneNode
{
    public PointPicker()
    {
        HitCount = 0;
        SpatialIndex = null;
        // Depth starts at 1 and is used when the neighbor cache is rebuilt in SetContext.
        Depth = 1u;
        NeighborCache = new SpatialIndex();
    }

    public override void Dispose()
    {
        if (NeighborCache != null)
        {
            NeighborCache.__n23b46fe0a921b9e1fc2e1fd2();
        }

        base.Dispose();
    }

    /// <summary>
    /// Does not forward the context to children. Instead it rebuilds the neighbor cache with the
    /// current Depth, so SetDepth should run before this.
    /// </summary>
    public override void SetContext(EntityCollection context)
    {
        this.Context = context;
        NeighborCache.kzl();
        NeighborCache.kzk((int)Depth);
        NeighborCache.kzo(context.Entities);
    }

    public override void ProcessItem(TrackedPoint point)
    {
        SelectNearby(point);
    }

    public override void Draw()
    {
    }

    protected void SelectNearby(TrackedPoint point)
    {
        // Reset first so that an exception mid-scan leaves a zero count rather than a stale one.
        HitCount = 0;
        int hits = 0;
        double tolerance = this.SpatialIndex.GetTolerance();
        // Square window of half-size tolerance around the point, used as a cheap reject before the
        // hit test.
        double minX = point.X - tolerance;
        double maxX = point.X + tolerance;
        double minY = point.Y - tolerance;
        double maxY = point.Y + tolerance;
        LinkedList<Triangle2> linkedList = NeighborCache.kzq(this.SpatialIndex, point);
        foreach (Triangle2 current in linkedList)
        {
            if (this.SpatialIndex.TouchesBounds(current.Owner.ejz, current.Owner.ejy, minX, maxX, minY, maxY))
            {
                // Only triangles passing both the bounds check and IsBelowMinimum are tested and
                // counted.
                if (point.IsBelowMinimum(current))
                {
                    this.SpatialIndex.TestHit(point, current);
                    hits++;
                }
            }
        }

        this.HitCount = hits;
    }
}
