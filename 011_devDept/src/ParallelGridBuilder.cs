using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using devDept;
using devDept.Diagnostic;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Serialization;
using LicenseManager = devDept.LicenseManager;
internal class ParallelGridBuilder : ToolpathCommand
{

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected double ZLevel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected List<List<Vector32>> Segments = new List<List<Vector32>>();

    public ParallelGridBuilder()
    {
        this.muf.Clear();
        this.muf.Add(new apt());
        this.muf.Add(new apt());
        this.muf[0].__n45ab100b90522f851493e056();
        this.muf[1].__n1c1bf93aed49c97785ab149a();
        this.mue = 1u;
    }

    public override void Dispose()
    {
        this.muf.Clear();
        base.Dispose();
    }

    public void SetZLevel(double zLevel)
    {
        this.ZLevel = zLevel;
    }

    public override void Recompute()
    {
        // Grid lines must be queued before the helpers recompute, because they work on what
        // AddGridLines supplies.
        this.AddGridLines();
        // The two helpers run concurrently; each index touches only its own helper.
        Parallel.For(0, 2, delegate (int index)
        {
            this.muf[index].Recompute();
        });
        this.BuildLines(this.muf[0].__nd6832c5e54773a82491db019(), this.muf[1].__nd6832c5e54773a82491db019());
    }

    public void ProcessPoints(Point3D[] points)
    {
        this.AddGridLines();
        ((apt)this.muf[0]).pvr(points);
        ((apt)this.muf[1]).pvr(points);
        this.BuildLines(this.muf[0].__nd6832c5e54773a82491db019(), this.muf[1].__nd6832c5e54773a82491db019());
    }

    public virtual void RecomputeStitched()
    {
        this.AddGridLines();
        this.muf[0].Recompute();
        this.muf[1].Recompute();
        this.BuildLinesAlternate(this.muf[0].__nd6832c5e54773a82491db019(), this.muf[1].__nd6832c5e54773a82491db019());
    }

    public List<List<Vector32>> GetSegments()
    {
        // Returns a shallow copy: the outer list is new, but the inner point lists are shared.
        return new List<List<Vector32>>(this.Segments);
    }

    public override void Finish()
    {
        this.muf[0].Finish();
        this.muf[1].Finish();
    }

    protected void BuildLines(IList<SegmentChain> first, IList<SegmentChain> second)
    {
        CrossingResolver resolver = new CrossingResolver();
        foreach (SegmentChain value in first)
        {
            resolver.AddConstraint(value);
        }
        foreach (SegmentChain value2 in second)
        {
            resolver.AddConstraint(value2);
        }
        resolver.Initialize();
        resolver.FindComponents();
        this.Segments = new List<List<Vector32>>(resolver.GetComponentPoints());
    }

    protected void BuildLinesAlternate(IList<SegmentChain> first, IList<SegmentChain> second)
    {
        EdgeStitcher stitcher = new EdgeStitcher();
        foreach (SegmentChain value in first)
        {
            stitcher.AddConstraint(value);
        }
        foreach (SegmentChain value2 in second)
        {
            stitcher.AddConstraint(value2);
        }
        stitcher.Initialize();
        stitcher.FindComponents();
        this.Segments = new List<List<Vector32>>(stitcher.GetComponentPoints());
    }

    protected void AddGridLines()
    {
        // The margin widens the scene bounds on every side so that grid lines fully cross the
        // outer geometry.
        double margin = this.mua.hlb();
        double minX = this.mub.hsj.Min.X - margin;
        double maxX = this.mub.hsj.Max.X + margin;
        double minY = this.mub.hsj.Min.Y - margin;
        double maxY = this.mub.hsj.Max.Y + margin;
        // Truncation means the grid never has more intervals than the nominal spacing allows.
        // GenerateSteps then stretches the step so the last line lands on the max bound.
        int stepsX = (int)((maxX - minX) / this.mtx);
        int stepsY = (int)((maxY - minY) / this.mtx);
        List<double> xValues = this.GenerateSteps(minX, maxX, stepsX);
        // Horizontal lines go to the first helper and vertical lines to the second, and the two
        // builders later merge both sets. Keep this pairing aligned with the index order in
        // Recompute.
        foreach (double y in this.GenerateSteps(minY, maxY, stepsY))
        {
            Vector32 start = new Vector32(minX, y, this.ZLevel);
            Vector32 end = new Vector32(maxX, y, this.ZLevel);
            SegmentChain value = new SegmentChain(start, end);
            this.muf[0].__na64eb183f78d8910ea39ccfe(value);
        }
        foreach (double x in xValues)
        {
            Vector32 start2 = new Vector32(x, minY, this.ZLevel);
            Vector32 end2 = new Vector32(x, maxY, this.ZLevel);
            SegmentChain value2 = new SegmentChain(start2, end2);
            this.muf[1].__na64eb183f78d8910ea39ccfe(value2);
        }
    }

    protected List<double> GenerateSteps(double start, double end, int count)
    {
        List<double> list = new List<double>();
        // Returns count+1 values, from start up to end by accumulation. A count of 0 divides by
        // zero, and the step becomes infinite or NaN.
        double step = (end - start) / (double)count;
        double value = start;
        // The last value reaches end only up to accumulated rounding, because values are summed
        // rather than computed as start + i*step.
        for (int i = 0; i < count + 1; i++)
        {
            list.Add(value);
            value += step;
        }
        return new List<double>(list);
    }

    protected List<double> GenerateSteps(double start, double end, int count, double step)
    {
        List<double> list = new List<double>();
        double value = start;
        for (int i = 0; i < count + 1; i++)
        {
            list.Add(value);
            value += step;
        }
        return new List<double>(list);
    }

    internal int ComputeStepCount(double length, out double step)
    {
        // A zero length gives a count of 0, and the following division then yields NaN for step.
        double ratio = length / this.mtx;
        int upper = (int)Math.Ceiling(ratio);
        int lower = (int)Math.Truncate(ratio);
        // Rounds up unless the fractional part is below a tolerance scaled by length, which
        // absorbs floating error. Example: length 10, spacing 2.5 gives ratio 4 and a count of 4,
        // not 5.
        int count = ratio - (double)lower < length * 1E-06 ? lower : upper;
        // The step is re-fitted so that count steps span the length exactly. It is at most the
        // nominal spacing whenever the count is rounded up.
        step = length / (double)count;
        return count;
    }
}
