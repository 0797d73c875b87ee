/*
 * Builds a rectangular grid of lines over the context extents, widened by the spatial index
 * margin, and turns it into connected segment lists. BuildGrid feeds horizontal lines to the first
 * child processor and vertical lines to the second. The children are then drawn, and a builder
 * combines their entities into the segments list that GetSegments hands out. Draw runs the two
 * children in parallel and uses PolygonClipper, while ComputeSequential runs them in turn and uses
 * SegmentBuilderB; both rely on the two children the constructor creates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using devDept.Graphics;

internal class GridSegments : SceneNode {

    #region Fields

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected double                            spacing;

    /// <summary>
    /// Each BuildSegmentsA or BuildSegmentsB call replaces this list as a whole.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected List<List<Coord3>>               segments            = new List<List<Coord3>>();

    #endregion

    #region Constructors

    public GridSegments() {
        Children.Clear();
        Children.Add(new EntityListProcessor());
        Children.Add(new EntityListProcessor());
        Children[0].Start();
        Children[1].Finish();
        Index = 1;
    }

    #endregion

    #region Methods

    public override void Dispose() {
        Children.Clear();
        base.Dispose();
    }

    public void SetSpacing(double value) {
        spacing = value;
    }

    public override void Draw() {
        BuildGrid();

        // Parallel.For returns only after both children finish, so their entities are complete
        // when the segments are built.
        Parallel.For(0, 2, DrawChild);

        BuildSegmentsA(Children[0].GetEntities(), Children[1].GetEntities());
    }

    public virtual void ComputeSequential() {
        BuildGrid();
        Children[0].Draw();
        Children[1].Draw();
        BuildSegmentsB(Children[0].GetEntities(), Children[1].GetEntities());
    }

    public List<List<Coord3>> GetSegments() {
        // Returns a new outer list, but the inner point lists are still shared with this node.
        var result = new List<List<Coord3>>(segments);
        return result;
    }

    public override void Prepare() {
        Children[0].Prepare();
        Children[1].Prepare();
    }

    protected void BuildSegmentsA(IList<SegmentSet> horizontal, IList<SegmentSet> vertical) {
        var builder = new PolygonClipper();
        foreach (SegmentSet item in horizontal) { builder.Classify(item); }

        foreach (SegmentSet item in vertical) { builder.Classify(item); }

        builder.Build();
        builder.CollectComponents();
        segments = new List<List<Coord3>>(builder.GetComponentValues());
    }

    protected void BuildSegmentsB(IList<SegmentSet> horizontal, IList<SegmentSet> vertical) {
        var builder = new SegmentBuilderB();
        foreach (SegmentSet item in horizontal) { builder.Classify(item); }

        foreach (SegmentSet item in vertical) { builder.Classify(item); }

        builder.Build();
        builder.CollectComponents();
        segments = new List<List<Coord3>>(builder.GetComponentValues());
    }

    protected void BuildGrid() {
        double margin = SpatialIndex.GetMargin();
        double minX = Context.Extents.Min.X - margin;
        double maxX = Context.Extents.Max.X + margin;
        double minY = Context.Extents.Min.Y - margin;
        double maxY = Context.Extents.Max.Y + margin;
        // The casts truncate, so a span of 10 with Scale 3 gives 3 columns rather than 4.
        var columns = (int) ((maxX - minX) / Scale);
        var rows = (int) ((maxY - minY) / Scale);
        List<double> xs = ComputeSteps(minX, maxX, columns);
        List<double> ys = ComputeSteps(minY, maxY, rows);
        foreach (double y in ys) {
            // Each grid line uses spacing as its Z coordinate.
            var start = new Coord3(minX, y, spacing);
            var end = new Coord3(maxX, y, spacing);
            var segment = new SegmentSet(start, end);
            Children[0].Apply(segment);
        }

        foreach (double x in xs) {
            var start = new Coord3(x, minY, spacing);
            var end = new Coord3(x, maxY, spacing);
            var segment = new SegmentSet(start, end);
            Children[1].Apply(segment);
        }
    }

    protected List<double> ComputeSteps(double start, double end, int count) {
        var values = new List<double>();
        // Returns count + 1 evenly spaced values from start to end: 0 to 10 with count 3 gives 0,
        // 3.33, 6.67 and 10. A count of 0 still yields start alone.
        double step = (end - start) / count;
        double value = start;
        for (int index = 0; index < count + 1; index++) {
            values.Add(value);
            value += step;
        }

        var result = new List<double>(values);
        return result;
    }

    /// <summary>
    /// Works like ComputeSteps but with a given step, so the last value is start + count * step.
    /// </summary>
    protected List<double> ComputeStepsWithSize(double start, double end, int count, double step) {
        var values = new List<double>();
        double value = start;
        for (int index = 0; index < count + 1; index++) {
            values.Add(value);
            value += step;
        }

        var result = new List<double>(values);
        return result;
    }

    internal int ComputeSubdivisions(double length, out double size) {
        double ratio = length / Scale;
        int roundedUp = (int) Math.Ceiling(ratio);
        var truncated = (int) Math.Truncate(ratio);
        // Rounds the ratio up unless its fractional part is below length * 1E-06: length 10 with
        // Scale 3 gives 4 pieces of 2.5, while length 9 gives 3 pieces of 3.
        int count = ratio - truncated < length * 1E-06 ? truncated : roundedUp;
        size = length / count;
        int result = count;
        return result;
    }

    private void DrawChild(int index) {
        Children[index].Draw();
    }

    #endregion
}
