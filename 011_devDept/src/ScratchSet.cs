/*
 * Stores unique unsigned values in the base vector next to a dictionary from each value to its
 * index. Insert and Append add only values not present yet, Build refills from a hash set in
 * sorted order, and Lookup, Contains, Resolve and Overlaps answer from the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ScratchSet : UIntVector
{
    private Dictionary<UInt32, UInt32> indexByValue = new Dictionary<uint, uint>();

    public ScratchSet() { }

    /// <summary>
    /// upper must be at least lower, since length is their unsigned difference.
    /// </summary>
    public ScratchSet(uint upper, uint lower, ScratchSet source)
    {
        uint length = upper - lower;
        Reserve(length, 1);
        ArrayFiller.CopyRange(lower, upper, source, GetBaseOffset(), this);
    }

    public override void Clear()
    {
        base.Clear();
        indexByValue.Clear();
    }

    public bool CopyFrom(ScratchSet other)
    {
        // Cleared first, so a failed copy leaves this set empty.
        Clear();

        if (!TryCopyFrom(other))
        {
            return false;
        }

        // A new dictionary is built from the other's, so later inserts into either set leave the
        // other's map unchanged.
        indexByValue = new Dictionary<uint, uint>(other.indexByValue);
        return true;
    }

    /// <summary>
    /// Each value gets its ascending rank as index: {7, 3, 5} is stored as 3, 5, 7 with indices 0,
    /// 1, 2. A HashSet holds no duplicates, so Add never meets an existing key; if Resize fails the
    /// set stays empty.
    /// </summary>
    public bool Build(HashSet<UInt32> values)
    {
        UInt32 length = Convert.ToUInt32(values.Count);

        Clear();

        if (!Resize(length))
        {
            return false;
        }

        uint offset = GetBaseOffset();
        ArrayFiller.CopyRange(0, (uint)values.Count, values, offset, this);
        ArrayFiller.Sort(offset, offset + length, this);

        for (UInt32 index = 0; index < length; )
        {
            UInt32 value;
            value = GetValueAt(offset);

            indexByValue.Add(value, index);
            index++;
            offset++;
        }

        return true;
    }

    public void Insert(uint value)
    {
        UInt32 length = GetLength();
        // The new value's index is the current length, the slot Append fills. A duplicate value is
        // ignored and keeps its first index.
        Tuple<UInt32, UInt32> entry = new Tuple<UInt32, UInt32>(value, length);

        if (!indexByValue.ContainsKey(entry.Item1))
        {
            indexByValue.Add(entry.Item1, entry.Item2);
            base.Append(value);
        }
    }

    /// <summary>
    /// Goes through Insert so duplicates are skipped, yet still reports true.
    /// </summary>
    public override bool Append(uint value)
    {
        Insert(value);
        return true;
    }

    public uint Lookup(uint value)
    {
        if (indexByValue.ContainsKey(value))
        {
            uint index;
            indexByValue.TryGetValue(value, out index);

            return index;
        }

        // uint.MaxValue means absent, which Contains and Resolve rely on.
        return uint.MaxValue;
    }

    public bool Contains(uint value)
    {
        return Lookup(value) != uint.MaxValue;
    }

    public uint Resolve(uint value)
    {
        UInt32 index = Lookup(value);
        if (index == uint.MaxValue)
        {
            // An absent value resolves to the end offset, one past the stored values.
            return GetEndOffset();
        }
        return GetBaseOffset() + index;
    }
    public bool Overlaps(ScratchSet other)
    {
        // Scans the shorter set and checks each of its values against the longer set's dictionary.
        ScratchSet smaller = this;
        ScratchSet larger = other;

        if (larger.GetLength() < smaller.GetLength())
        {
            ScratchSet swap = smaller;
            smaller = larger;
            larger = swap;
        }

        for (UInt32 position = smaller.GetBaseOffset(), end = smaller.GetEndOffset(); position < end; position++)
        {
            if (larger.Contains(smaller.GetValueAt(position)))
            {
                return true;
            }
        }
        return false;
    }
}
