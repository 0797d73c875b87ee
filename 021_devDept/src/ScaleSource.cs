/*
 * Reads a list of slot indices from a ConfigRecord and, in ResolveState, resolves them to
 * ContainerEntity objects collected in slots. Only lists of exactly three or two indices are
 * resolved; any other count leaves slots empty.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class ScaleSource : Element2
{
    private ContainerEntity first;
    private ContainerEntity second;
    private ContainerEntity third;
    private List<int> slotIndices;
    private List<ContainerEntity> slots;

    internal ScaleSource(ConfigRecord record, Hashtable table)
        : base(record.ffa, record.fez, string.Empty, table)
    {
        first = null;
        second = null;
        third = null;
        slotIndices = null;
        slots = new List<ContainerEntity>();
        record.ffs(0, ref slotIndices);
    }

    internal override void ResolveState()
    {
        if (slotIndices != null && slotIndices.Count == 3)
        {
            first = lqf(slotIndices[0], lpx) as ContainerEntity;
            second = lqf(slotIndices[1], lpx) as ContainerEntity;
            third = lqf(slotIndices[2], lpx) as ContainerEntity;
            // Entries that fail to resolve or cast are added as null, so slots keeps the index
            // order.
            slots.Add(first);
            slots.Add(second);
            slots.Add(third);
        }

        if (slotIndices != null && slotIndices.Count == 2)
        {
            first = lqf(slotIndices[0], lpx) as ContainerEntity;
            second = lqf(slotIndices[1], lpx) as ContainerEntity;
            slots.Add(first);
            slots.Add(second);
        }
    }

    internal void GetResolvedSlots(ref List<ContainerEntity> result)
    {
        // Hands out the internal list itself, so changes through result show up here.
        result = slots;
    }
}
