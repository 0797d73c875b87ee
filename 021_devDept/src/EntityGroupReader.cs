/*
 * Decodes one or two lists of entries from a bit-packed block at the current position of a
 * snapshot's byte buffer, and wraps the lists for indexed lookup. ReadGroups picks the layout from
 * snapshot.GetScale(). Below 9 it reads a byte group count and a header per group, and
 * second-group entries take their values from first-group entries with the same key. Otherwise it
 * reads one group under a single header. Both paths read bits little-endian from a BitReader that
 * starts at the buffer's byte position, then round up to a whole byte and advance the buffer past
 * what was consumed.
 */
using System;
using System.Collections.Generic;

internal sealed class EntityGroupReader
{
    private List<GroupEntry>[] groups;

    public EntityGroupReader(List<GroupEntry>[] groups)
    {
        this.groups = groups;
    }

    public int GroupCount()
    {
        return groups.Length;
    }

    public int GetCountInGroup(int group)
    {
        return groups[group].Count;
    }

    public List<GroupEntry> GetGroup(int group)
    {
        return groups[group];
    }

    public GroupEntry GetEntry(int group, int index)
    {
        return groups[group][index];
    }

    /// <summary>
    /// Sums GetLength over the group's entries; an empty group gives 0.
    /// </summary>
    public int GetGroupLength(int group)
    {
        int length = 0;
        for (int i = 0; i < groups[group].Count; i++)
        {
            GroupEntry entry = groups[group][i];
            length += entry.GetLength();
        }
        return length;
    }

    public static EntityGroupReader ReadGroups(EntitySnapshot snapshot)
    {
        ByteBuffer buffer = snapshot.GetSource();
        BitReader reader;
        List<GroupEntry>[] groups;

        if (snapshot.GetScale() < 9d)
        {
            // Maps key to value for first-group entries. A repeated key keeps the last value, and
            // a second-group key missing from this map makes the indexer throw
            // KeyNotFoundException.
            Dictionary<int, int> sharedValues = new Dictionary<int, int>();
            int groupCount = buffer.ReadByteValue();
            // Only one or two groups are accepted in this layout.
            if (groupCount != 1 && groupCount != 2)
                throw new ArgumentException(StringResolver.Lookup(966225199) + groupCount.ToString());

            int firstWidth = -1;
            int secondWidth = -1;
            int thirdWidth = -1;
            int fourthWidth = -1;
            int tableSize = -1;

            reader = CreateReader(buffer);
            groups = new List<GroupEntry>[groupCount];
            for (int group = 0; group < groupCount; group++)
            {
                groups[group] = new List<GroupEntry>();
                long entryCount = DataConversion.ToUnsignedLong(reader.ReadBits(32));
                if (group == 0)
                {
                    firstWidth = reader.ReadBits(6);
                    secondWidth = reader.ReadBits(6);
                    thirdWidth = reader.ReadBits(6);
                    fourthWidth = reader.ReadBits(6);
                    tableSize = reader.ReadBits(32);
                }
                else
                {
                    // The second group's header has no third width, so 0 is passed. tableSize is
                    // not read again, so the first group's value is kept.
                    firstWidth = reader.ReadBits(6);
                    secondWidth = reader.ReadBits(6);
                    thirdWidth = 0;
                    fourthWidth = reader.ReadBits(6);
                }

                for (int index = 0; index < entryCount; index++)
                {
                    GroupEntry entry = GroupEntry.Read(reader, firstWidth, secondWidth, thirdWidth, fourthWidth, tableSize);
                    if (group == 0)
                        sharedValues[entry.GetKey()] = entry.GetValue();
                    else
                        entry.SetValue(sharedValues[entry.GetKey()]);
                    groups[group].Add(entry);
                }
            }
        }
        else
        {
            reader = CreateReader(buffer);
            // This layout has a 16-bit entry count and no fourth width, so GroupEntry.Read
            // receives -1 for the fourth width.
            int entryCount = reader.ReadBits(16);
            int firstWidth = reader.ReadBits(6);
            int secondWidth = reader.ReadBits(6);
            int thirdWidth = reader.ReadBits(6);
            int tableSize = reader.ReadBits(32);

            groups = new List<GroupEntry>[1];
            for (int group = 0; group < groups.Length; group++)
            {
                groups[group] = new List<GroupEntry>();
                for (int index = 0; index < entryCount; index++)
                    groups[group].Add(GroupEntry.Read(reader, firstWidth, secondWidth, thirdWidth, -1, tableSize));
            }
        }

        // Without this step the buffer would stay at its old position, and the next read from it
        // would start inside the group data.
        SkipToByteBoundary(reader, buffer);
        return new EntityGroupReader(groups);
    }

    private static BitReader CreateReader(ByteBuffer buffer)
    {
        BitReader reader = new BitReader(buffer);
        // BitReader positions count bits, so the byte position is shifted left by 3: byte 100
        // becomes bit 800.
        reader.SetPosition(buffer.GetPosition() << 3);
        reader.SetEndianness(ByteBuffer.Endianness.Little);
        return reader;
    }

    private static void SkipToByteBoundary(BitReader reader, ByteBuffer buffer)
    {
        // Worked example: a bit position of 813 has remainder 5, so 3 padding bits are read to
        // reach 816 (byte 102); with the buffer at byte 100, consumed is 2.
        int remainder = (int)reader.GetPosition() % 8;
        if (remainder > 0)
            reader.ReadBits(8 - remainder);

        int consumed = (int)((reader.GetPosition() >> 3) - buffer.GetPosition());
        buffer.EnsureAvailable(consumed);
        buffer.SetPosition(buffer.GetPosition() + consumed);
    }
}
