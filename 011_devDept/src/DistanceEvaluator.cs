/*
 * Computes a scalar between two points of a MeshBuilder2, preferring a path measurement and
 * falling back to a correlation value.
 */
using System;
using devDept.Geometry;

internal sealed class DistanceEvaluator
{
    private MeshBuilder2 builder;
    private bool intervalsSplit;

    public DistanceEvaluator(MeshBuilder2 database, bool intervalsSplitted)
    {
        this.builder = database;
        this.intervalsSplit = intervalsSplitted;
    }

    public double Evaluate(uint p1, uint p2, bool inv)
    {
        var struLnk = builder.GetPoints();
        var pUrdb = builder.GetValues();

        double d = 0.0;

        // When intervals are split, a series of REFERENCE_DIM values is extracted at each point's
        // offset and measured along the active path. A measured 0 also triggers the correlation
        // fallback below.
        if (this.intervalsSplit)
        {
            d = builder.GetActivePath().Measure(ArrayOps.ExtractSeries(struLnk.ToOffset(p1), struLnk, Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM)),
                             ArrayOps.ExtractSeries(struLnk.ToOffset(p2), struLnk, Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM)));

        }

        if (d == 0.0)
        {
            d = pUrdb.ComputeCorrelation(struLnk, p1, p2, false);
        }

        // With inv set, values above 1 are inverted, so 4 becomes 0.25; values up to 1 pass
        // unchanged.
        if (d > 1.0 & inv)
        {
            d = 1.0 / d;
        }

        return d;
    }

    public double Evaluate(Segment2 rel, bool inv)
    {
        return this.Evaluate(rel.NodeAt(0), rel.NodeAt(1), inv);
    }
}
