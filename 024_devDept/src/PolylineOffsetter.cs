/*
 * Collects integer-point paths into the shared root Polyline, dropping repeated points as it goes.
 * Across all closed polygons it also tracks the stored point with the greatest ipv, taking the
 * smaller ipu on ties. lowest holds that point's polyline index in ipu and its point index in ipv;
 * ipu = -1 means no polygon has been recorded, and Reset restores that state. Two static helpers
 * give rounding and segment normals.
 */
using System;
using System.Collections.Generic;


internal sealed class PolylineOffsetter
{
    private IntPoint lowest;

    private double tolerance;

    private double minimumLength;

    private readonly Polyline root = new Polyline();

    public PolylineOffsetter(double borderTolerance = 2, double differenceTolerance = 0.25)
    {
        SetMinimumLength(borderTolerance);
        SetTolerance(differenceTolerance);
        // -1 marks that no closed polygon has been recorded yet; AddPolyline checks for a negative
        // ipu.
        lowest.ipu = -1;
    }

    public double GetTolerance()
    {
        return tolerance;
    }

    public void SetTolerance(double newValue)
    {
        tolerance = newValue;
    }

    public double GetMinimumLength()
    {
        return minimumLength;
    }

    public void SetMinimumLength(double newValue)
    {
        minimumLength = newValue;
    }

    public void Reset()
    {
        root.idy.Clear();
        lowest.ipu = -1;
    }

    public void AddPolyline(List<IntPoint> path, ErrorMetric leftOrRight, SimplifyMode path_location)
    {
        int last = path.Count - 1;
        if (last < 0)
        {
            return;
        }

        Polyline polyline = new Polyline
        {
            idw = leftOrRight,
            idx = path_location
        };
        if (path_location == SimplifyMode.ClosedLine || path_location == SimplifyMode.ClosedPolygon)
        {
            // Trailing copies of the first point are removed so a closed path does not store its
            // closing vertex twice; last > 0 always keeps at least one point.
            while (last > 0 && path[0] == path[last])
            {
                last--;
            }
        }

        polyline.idu.Capacity = last + 1;
        polyline.idu.Add(path[0]);
        int count = 0;
        int lowestIndex = 0;
        for (int i = 1; i <= last; i++)
        {
            // Each point is compared only with the last kept point, so runs of consecutive
            // duplicates collapse to one point.
            if (polyline.idu[count] != path[i])
            {
                count++;
                polyline.idu.Add(path[i]);
                if (path[i].ipv > polyline.idu[lowestIndex].ipv || (path[i].ipv == polyline.idu[lowestIndex].ipv && path[i].ipu < polyline.idu[lowestIndex].ipu))
                {
                    lowestIndex = count;
                }
            }
        }

        // count < 2 means fewer than three distinct points, so such a polygon is not stored.
        if (path_location == SimplifyMode.ClosedPolygon && count < 2)
        {
            return;
        }

        root.iei(polyline);
        if (path_location != SimplifyMode.ClosedPolygon)
        {
            return;
        }

        if (lowest.ipu < 0)
        {
            // root.ieg() - 1 is used as the index of the polyline just added by iei.
            lowest = new IntPoint(root.ieg() - 1, lowestIndex);
            return;
        }

        // The current best point is looked up again through its stored indices and compared with
        // the same rule used in the loop.
        IntPoint current = root.idy[(int)lowest.ipu].idu[(int)lowest.ipv];
        if (polyline.idu[lowestIndex].ipv > current.ipv || (polyline.idu[lowestIndex].ipv == current.ipv && polyline.idu[lowestIndex].ipu < current.ipu))
        {
            lowest = new IntPoint(root.ieg() - 1, lowestIndex);
        }
    }

    public void AddPolylines(List<List<IntPoint>> paths, ErrorMetric leftOrRight, SimplifyMode path_location)
    {
        foreach (List<IntPoint> path in paths)
        {
            AddPolyline(path, leftOrRight, path_location);
        }
    }

    public static long RoundToLong(double value)
    {
        if (value >= 0)
        {
            // The cast truncates toward zero, so adding or subtracting 0.5 rounds halves away from
            // zero: 2.5 gives 3 and -2.5 gives -3.
            return (long)(value + 0.5);
        }

        return (long)(value - 0.5);
    }

    public static PointD ComputeNormal(IntPoint start, IntPoint end)
    {
        double num = end.ipu - start.ipu;
        double num2 = end.ipv - start.ipv;
        if (num == 0.0 && num2 == 0.0)
        {
            // A zero-length segment has no direction, so (0,0) is returned.
            return default(PointD);
        }

        double num3 = 1.0 / Math.Sqrt(num * num + num2 * num2);
        num *= num3;
        num2 *= num3;

        // The unit direction (dx,dy) is turned into (dy,-dx); for (0,0) to (3,4) the direction is
        // (0.6,0.8) and the result is (0.8,-0.6).
        return new PointD(num2, 0.0 - num);
    }
}
