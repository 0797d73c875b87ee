internal sealed class ChildGroup : Entity2
{
    private global::System.Collections.Generic.List<int> indices;
    private string groupLabel;
    private Entity2[][] childSets;
    private bool[] numberEach;
    private bool[] pairwise;
    private int groupId;
    /// <summary>
    /// children, numbered and paired are parallel by set index, so numbered and paired need at
    /// least as many entries as children.
    /// </summary>
    public ChildGroup(string groupName, int id, Entity2[][] children, bool[] numbered, bool[] paired, string layer) : base(StringResources.GetString(923233180), false, layer, global::System.Drawing.Color.Empty)
    {
        isFlagged = 308;
        label = StringResources.GetString(923233165);
        groupLabel = groupName;
        childSets = children;
        numberEach = numbered;
        pairwise = paired;
        groupId = id;
    }
    public ChildGroup(int first, int second, int third, int fourth, bool fifth, bool sixth, int seventh) : base(first, second, third, fourth, fifth, sixth, seventh)
    {
    }
    public global::System.Collections.Generic.IList<int> GetIndices()
    {
        return indices;
    }
    public string GetLabel()
    {
        return groupLabel;
    }

    public override void Prepare(ref int number, string prefix)
    {
        Entity2[] set;
        int setIndex, pairIndex, childIndex;
        Entity2 child, second;
        int previous;
        Entity2 first;
        int setCount = childSets.Length;
        indices = new global::System.Collections.Generic.List<int>(setCount);
        for (setIndex = 0; setIndex < setCount; setIndex++)
        {
            previous = 0;
            int dimension = 0;
            global::System.Collections.Generic.List<int> groupNumbers = new global::System.Collections.Generic.List<int>();
            set = childSets[setIndex];
            if (set != null)
            {
                // numberEach takes precedence when both flags are set.
                if (numberEach[setIndex])
                {
                    for (childIndex = 0; childIndex < set.Length; childIndex++)
                    {
                        child = set[childIndex];
                        // Nested content is numbered before the child itself. indices gets the
                        // counter value at the moment the child's own number is assigned.
                        child.Prepare(ref number, prefix);
                        child.SetName(StringResources.GetString(923229361));
                        indices.Add(number);
                        children.Add(child);
                        child.AssignNumber(ref number);
                    }
                }
                else if (pairwise[setIndex])
                {
                    // In pairwise sets the length must be even, and every second element must be a
                    // CompoundNode or the cast throws. The first element gets no nested numbering.
                    // The counter value before its assignment becomes pow of the second, and only
                    // the second's number enters indices.
                    for (pairIndex = 0; pairIndex < set.Length; pairIndex += 2)
                    {
                        first = set[pairIndex];
                        first.SetName(StringResources.GetString(923229361));
                        children.Add(first);
                        int firstNumber = number;
                        first.AssignNumber(ref number);
                        second = set[pairIndex + 1];
                        second.Prepare(ref number, prefix);
                        second.SetName(StringResources.GetString(923229361));
                        children.Add(second);
                        indices.Add(number);
                        CompoundNode node = (CompoundNode)second;
                        node.pow = firstNumber;
                        node.AssignNumber(ref number);
                    }
                }
                else
                {
                    foreach (Entity2 item in set)
                    {
                        item.Prepare(ref number, prefix);
                        item.SetName(StringResources.GetString(923229361));
                        children.Add(item);
                        // The set size decides what is recorded. Size 2 links a CompoundNode to
                        // the number assigned just before it (0 for the first item). Sizes above 2
                        // collect IndexedGroup numbers and pass them, with the last group's
                        // dimension, to each IndexListElement. Size 1 records its only item.
                        if (set.Length == 2 && item is CompoundNode)
                        {
                            indices.Add(number);
                            ((CompoundNode)item).pow = previous;
                        }
                        else if (set.Length > 2)
                        {
                            if (item is BoundaryCurveGroup)
                            {
                                BoundaryCurveGroup group = (BoundaryCurveGroup)item;
                                group.Dimension = previous;
                                dimension = group.Dimension;
                                groupNumbers.Add(number);
                            }
                            else if (item is IndexListElement)
                            {
                                indices.Add(number);
                                IndexListElement element = (IndexListElement)item;
                                element.dimension = dimension;
                                // Each element receives the groups seen so far in this set, not
                                // later ones.
                                element.values = groupNumbers.ToArray();
                            }
                        }
                        else if (set.Length == 1)
                        {
                            indices.Add(number);
                        }
                        // previous is the counter value this item is about to receive.
                        previous = number;
                        item.AssignNumber(ref number);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The numbering pass must run first, since it creates indices. Writes groupId, groupLabel, the
    /// count and each index, with ';' closing the last field. Example: indices [5, 9] gives
    /// ...,2,5,9; and an empty list gives ...,0;.
    /// </summary>
    public override void WriteFlagEntry(global::System.Collections.Generic.Dictionary<string, int> entries)
    {
        base.WriteFlagEntry(entries);
        AppendNumber(groupId, ',');
        AppendText(groupLabel, ',');
        int count = indices.Count;
        if (count == 0)
        {
            AppendNumber(count, ';');
            return;
        }
        AppendNumber(count, ',');
        for (int index = 0; index < count - 1; index++)
        {
            AppendNumber(indices[index], ',');
        }
        AppendNumber(indices[count - 1], ';');
    }
    public override void ProcessChildren(string text, global::System.Collections.Generic.List<Entity2> entities)
    {
        // parts[0] is skipped and parts[1] must exist, so text needs at least one comma.
        string[] parts = text.TrimEnd(';').Split(new char[] { ',' }, global::System.StringSplitOptions.None);
        int partCount = parts.Length;
        indices = new global::System.Collections.Generic.List<int>(partCount);
        string name = string.Empty;
        StringCodec.ParseLengthPrefix(parts[1]);
        for (int partIndex = 2; partIndex < partCount; partIndex++)
        {
            int value;
            if (int.TryParse(parts[partIndex], out value))
            {
                // Zeros are dropped, so a written count of 0 leaves indices empty and nothing is
                // removed below. A label made only of digits parses as a number and is lost from
                // the name.
                if (value != 0)
                {
                    indices.Add(value);
                }
            }
            else if (string.IsNullOrEmpty(name))
            {
                name = parts[partIndex];
            }
            else
            {
                // Fields that do not parse as integers are joined again, so a label split at its
                // commas is rebuilt.
                name = name + StringResources.GetString(923167762) + parts[partIndex];
            }
        }
        groupLabel = StringCodec.StripBeforeMarker(name);
        if (string.IsNullOrEmpty(groupLabel))
        {
            // An empty label falls back to the depth, formatted with the invariant culture.
            groupLabel = GetDepth().ToString((global::System.IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture);
        }
        if (indices.Count > 0)
        {
            // The first integer is dropped; only the ones after it are treated as child numbers to
            // select.
            indices.RemoveAt(0);
            foreach (int childNumber in indices)
            {
                SelectHalfway(childNumber, entities);
            }
        }
    }
}
