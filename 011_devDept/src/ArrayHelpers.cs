/// <summary>
/// Fills, copies and reads uint arrays: FillUintArray passes the whole array length to
/// VectorMath.FillRange, CopyUintArrayFrom returns a same-length copy whose elements before start
/// stay 0, and ReadUintArray fills a new count-long array from source through
/// VectorKernels.CopyStrided, from start into index 0.
/// </summary>
internal sealed class ArrayHelpers
{
    public static void FillUintArray(uint[] array, uint value)
    {
        VectorMath.FillRange(value, array, (uint)array.Length);
    }

    public static uint[] CopyUintArrayFrom(uint start, uint[] source)
    {
        uint[] array = new uint[source.Length];
        for (uint index = start; index < source.Length; index++)
        {
            array[index] = source[index];
        }
        return array;
    }

    public static uint[] ReadUintArray(uint start, UIntVector source, uint count)
    {
        uint[] array = new uint[(int)count];
        VectorKernels.CopyStrided(start, source, 0u, array, count);
        return array;
    }
}
