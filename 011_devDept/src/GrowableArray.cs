/*
 * Wraps an array whose length serves as both Length and Capacity, so callers track how many slots
 * they use and pass that index in. SetAt, TryAppend and EnsureCapacity grow the array through
 * Resize, while the indexer does not grow and throws past the end.
 */
using System;

class GrowableArray<T0>
{
    protected T0[] items;

    public GrowableArray()
    {
        items = new T0[0];
    }

    /// <summary>
    /// Resize from an empty array yields at least 2 slots, so a requested length of 1 gives an
    /// array of 2.
    /// </summary>
    public GrowableArray(uint length)
    {
        items = new T0[0];
        if (length > 0)
        {
            Resize(length, 0, 1);
        }
    }

    public GrowableArray(uint length, T0 value)
    {
        items = new T0[0];
        if (length > 0)
        {
            Resize(length, 0, 1);
        }

        // Only the first length slots get value; any extra slot added by Resize keeps the default.
        for (int index = 0; index < length; index++)
        {
            items[index] = value;
        }
    }

    public void SetAt(uint index, T0 value)
    {
        bool fits = items.Length > index;
        if (!fits)
        {
            // Grows to at least index + 1, doubling when that is larger: with length 4, SetAt(4)
            // gives max(2, 8, 5) = 8 slots.
            fits = Resize(index + 1, index, 2);
        }

        if (fits)
        {
            items[index] = value;
        }
    }

    public T0 this[uint index]
    {
        get
        {
            return items[index];
        }

        set
        {
            items[index] = value;
        }
    }

    public uint Length()
    {
        return (uint)items.Length;
    }

    public uint Capacity()
    {
        return (uint)items.Length;
    }

    public uint EnsureCapacity(uint minimumLength, uint used, uint growthFactor)
    {
        if (items.Length < minimumLength)
        {
            Resize(minimumLength, used, growthFactor);
        }

        return (uint)items.Length;
    }

    public bool TryAppend(uint index, T0 value)
    {
        bool fits = items.Length > index;
        if (!fits)
        {
            fits = Resize(index + 1, index, 2);
        }

        if (fits)
        {
            items[index] = value;
        }

        return fits;
    }

    /// <summary>
    /// Each multi-value overload checks that its last slot fits and grows to hold all the values at
    /// once.
    /// </summary>
    public bool TryAppend(
        uint index,
        T0 first,
        T0 second)
    {
        bool fits = items.Length > index + 1;
        if (!fits)
        {
            fits = Resize(index + 2, index, 2);
        }

        if (fits)
        {
            items[index] = first;
            items[index + 1] = second;
        }

        return fits;
    }

    public bool TryAppend(
        uint index,
        T0 first,
        T0 second,
        T0 third)
    {
        bool fits = items.Length > index + 2;
        if (!fits)
        {
            fits = Resize(index + 3, index, 2);
        }

        if (fits)
        {
            items[index] = first;
            items[index + 1] = second;
            items[index + 2] = third;
        }

        return fits;
    }

    public bool TryAppend(
        uint index,
        T0 first,
        T0 second,
        T0 third,
        T0 fourth)
    {
        bool fits = items.Length > index + 3;
        if (!fits)
        {
            fits = Resize(index + 4, index, 2);
        }

        if (fits)
        {
            items[index] = first;
            items[index + 1] = second;
            items[index + 2] = third;
            items[index + 3] = fourth;
        }

        return fits;
    }

    /// <summary>
    /// The new length is the largest of 2, growthFactor times the current length, and
    /// minimumLength. Array.Resize keeps existing items and fills new slots with the default. The
    /// method never returns false.
    /// </summary>
    public bool Resize(uint minimumLength, uint used, uint growthFactor)
    {
        uint length = Math.Max(Math.Max(2, growthFactor * (uint)items.Length), minimumLength);
        Array.Resize(ref items, (int)length);
        return true;
    }

    /// <summary>
    /// Sorts only when T0 is not a class type; for reference types the call does nothing.
    /// Convert.ToInt32 throws OverflowException when start or count exceeds int.MaxValue.
    /// </summary>
    public void SortRange(uint start, uint count)
    {
        if (!typeof(T0).IsClass)
        {
            Array.Sort(items, System.Convert.ToInt32(start), System.Convert.ToInt32(count));
        }
    }
}
