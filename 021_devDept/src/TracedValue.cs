/*
 * Links a geometry element to a point record, read either from parameter text through the same
 * parse-then-look-up state machine as the other records, or given directly from an entity and a
 * point. ReportValue writes the geometry and the point first, then a record that cites both
 * returned ids.
 */
using System.Collections;

/// <summary>
///   Reference to a geometry and to a point record
/// </summary>
internal sealed class TracedValue : Element2
{
    /// <summary>
    /// Entry indices from the text; a failed parse sets them to 0, because TryParse writes its out
    /// value either way.
    /// </summary>
    private int leftIndex;
    private int rightIndex;
    internal Element2 Left;
    internal PointRecord Right;

    internal TracedValue(int id, string name, string parameters, Hashtable entries) : base(id, name, parameters, entries)
    {
        leftIndex = -1;
        rightIndex = -1;
        Left = null;
        Right = null;
        ResolveState();
    }

    /// <summary>
    /// Links the entity's geometry and the point directly; the index fields stay at their defaults
    /// and no parsing happens.
    /// </summary>
    public TracedValue(Entity2 entity, PointRecord point)
    {
        Left = entity.Geometry;
        Right = point;
    }

    internal override void ResolveState()
    {
        IsResolved = false;
        switch (State)
        {
            case ParseState.Initial:
                string text = Parameters;
                string item = string.Empty;
                ValueTextHelper.SplitTopLevelComma(ref text, ref item);
                item = item.Trim();
                item = item.Remove(0, 1);
                // The field loses its first character before parsing, as in the other records.
                int.TryParse(item, out leftIndex);
                ValueTextHelper.SplitTopLevelComma(ref text, ref item);
                item = item.Trim();
                item = item.Remove(0, 1);
                int.TryParse(item, out rightIndex);
                IsResolved = false;
                State = ParseState.Parsed;
                return;
            case ParseState.Parsed:
                Left = FindElement(leftIndex, Entries);
                // Right must be a PointRecord; any other element found at that index counts as
                // missing and keeps the record in Parsed.
                Right = FindElement(rightIndex, Entries) as PointRecord;
                if (Left != null && Right != null)
                {
                    IsResolved = true;
                    State = ParseState.Linked;
                }
                return;
            case ParseState.Linked:
                IsResolved = true;
                return;
            default:
                return;
        }
    }

    internal int ReportValue()
    {
        int leftId = -1;
        int rightId = -1;

        // leftId stays -1 when Left is none of the checked types, and rightId stays -1 when there
        // is no point.
        if (Left is RunSegmentParser)
            leftId = ((RunSegmentParser)Left).PrintReport();
        else if (Left is ImportedCurve)
            leftId = ((ImportedCurve)Left).Save();
        else if (Left is GroupLoader)
            leftId = ((GroupLoader)Left).Print();
        else if (Left is ParsedSolidItem)
            leftId = ((ParsedSolidItem)Left).PrintSummary();
        else if (Left is PairedVectorTask)
            leftId = ((PairedVectorTask)Left).Execute(false);
        else if (Left is Arc2)
            leftId = ((Arc2)Left).Write();
        else if (Left is Cylinder)
            leftId = ((Cylinder)Left).Write();
        else if (Left is PlaneEntity)
            leftId = ((PlaneEntity)Left).WriteSummary();
        else if (Left is ParsedDimension)
            leftId = ((ParsedDimension)Left).Write();

        if (Right != null)
            rightId = Right.WriteRecord();

        string line = string.Empty;
        int id = ModelExporter.BeginRecord(StringResolver.Lookup(966213680), ref line);
        string values = string.Format(StringResolver.Lookup(966213651), leftId, rightId);
        line += values;
        ModelExporter.GetOutput().WriteLine(line);
        return id;
    }
}
