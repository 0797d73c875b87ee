/*
 * Drives two layer builders, the first set to the X direction and the second to Y, that project
 * line segments over a stock and recompute them at Z levels. Prepare must run first: it stores the
 * stock, creates the collector with the stock box as its bounds and initializes both layers.
 * GenerateGrid with pass 0 fills the layers with evenly spaced lines across those bounds, widened
 * by the tool radius. Later passes keep the lines, move them to a new Z and discard their
 * projected coordinates. GetPolygons reads the base class Segments as closed point loops.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

internal sealed class ToolpathLayers : ParallelGridBuilder
{
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private devDept.Eyeshot.Milling.Geometry3D geometry;

    public ToolpathLayers() : base()
    {
        // Replaces whatever layers the base constructor created with exactly two, so indices 0 and
        // 1 are used throughout.
        this.Layers.Clear();
        this.Layers.Add(new LayerBuilder());
        this.Layers.Add(new LayerBuilder());

        this.Layers[0].SetDirectionX();
        this.Layers[1].SetDirectionY();
    }

    public void Prepare(devDept.Eyeshot.Milling.Setup setup, devDept.Eyeshot.Milling.Geometry3D stock, BoundingBox box)
    {
        this.geometry = stock;
        this.Collector = new TriangleCollector();
        // The collector's bounds take the stock box for this setup, converted to Vector32.
        this.Collector.bounds.Min = new Vector32(this.geometry.GetBoxMin(setup).X, this.geometry.GetBoxMin(setup).Y, this.geometry.GetBoxMin(setup).Z);
        this.Collector.bounds.Max = new Vector32(this.geometry.GetBoxMax(setup).X, this.geometry.GetBoxMax(setup).Y, this.geometry.GetBoxMax(setup).Z);

        foreach (ToolpathCommand layer in this.Layers)
        {
            ((LayerBuilder)layer).Initialize(setup, stock, box);
        }
    }

    public void AddSegmentToSecondLayer(SegmentChain segment)
    {
        this.Layers[1].ProjectSegment(segment);
    }

    public void AddSegmentToFirstLayer(SegmentChain segment)
    {
        this.Layers[0].ProjectSegment(segment);
    }

    public void GenerateGrid(int pass, double z)
    {
        if (pass == 0)
        {
            // Widening by the tool radius lets the lines start and end outside the stock.
            double margin = this.Tool.GetRadius();

            double minx = this.Collector.bounds.Min.X - margin;
            double maxx = this.Collector.bounds.Max.X + margin;
            double miny = this.Collector.bounds.Min.Y - margin;
            double maxy = this.Collector.bounds.Max.Y + margin;

            // Truncation gives the number of intervals. A range 10.5 wide at resolution 2 gives 5
            // intervals, so linspace returns 6 values spaced 2.1 apart.
            int countX = (int)((maxx - minx) / WorkingPlaneResolution);
            int countY = (int)((maxy - miny) / WorkingPlaneResolution);

            var X = linspace(minx, maxx, countX);
            var Y = linspace(miny, maxy, countY);

            // Lines of constant Y run along X into layer 0, and lines of constant X run along Y
            // into layer 1.
            foreach (var y in Y)
            {
                Vector32 start = new Vector32(minx, y, z);
                Vector32 end = new Vector32(maxx, y, z);
                SegmentChain horizLine = new SegmentChain(start, end);
                this.Layers[0].ProjectSegment(horizLine);
            }

            foreach (var x in X)
            {
                Vector32 start = new Vector32(x, miny, z);
                Vector32 end = new Vector32(x, maxy, z);
                SegmentChain vertLine = new SegmentChain(start, end);
                this.Layers[1].ProjectSegment(vertLine);
            }
        }
        else
        {
            // Later passes reuse the segments. Only their Z changes, and each piece's Coordinates,
            // CoordinateOnAP and IsOnWorkingPlane are reset for recomputation.
            foreach (var layer in this.Layers)
            {
                foreach (var path in layer.GetSegments())
                {
                    path.Start.Z = z;
                    path.End.Z = z;

                    foreach (var poly in path.Pieces)
                    {
                        poly.IsOnWorkingPlane = false;
                        poly.Coordinates.Clear();
                        poly.CoordinateOnAP.Clear();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns count + 1 values from min in equal steps, so the last is max up to rounding: 0 to 10
    /// with count 4 gives 0, 2.5, 5, 7.5 and 10. With count 0, only min is returned.
    /// </summary>
    private double[] linspace(double min, double max, int count)
    {
        double[] Y = new double[count + 1];
        double step = (max - min) / count;

        double y = min;
        for (int i = 0; i < count + 1; i++)
        {
            Y[i] = y;
            y += step;
        }

        return Y;
    }

    public void ResolveLayers()
    {
        this.BuildLines(this.Layers[0].GetSegments(), this.Layers[1].GetSegments());
    }

    public Point3D[][] GetPolygons()
    {
        Point3D[] tmpArray;
        int i, j;

        var ret = new List<Point3D[]>(this.Segments.Count);

        for (j = 0; j < this.Segments.Count; j++)
        {
            var loop = this.Segments[j];

            // One extra slot holds a clone of the first point, which closes each loop.
            tmpArray = new Point3D[loop.Count + 1];
            for (i = 0; i < loop.Count; i++)
            {
                var point = loop[i];
                tmpArray[i] = new Point3D(point.X, point.Y, point.Z);
            }

            tmpArray[loop.Count] = (Point3D)tmpArray[0].Clone();
            Utility.ComputeBoundingRect(tmpArray, out Point2D min, out Point2D max);
            var sz = new Size2D(min, max);

            // A loop is kept only when the Size2D of its bounding rectangle has Min above zero.
            if (sz.Min > 0)
                ret.Add(tmpArray);
        }
        return ret.ToArray();
    }

    /// <summary>
    /// The same counter goes through layer 0 and then layer 1.
    /// </summary>
    public void CollectIntersections(double z, ref int counter, double tolerance)
    {
        ((LayerBuilder)this.Layers[0]).Recompute(z, tolerance, ref counter);
        ((LayerBuilder)this.Layers[1]).Recompute(z, tolerance, ref counter);
    }

    public void CollectFirstLayerIntersections(SegmentChain segment, double z, double tolerance, ref int counter, List<SurfaceMapper> result)
    {
        ((LayerBuilder)this.Layers[0]).Recompute(segment, z, tolerance, ref counter, result);
    }

    public void CollectFirstLayerIntersections(double z, double tolerance, ref int counter, List<SurfaceMapper> result)
    {
        ((LayerBuilder)this.Layers[0]).Recompute(z, tolerance, ref counter, result);
    }

    public void CollectSecondLayerIntersections(SegmentChain segment, double z, double tolerance, ref int counter, List<SurfaceMapper> result)
    {
        ((LayerBuilder)this.Layers[1]).Recompute(segment, z, tolerance, ref counter, result);
    }

    public void CollectSecondLayerIntersections(double z, double tolerance, ref int counter, List<SurfaceMapper> result)
    {
        ((LayerBuilder)this.Layers[1]).Recompute(z, tolerance, ref counter, result);
    }

    public List<SegmentChain> GetFirstLayerSegments()
    {
        return ((LayerBuilder)this.Layers[0]).GetSegments();
    }

    public List<SegmentChain> GetSecondLayerSegments()
    {
        return ((LayerBuilder)this.Layers[1]).GetSegments();
    }

    public Cutter GetCutter()
    {
        return this.Tool;
    }

    /// <summary>
    /// Unlike later GenerateGrid passes, this also sets ZLevel and leaves CoordinateOnAP as it is.
    /// </summary>
    public void SetZLevel2(double z)
    {
        this.ZLevel = z;
        foreach (var l in this.Layers[0].GetSegments())
        {

            l.Start.Z = z;
            l.End.Z = z;

            foreach (var poly in l.Pieces)
            {
                poly.Coordinates.Clear();
                poly.IsOnWorkingPlane = false;
            }
        }

        foreach (var l in this.Layers[1].GetSegments())
        {

            l.Start.Z = z;
            l.End.Z = z;

            foreach (var poly in l.Pieces)
            {
                poly.Coordinates.Clear();
                poly.IsOnWorkingPlane = false;
            }
        }
    }

    /// <summary>
    /// Each layer is finished before the replacement chains are projected into it: first layer 0
    /// from first, then layer 1 from second.
    /// </summary>
    public void ReplaceSegments(List<SegmentChain> first, List<SegmentChain> second)
    {
        this.Layers[0].Finish();

        foreach (var c in first)
        {
            this.Layers[0].ProjectSegment(c);
        }

        this.Layers[1].Finish();

        foreach (var c in second)
        {
            this.Layers[1].ProjectSegment(c);
        }
    }
}
