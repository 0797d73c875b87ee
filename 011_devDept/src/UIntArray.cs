using System;

/// <summary>
/// Growable storage of unsigned values behind UIntVector; adds ordering of a range by keys.
/// </summary>
internal sealed class UIntArray : GrowableArray<uint>
{
    public UIntArray()
    {
    }

    public UIntArray(uint length) : base(length)
    {
    }

    public UIntArray(uint length, uint value) : base(length, value)
    {
    }

    /// <summary>
    /// Orders the count values from start by the key each one indexes in keys (ascending).
    /// </summary>
    public void SortRangeByKeys(uint start, uint count, IDoubleVector keys)
    {
        uint[] range = new uint[count];
        Array.Copy(items, (int)start, range, 0, (int)count);
        double[] order = new double[count];
        for (int i = 0; i < count; i++)
        {
            order[i] = keys.GetAt(range[i]);
        }
        Array.Sort(order, range);
        Array.Copy(range, 0, items, (int)start, (int)count);
    }
}
