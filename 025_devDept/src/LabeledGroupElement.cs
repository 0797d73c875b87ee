/*
 * Lays out groups of child elements at consecutive offsets and records selected offsets as
 * indices, which it then serialises with a number and a label. AssignOffsets threads one offset
 * through every child and picks a layout per group from the simple and paired flags or from the
 * group's length and element types. WriteData needs AssignOffsets to have run first, because
 * indices is created there. ReadData rebuilds indices and the label from a comma-separated record
 * and then links each index to an element.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

internal sealed class LabeledGroupElement : Element4
{
    /// <summary>
    /// Null until AssignOffsets or ReadData runs.
    /// </summary>
    private List<int> indices;
    private string label;
    private Element4[][] groups;
    /// <summary>
    /// simpleGroups and pairedGroups run parallel to groups by index, and the simple flag takes
    /// precedence.
    /// </summary>
    private bool[] simpleGroups;
    private bool[] pairedGroups;
    private int number;

    public LabeledGroupElement(string label, int number, Element4[][] groups, bool[] simpleGroups, bool[] pairedGroups, string name)
        : base(StringLookup.GetString(1159810221), false, name, Color.Empty)
    {
        TypeId = 308;
        TypeName = StringLookup.GetString(1159810236);
        this.label = label;
        this.groups = groups;
        this.simpleGroups = simpleGroups;
        this.pairedGroups = pairedGroups;
        this.number = number;
    }

    /// <summary>
    /// Leaves this class's fields at their defaults; ReadData later fills indices and label.
    /// </summary>
    public LabeledGroupElement(int a, int b, int c, int d, bool e, bool f, int g)
        : base(a, b, c, d, e, f, g)
    {
    }

    public IList<int> GetIndices()
    {
        return indices;
    }

    public string GetLabel()
    {
        return label;
    }

    public override void AssignOffsets(ref int offset, string prefix)
    {
        int groupCount = groups.Length;
        indices = new List<int>(groupCount);
        for (int g = 0; g < groupCount; g++)
        {
            int previous = 0;
            int headerOffset = 0;
            List<int> headerOffsets = new List<int>();
            Element4[] group = groups[g];
            // A null group is skipped and adds no indices.
            if (group == null)
            {
                continue;
            }

            if (simpleGroups[g])
            {
                for (int i = 0; i < group.Length; i++)
                {
                    Element4 element = group[i];
                    element.AssignOffsets(ref offset, prefix);
                    element.SetTag(StringLookup.GetString(1159797321));
                    // Recorded after the child's own AssignOffsets and before Advance, so the
                    // index is the child's start position.
                    indices.Add(offset);
                    Children.Add(element);
                    element.Advance(ref offset);
                }
            }
            else if (pairedGroups[g])
            {
                // Elements are taken in pairs, so an odd-length group reads past its end at
                // group[i + 1].
                for (int i = 0; i < group.Length; i += 2)
                {
                    Element4 first = group[i];
                    first.SetTag(StringLookup.GetString(1159797321));
                    Children.Add(first);
                    // The first element gets no AssignOffsets call; its offset before advancing
                    // becomes the second's LinkOffset. If offset is 10 when the pair starts, the
                    // second links to 10.
                    int firstOffset = offset;
                    first.Advance(ref offset);

                    Element4 second = group[i + 1];
                    second.AssignOffsets(ref offset, prefix);
                    second.SetTag(StringLookup.GetString(1159797321));
                    Children.Add(second);
                    indices.Add(offset);
                    // The cast throws unless the second element of each pair is a LinkedElement.
                    LinkedElement linked = (LinkedElement)second;
                    linked.LinkOffset = firstOffset;
                    linked.Advance(ref offset);
                }
            }
            else
            {
                foreach (Element4 element in group)
                {
                    element.AssignOffsets(ref offset, prefix);
                    element.SetTag(StringLookup.GetString(1159797321));
                    Children.Add(element);
                    // previous holds the offset at which the prior element was advanced, and is 0
                    // for the first element.
                    if (group.Length == 2 && element is LinkedElement)
                    {
                        indices.Add(offset);
                        ((LinkedElement)element).LinkOffset = previous;
                    }
                    else if (group.Length > 2)
                    {
                        if (element is HeaderElement)
                        {
                            HeaderElement header = (HeaderElement)element;
                            header.Offset = previous;
                            // Each IndexElement gets the most recent header's offset and a
                            // snapshot of every header offset seen so far in this group.
                            headerOffset = header.Offset;
                            headerOffsets.Add(offset);
                        }
                        else if (element is IndexElement)
                        {
                            indices.Add(offset);
                            IndexElement index = (IndexElement)element;
                            index.HeaderOffset = headerOffset;
                            index.Offsets = headerOffsets.ToArray();
                        }
                    }
                    else if (group.Length == 1)
                    {
                        indices.Add(offset);
                    }
                    previous = offset;
                    element.Advance(ref offset);
                }
            }
        }
    }

    public override void WriteData(Dictionary<string, int> offsets)
    {
        base.WriteData(offsets);
        WriteInt(number, ',');
        WriteString(label, ',');
        int count = indices.Count;
        // Record: number, label, count, then each index, with ';' after the last value; an empty
        // list ends right after the count.
        if (count == 0)
        {
            WriteInt(count, ';');
            return;
        }
        WriteInt(count, ',');
        for (int i = 0; i < count - 1; i++)
        {
            WriteInt(indices[i], ',');
        }
        WriteInt(indices[count - 1], ';');
    }

    public override void ReadData(string data, List<Element4> elements)
    {
        string[] parts = data.TrimEnd(';').Split(',');
        int partCount = parts.Length;
        indices = new List<int>(partCount);
        string text = string.Empty;
        // parts[0] is skipped and parts[1] goes through ParseLengthValue, whose result is
        // discarded; the data starts at parts[2].
        TextCodec.ParseLengthValue(parts[1]);
        for (int i = 2; i < partCount; i++)
        {
            int value;
            if (int.TryParse(parts[i], out value))
            {
                // Zero values are never kept. Non-numeric parts are rejoined with a looked-up
                // separator, so a label split on its commas comes back together.
                if (value != 0)
                {
                    indices.Add(value);
                }
            }
            else if (string.IsNullOrEmpty(text))
            {
                text = parts[i];
            }
            else
            {
                text = text + StringLookup.GetString(1159775992) + parts[i];
            }
        }

        label = TextCodec.StripToHeader(text);
        if (string.IsNullOrEmpty(label))
        {
            label = GetId().ToString(CultureInfo.InvariantCulture);
        }

        if (indices.Count > 0)
        {
            // The first kept integer is dropped before linking: parts "lbl","2","5","9" give 2, 5
            // and 9, and linking uses 5 and 9.
            indices.RemoveAt(0);
            foreach (int index in indices)
            {
                Link(index, elements);
            }
        }
    }
}
