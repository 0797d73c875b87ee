/*
 * Tests whether a byte sequence falls in an inclusive numeric range given by two byte lists. The
 * constructor turns both bounds into ints once through ByteExtensions.ReadBigEndian. Matches
 * converts the candidate the same way and compares it with those two values.
 */
using System;
using System.Collections.Generic;

internal sealed class ByteRangePattern
{
    private readonly IReadOnlyList<byte> firstBytes;
    private readonly IReadOnlyList<byte> secondBytes;
    private readonly int firstValue;
    private readonly int secondValue;
    private readonly int byteCount;

    public ByteRangePattern(IReadOnlyList<byte> firstBytes, IReadOnlyList<byte> secondBytes)
    {
        this.firstBytes = firstBytes;
        this.secondBytes = secondBytes;
        firstValue = ByteExtensions.ReadBigEndian(firstBytes, firstBytes.Count);
        secondValue = ByteExtensions.ReadBigEndian(secondBytes, secondBytes.Count);
        // The byte count comes from the first list only; the second list's length is never
        // compared with it.
        byteCount = firstBytes.Count;
    }

    public IReadOnlyList<byte> GetFirstBytes()
    {
        return firstBytes;
    }

    public IReadOnlyList<byte> GetSecondBytes()
    {
        return secondBytes;
    }

    public int GetFirstValue()
    {
        return firstValue;
    }

    public int GetSecondValue()
    {
        return secondValue;
    }

    public int GetByteCount()
    {
        return byteCount;
    }

    public bool Matches(byte[] data)
    {
        if (data == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984648349));
        }
        return Matches(data, data.Length);
    }

    public bool Matches(byte[] data, int length)
    {
        if (data == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984648342));
        }
        // A length mismatch returns false before any conversion, so a 2-byte pattern never matches
        // 3 bytes, whatever their value.
        if (length != GetByteCount())
        {
            return false;
        }
        int value = ByteExtensions.ReadBigEndian(data, length);
        return value >= GetFirstValue() && value <= GetSecondValue();
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984648331), GetByteCount(), GetFirstValue(), GetSecondValue());
    }
}
