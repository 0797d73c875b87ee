/*
 * Collects indexed triangles near a point: BeginScan keeps the collector and builds Index over its
 * faces with leaf capacity Generation, which starts at 1, and ScanRegion then searches that index,
 * so BeginScan must come first.
 */
using devDept.Geometry;

internal sealed class RegionEntityScanner : ToolpathCommand
{
    public RegionEntityScanner()
    {
        FoundCount = 0;
        Geometry2 = null;
        Generation = 1u;
        Index = new bzw();
    }

    public override void Dispose()
    {
        if (Index != null)
        {
            Index.Initialize();
        }
        base.Dispose();
    }

    public override void BeginScan(TriangleCollector collector)
    {
        Context = collector;
        Index.SelectDimensionsA();
        Index.SetLeafCapacity((int)Generation);
        Index.Build(collector.faces);
    }

    public override void ScanRegion(IncumbentPoint clipper)
    {
        CollectEntitiesInRegion(clipper);
    }

    public override void Recompute()
    {
    }

    protected void CollectEntitiesInRegion(IncumbentPoint point)
    {
        FoundCount = 0;
        // Box of half-width margin around the point, so (5, 5) with margin 2 spans 3 to 7 on both
        // axes; a circle hit counts only if hle accepts its bounds against the box and CanImprove
        // holds.
        double margin = Geometry2.hlc();
        double minX = point.X - margin;
        double maxX = point.X + margin;
        double minY = point.Y - margin;
        double maxY = point.Y + margin;
        int count = 0;
        foreach (LevelTriangle item in Index.QueryCircle(Geometry2, point))
        {
            if (Geometry2.hle(item.Bounds.Min, item.Bounds.Max, minX, maxX, minY, maxY) && point.CanImprove(item))
            {
                Geometry2.hlh(point, item, null);
                count++;
            }
        }
        FoundCount = count;
    }
}
