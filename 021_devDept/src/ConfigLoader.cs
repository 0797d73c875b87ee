/*
 * Holds a reference to a point and an optional direction, read from record text by entity id and
 * later looked up in a shared entity table. ResolveState works as a state machine: the first call
 * parses the two ids, and later calls try to find both entities. It goes from Unparsed to Parsed
 * to Resolved and moves at most one step per call. Report writes the point and direction records
 * and then its own record, which lists both ids.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

internal sealed class ConfigLoader : Element2
{
    internal ControlPoint Model;
    internal AxisVector Options;
    /// <summary>
    /// -1 means the id was missing or not numeric.
    /// </summary>
    private int pointId;
    private int directionId;

    internal ConfigLoader(int id, string typeName, string text, Hashtable entities)
        : base(id, typeName, text, entities)
    {
        pointId = -1;
        directionId = -1;
        ResolveState();
    }

    internal ConfigLoader(double[] point, double[] direction)
    {
        Model = new ControlPoint(point);
        if (direction != null)
        {
            Options = new AxisVector(direction);
        }
    }

    /// <summary>
    /// One step per call, so a caller has to call again after parsing to resolve the references.
    /// </summary>
    internal override void ResolveState()
    {
        IsResolved = false;
        switch (State)
        {
            case ParseState.Unparsed:
                {
                    string text = RawText;
                    // Deletes the first character again and again while the marker is present
                    // anywhere, which strips the text up to and including the last marker.
                    int index = text.IndexOf(StringResolver.Lookup(966134208));
                    while (index > -1)
                    {
                        text = text.Remove(0, 1);
                        index = text.IndexOf(StringResolver.Lookup(966134208));
                    }

                    // Removes every occurrence of the second marker.
                    index = text.IndexOf(StringResolver.Lookup(966134232));
                    while (index > -1)
                    {
                        text = text.Remove(index, 1);
                        index = text.IndexOf(StringResolver.Lookup(966134232));
                    }

                    string token = string.Empty;
                    int value;

                    // Each split takes the next top-level token; its first character is a prefix
                    // and is dropped before the integer is parsed.
                    ValueTextHelper.SplitTopLevelComma(ref text, ref token);
                    token = token.Trim();
                    token = token.Remove(0, 1);
                    pointId = int.TryParse(token, out value) ? value : -1;

                    ValueTextHelper.SplitTopLevelComma(ref text, ref token);
                    token = token.Trim();
                    token = token.Remove(0, 1);
                    directionId = int.TryParse(token, out value) ? value : -1;

                    IsResolved = false;
                    State = ParseState.Parsed;
                    return;
                }
            case ParseState.Parsed:
                Model = FindEntity(pointId, Entities) as ControlPoint;
                Options = FindEntity(directionId, Entities) as AxisVector;
                // A direction that was never referenced falls back to a zero vector; a referenced
                // direction or point not yet found keeps the entity unresolved.
                if (Options == null && directionId == -1)
                {
                    Options = new AxisVector(new double[3]);
                }
                // Stays in Parsed until both entities exist, so a later call can try again.
                if (Model != null && Options != null)
                {
                    IsResolved = true;
                    State = ParseState.Resolved;
                }
                return;
            case ParseState.Resolved:
                IsResolved = true;
                return;
        }
    }

    /// <summary>
    /// Copies only the first three values; a shorter array throws IndexOutOfRangeException.
    /// </summary>
    internal void Configure(double[] values, string name)
    {
        IsConfigured = true;
        ConfiguredValues = new double[3];
        ConfiguredValues[0] = values[0];
        ConfiguredValues[1] = values[1];
        ConfiguredValues[2] = values[2];
        ConfiguredName = name;
    }

    /// <summary>
    /// Returns the id of the record written last; a missing direction is written as a zero vector.
    /// </summary>
    internal int Report()
    {
        int pointRecord = ControlPoint.WritePoint(Model.GetCoordinates());
        int directionRecord = 0;

        double[] components = new double[3];
        if (Options != null)
        {
            components = Options.Components;
        }
        WriteDirection(components, ref directionRecord);

        string line = string.Empty;
        int id = ModelExporter.BeginRecord(StringResolver.Lookup(966216944), ref line);

        List<int> references = new List<int>();
        references.Add(pointRecord);
        references.Add(directionRecord);

        string referenceList = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(references, ref referenceList);
        // Drops the first and last characters of the text AppendPrefixedIntList builds, leaving
        // only the ids.
        referenceList = referenceList.Remove(0, 1);
        referenceList = referenceList.Remove(referenceList.Length - 1, 1);

        line += referenceList;
        line += ValueTextHelper.DefaultText;
        ModelExporter.GetOutput().WriteLine(line);
        return id;
    }

    /// <summary>
    /// Writes only the x and y components; id receives the new record's number.
    /// </summary>
    private void WriteDirection(double[] components, ref int id)
    {
        double x = components[0];
        double y = components[1];
        id = ModelExporter.NextId();
        string line = string.Format(
            StringResolver.Lookup(966216925),
            id,
            x.ToString(StringResolver.Lookup(966133613), CultureInfo.InvariantCulture.NumberFormat),
            y.ToString(StringResolver.Lookup(966133613), CultureInfo.InvariantCulture.NumberFormat));
        ModelExporter.GetOutput().WriteLine(line);
    }
}
