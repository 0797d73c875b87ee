/*
 * Entity2 record holding an ordered SegmentRecord3 array and an IsFixed flag, written to and read
 * back from a delimited field list. WriteFlagEntry appends the segment count and five fields per
 * segment after the base entry; ProcessChildren reads that layout back, starting with the count in
 * field 1. The (id, layer) constructor does not set Segments.
 */
using System.Collections.Generic;
using System.Drawing;

internal sealed class LoopRecord : Entity2
{
    public SegmentRecord3[] Segments;

    internal bool IsFixed;

    public LoopRecord(SegmentRecord3[] segments, bool isFixed, string name) : base(StringResources.GetString(923234295), false, name, Color.Black)
    {
        Segments = segments;
        IsFixed = isFixed;
        isFlagged = 508;
        label = StringResources.GetString(923179544);
    }

    public LoopRecord(int id, int layer) : base(id, 0, 0, 0, true, false, layer)
    {
    }

    internal void SetSecondValue(int value)
    {
        for (int i = 0; i < Segments.Length; i++)
        {
            Segments[i].Iy = value;
        }
    }

    public override void WriteFlagEntry(Dictionary<string, int> indices)
    {
        base.WriteFlagEntry(indices);
        int count = Segments.Length;
        // Needs at least one segment, since the last one is read unconditionally; each segment
        // writes Ix, Iy, Iz, IsNegative and a zero child count, and only the last ends with ';'.
        AppendNumber(count, ',');
        for (int i = 0; i < count - 1; i++)
        {
            SegmentRecord3 segment = Segments[i];
            AppendNumber(segment.Ix, ',');
            AppendNumber(segment.Iy, ',');
            AppendNumber(segment.Iz, ',');
            AppendFlag(segment.IsNegative, ',');
            AppendNumber(0, ',');
        }

        SegmentRecord3 last = Segments[count - 1];
        AppendNumber(last.Ix, ',');
        AppendNumber(last.Iy, ',');
        AppendNumber(last.Iz, ',');
        AppendFlag(last.IsNegative, ',');
        AppendNumber(0, ';');
    }

    public override void ProcessChildren(string text, List<Entity2> entities)
    {
        string[] fields = Entity2.SplitFields(text);
        int count = StringCodec.ParseLengthPrefix(fields[1]);
        Segments = new SegmentRecord3[count];
        int position = 2;
        for (int segmentIndex = 0; segmentIndex < count; segmentIndex++)
        {
            // Fields are read in write order; the third is stored one lower, and the fourth counts
            // as true only when it equals 1.
            var segment = new SegmentRecord3(StringCodec.ParseLengthPrefix(fields[position++]), StringCodec.ParseLengthPrefix(fields[position++]), StringCodec.ParseLengthPrefix(fields[position++]) - 1, StringCodec.ParseLengthPrefix(fields[position++]) == 1);
            int childCount = StringCodec.ParseLengthPrefix(fields[position++]);
            if (childCount > 0)
            {
                for (int i = 0; i < childCount; i++)
                {
                    // Each child takes two fields: the first is skipped and the second goes to
                    // MarkHalfway.
                    StringCodec.ParseLengthPrefix(fields[position++]);
                    int value = StringCodec.ParseLengthPrefix(fields[position++]);
                    MarkHalfway(value, entities);
                }
            }

            Segments[segmentIndex] = segment;
        }
    }
}
