/*
 * Holds an array of segment records and converts it to and from a comma-separated parameter
 * string. WriteParameters writes the segment count, then five values per segment with the fifth
 * always 0, and ends the last value with ';'. ReadParameters rebuilds the array from the count at
 * field 1. For each segment it reads four values, a modifier count and that many pairs, linking
 * the handle from each pair against the given entities.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal sealed class PolylineEntity : ElementBase2
{
    public PolylineSegmentData[] segments;
    internal bool IsClosed;

    public PolylineEntity(PolylineSegmentData[] segments, bool isClosed, string layer)
        : base("BasicPanelCharacter", false, layer, Color.Black)
    {
        this.segments = segments;
        // Fields used when the entity is built from layer and segments; the handle constructor
        // leaves segments null until ReadParameters runs.
        EntityType = 508;
        EntityLabel = "BasicPanelCharacter\nFalse\n";
        IsClosed = isClosed;
    }
    
    public PolylineEntity(int handle, int layer)
        : base(handle, 0, 0, 0, true, false, layer)
    {
    }

    internal void SetSegmentValue(int value)
    {
        for (int i = 0; i < segments.Length; i++)
            segments[i].Slot = value;
    }

    public override void WriteParameters(Dictionary<string, int> activeBlocks)
    {
        base.WriteParameters(activeBlocks);
        // At least one segment is needed: with none, segments[numChars - 1] is out of range.
        int numChars = segments.Length;
        WriteValue(numChars, ',');

        // first numChars-1 elements have a comma at the end, last one has ';'
        PolylineSegmentData tmpData;
        for (int i = 0; i < numChars - 1; i++)
        {
            tmpData = segments[i];
            WriteValue(tmpData.Level, ',');
            WriteValue(tmpData.Slot, ',');
            WriteValue(tmpData.Depth, ',');
            WriteValue(tmpData.IsLeaf, ',');
            WriteValue(0, ',');
        }
        tmpData = segments[numChars - 1];
        WriteValue(tmpData.Level, ',');
        WriteValue(tmpData.Slot, ',');
        WriteValue(tmpData.Depth, ',');
        WriteValue(tmpData.IsLeaf, ',');
        WriteValue(0, ';');
    }

    public override void ReadParameters(string data, List<ElementBase2> entities)
    {
        string[] parts = ElementBase2.SplitFields(data);

        int iPartIndex = 1;
        int i;

        int n = StringUtility.ParseCount(parts[iPartIndex++]);
        segments = new PolylineSegmentData[n];
        iPartIndex = 2;
        for (i = 0; i < n; i++)
        {
            // Arguments are parsed left to right. The third is reduced by 1, and the fourth
            // becomes true only when it equals 1.
            PolylineSegmentData bc = new PolylineSegmentData(StringUtility.ParseCount(parts[iPartIndex++]), StringUtility.ParseCount(parts[iPartIndex++]), StringUtility.ParseCount(parts[iPartIndex++]) - 1, StringUtility.ParseCount(parts[iPartIndex++]) == 1);
            int numModifiers = StringUtility.ParseCount(parts[iPartIndex++]);
            if (numModifiers > 0)
            {
                for (int j = 0; j < numModifiers; j++)
                {
                    // The first value of each modifier pair is read only to step past it.
                    StringUtility.ParseCount(parts[iPartIndex++]);
                    int Handle = StringUtility.ParseCount(parts[iPartIndex++]);

                    Link(Handle, entities);
                }
            }
            segments[i] = bc;
        }
    }
}
