internal sealed class RangeChecker
{
    /// <summary>
    /// Returns the position of the first value that fails the check, or the length if all pass. An
    /// empty vector gives 0.
    /// </summary>
    public static uint CountValidPrefix(IDoubleVector values)
    {
        uint length = values.GetLength();
        uint i = 0u;
        for (; i < length; i++)
        {
            if (!new Sample(values[i]).IsFinite())
                break;
        }
        return i;
    }

    /// <summary>
    /// An index past the end of values ends the prefix just like a failing value. For example, with
    /// 3 values and indices 0, 2, 5, 1, the result is 2.
    /// </summary>
    public static uint CountValidPrefix(UIntVector indices, IDoubleVector values)
    {
        uint indexCount = indices.GetLength();
        uint valueCount = values.GetLength();
        uint i = 0u;
        for (; i < indexCount; i++)
        {
            uint index = indices[i];
            if (index >= valueCount || !new Sample(values[index]).IsFinite())
                break;
        }
        return i;
    }

    /// <summary>
    /// An empty vector counts as all valid.
    /// </summary>
    public static bool AllValid(IDoubleVector values)
    {
        return CountValidPrefix(values) == values.GetLength();
    }

    public static bool AllValid(UIntVector indices, IDoubleVector values)
    {
        return CountValidPrefix(indices, values) == indices.GetLength();
    }
}
