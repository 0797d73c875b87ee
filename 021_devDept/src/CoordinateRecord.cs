/*
 * Holds a placement built from an origin point and a direction vector, either read from record
 * parameter text or given directly as coordinate arrays. ResolveState works as a small state
 * machine on the shared State field: in Initial it parses two entry indices into fields, in Parsed
 * it looks them up in the shared entries table, and in Linked it only reports success.
 * WriteGeometry writes the point and the direction first and then a record that cites both new
 * ids, so the ids it cites are already written.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
///   Placement made of an origin point and a direction
/// </summary>
internal sealed class CoordinateRecord : Element2
{
    internal ControlPoint Origin;
    internal AxisVector Direction;
    /// <summary>
    /// Entry indices read from the text; -1 means the field could not be parsed as a number.
    /// </summary>
    private int originIndex;
    private int directionIndex;

    internal CoordinateRecord(int id, string name, string parameters, Hashtable entries) : base(id, name, parameters, entries)
    {
        originIndex = -1;
        directionIndex = -1;
        ResolveState();
    }

    /// <summary>
    /// Builds the placement from arrays without parsing; the index fields keep their default 0.
    /// </summary>
    internal CoordinateRecord(double[] origin, double[] direction)
    {
        Origin = new ControlPoint(origin);
        Direction = new AxisVector(direction);
    }

    internal override void ResolveState()
    {
        IsResolved = false;
        switch (State)
        {
            case ParseState.Initial:
                string text = Parameters;
                // Drops leading characters one at a time until the looked-up text no longer
                // occurs, which cuts the string just past the start of its last occurrence.
                int position = text.IndexOf(StringResolver.Lookup(966134208));
                while (position > -1)
                {
                    text = text.Remove(0, 1);
                    position = text.IndexOf(StringResolver.Lookup(966134208));
                }
                // Removes the character at each occurrence of the second looked-up text until none
                // remains.
                position = text.IndexOf(StringResolver.Lookup(966134232));
                while (position > -1)
                {
                    text = text.Remove(position, 1);
                    position = text.IndexOf(StringResolver.Lookup(966134232));
                }

                string item = string.Empty;
                // The first top-level field is the origin index; its first character is dropped
                // before parsing, and a failed parse stores -1.
                ValueTextHelper.SplitTopLevelComma(ref text, ref item);
                item = item.Trim();
                item = item.Remove(0, 1);
                int value;
                if (!int.TryParse(item, out value))
                    originIndex = -1;
                else
                    originIndex = value;

                // The second field is read the same way and gives the direction index.
                ValueTextHelper.SplitTopLevelComma(ref text, ref item);
                item = item.Trim();
                item = item.Remove(0, 1);
                if (!int.TryParse(item, out value))
                    directionIndex = -1;
                else
                    directionIndex = value;

                // Parsing only fills the indices; a later call in Parsed does the lookup.
                IsResolved = false;
                State = ParseState.Parsed;
                return;
            case ParseState.Parsed:
                Origin = FindElement(originIndex, Entries) as ControlPoint;
                Direction = FindElement(directionIndex, Entries) as AxisVector;
                // A missing direction is replaced by a zero vector, so the check below succeeds as
                // soon as the origin is found.
                if (Direction == null)
                {
                    double[] zero = new double[3];
                    Direction = new AxisVector(zero);
                }
                if (Origin != null && Direction != null)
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

    /// <summary>
    /// Needs Origin and Direction set. The point line and the direction line are written before the
    /// record that cites their ids.
    /// </summary>
    internal int WriteGeometry()
    {
        double[] origin = Origin.GetCoordinates();
        double[] direction = Direction.Values;
        int pointId = ControlPoint.WritePoint(origin);
        int directionId = 0;
        WriteDirection(direction, ref directionId);

        string line = string.Empty;
        int id = ModelExporter.BeginRecord(StringResolver.Lookup(966217045), ref line);
        List<int> ids = new List<int>();
        ids.Add(pointId);
        ids.Add(directionId);
        string idsText = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(ids, ref idsText);
        // The text from the list helper loses its first and last character before it is appended
        // to the line.
        idsText = idsText.Remove(0, 1);
        idsText = idsText.Remove(idsText.Length - 1, 1);
        line += idsText;
        line += ValueTextHelper.DefaultText;
        ModelExporter.GetOutput().WriteLine(line);
        return id;
    }

    private void WriteDirection(double[] values, ref int id)
    {
        double x = values[0];
        double y = values[1];
        double z = values[2];
        // Reserves the next id and formats the three components with the invariant culture, so the
        // decimal separator does not depend on the machine's settings.
        id = ModelExporter.NextId();
        NumberFormatInfo numberFormat = CultureInfo.InvariantCulture.NumberFormat;
        string pattern = StringResolver.Lookup(966206136);
        string line = string.Format(StringResolver.Lookup(966216984), id, x.ToString(pattern, numberFormat), y.ToString(pattern, numberFormat), z.ToString(pattern, numberFormat));
        ModelExporter.GetOutput().WriteLine(line);
    }
}
