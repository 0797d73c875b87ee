/*
 * Models an arc element that refers to two other elements, an axis segment and a target, and holds
 * a start angle and a sweep. The first two constructors build the arc from objects already in
 * memory. The index-based constructor creates an empty shell that ReadParameters fills from a text
 * record. Resolve numbers the axis and the target in turn, stores their indices in StartIndex and
 * EndIndex, and adds both as children. WriteParameters then writes those indices and the two
 * angles back in the same field order that ReadParameters expects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

internal sealed class ArcElement : ElementBase2
{
    public int StartIndex;
    public int EndIndex;
    public double StartAngle;
    public double SweepAngle;
    private SegmentEntity axis;
    private ElementBase2 target;

    public ArcElement(SegmentEntity axis, ElementBase2 target, string name)
        : base(StringTable.GetString(-908933875), false, name, Color.Black)
    {
        // The defaults describe a full circle: it starts at angle 0 and sweeps 2π radians.
        StartAngle = 0;
        SweepAngle = 2 * Math.PI;
        this.axis = axis;
        this.target = target;
        EntityType = 120;
        EntityLabel = StringTable.GetString(-908591763);
    }

    public ArcElement(double startAngle, double sweepAngle, Vector3D direction, Point3D origin, ElementBase2 target, bool visible, string name, Color color)
        : base(StringTable.GetString(-908933875), visible, name, color)
    {
        StartAngle = startAngle;
        SweepAngle = sweepAngle;
        // The axis is built as a segment from origin to origin + direction, so the direction's
        // length sets the segment's length.
        axis = new SegmentEntity(origin, origin + direction, false, StringTable.GetString(-908978081), Color.Black, false);
        this.target = target;
        EntityType = 120;
        EntityLabel = StringTable.GetString(-908591763);
    }

    public ArcElement(int index, int parent, int layer, int color, bool visible, bool locked, int flags)
        : base(index, parent, layer, color, visible, locked, flags)
    {
    }

    public override void ReadParameters(string text, List<ElementBase2> elements)
    {
        // fields[0] is not read here; fields 1 to 4 hold, in order, the start index, the end
        // index, the start angle and the sweep.
        string[] fields = ElementBase2.SplitFields(text);
        StartIndex = SerialHelper.ParseLeadingInt(fields[1]);
        Link(StartIndex, elements);
        EndIndex = SerialHelper.ParseLeadingInt(fields[2]);
        Link(EndIndex, elements);
        StartAngle = Utility.DoubleParse(fields[3]);
        SweepAngle = Utility.DoubleParse(fields[4]);
    }

    public override void Resolve(ref int index, string prefix)
    {
        base.Resolve(ref index, prefix);
        // The order matters here. StartIndex is read after axis.Resolve and before axis.Assign,
        // which takes index by reference. The target is handled only after that, so EndIndex
        // reflects whatever index the axis left behind.
        axis.Resolve(ref index, prefix);
        StartIndex = index;
        axis.Assign(ref index);
        axis.SetGroup(StringTable.GetString(-908592854));
        Children.Add(axis);
        target.Resolve(ref index, prefix);
        EndIndex = index;
        target.Assign(ref index);
        target.SetGroup(StringTable.GetString(-908592854));
        Children.Add(target);
    }

    /// <summary>
    /// Field order must match ReadParameters: start index, end index, start angle, sweep. The last
    /// field ends with ';'.
    /// </summary>
    public override void WriteParameters(Dictionary<string, int> indices)
    {
        base.WriteParameters(indices);
        WriteValue(StartIndex, ',');
        WriteValue(EndIndex, ',');
        WriteValue(StartAngle, ',');
        WriteValue(SweepAngle, ';');
    }
}
