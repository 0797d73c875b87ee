/// <summary>
/// Stores four integers read from a bit stream; only the third can change after construction.
/// </summary>
internal sealed class ChunkEntry
{
    private int first;
    private int second;
    private int third;
    private int fourth;
    public ChunkEntry(int left, int mid, int right, int idx)
    {
        first = left;
        second = mid;
        third = right;
        fourth = idx;
    }

    public int GetFirst()
    {
        return first;
    }

    public int GetSecond()
    {
        return second;
    }

    public int GetThird()
    {
        return third;
    }

    public void SetThird(int right2)
    {
        third = right2;
    }

    public int GetFourth()
    {
        return fourth;
    }

    /// <summary>
    /// Arguments are evaluated left to right, so the fields are read in order. The first field is
    /// its raw value minus 2, and the third is its raw value plus int32. int3 == -1 reads nothing
    /// and sets the fourth to 0.
    /// </summary>
    public static ChunkEntry Create(BitReader reader, int int0, int int1, int int2, int int3, int int32)
    {
        return new ChunkEntry(reader.ReadBits(int0) - 2, reader.ReadBits(int1), reader.ReadBits(int2) + int32, (int3 != -1) ? reader.ReadBits(int3) : 0);
    }
    }
