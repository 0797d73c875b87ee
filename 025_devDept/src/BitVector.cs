using System.Collections.Generic;

internal sealed class BitVector : List<long>
{
    public BitVector() { }
    /// <summary>
    /// The copy constructor copies nothing; the new vector is empty.
    /// </summary>
    public BitVector(BitVector other) { }

    public void AddZeroWords(int nPoints)
    {
        for (int i = 0; i < nPoints; i++)
        {
            base.Add(0);
        }
    }

    public bool GetBit(int index)
    {
        // Only 32 bits of each 64-bit word are used, so bit 70 lives in word 2 at bit 6.
        int flagBlockIndex = index >> 5; // shift 5 bits to the right in order to divide by 32 producing the flag block index

        // Reading past the stored words returns false instead of throwing.
        if (flagBlockIndex < Count)
        {
            long flagBlock = base[flagBlockIndex];
            long bitInBlock = ((long)1) << index % 32;

            return (flagBlock & bitInBlock) != 0; // AND is used to check the boolean value of the flag at index position
        }
        else
        {
            return false;
        }
    }

    public void SetBit(int index)
    {
        int flagBlockIndex = index >> 5; // shift 5 bits to the right in order to divide by 32 producing the flag block index

        if (flagBlockIndex >= Count)
        {
            // Grows with zero words up to the needed index; e.g. SetBit(100) on an empty vector
            // adds four words.
            while (Count < flagBlockIndex + 1)
                Add(0);
        }

        long flagBlock = base[flagBlockIndex];
        long bitInBlock = ((long)1) << index % 32;

        base[flagBlockIndex] = flagBlock | bitInBlock; // OR is used to set the boolean value of the flag at index position
    }
}
