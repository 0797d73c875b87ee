/*
 * Holds one range entry. The two boundary sequences are kept as given. Their integer values are
 * computed once by PrefixCodeDecoder.ToInt, and IsMatch compares against those values. The first
 * sequence's length is the length every matching input must have.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// An inclusive range of byte codes of one fixed length, compared by their big-endian integer value.
/// </summary>
internal sealed class CodeEntry
{
    private readonly IReadOnlyList<byte> firstSequence;
    private readonly IReadOnlyList<byte> secondSequence;
    private readonly int firstValue;
    private readonly int secondValue;
    /// <summary>
    /// Taken from the first sequence only; the second sequence's length is not compared with it.
    /// </summary>
    private readonly int sequenceLength;

    public CodeEntry(IReadOnlyList<byte> first, IReadOnlyList<byte> second)
    {
        firstSequence = first;
        secondSequence = second;
        firstValue = PrefixCodeDecoder.ToInt(first, first.Count);
        secondValue = PrefixCodeDecoder.ToInt(second, second.Count);
        sequenceLength = first.Count;
    }

    public IReadOnlyList<byte> GetFirstSequence()
    {
        return firstSequence;
    }

    public IReadOnlyList<byte> GetSecondSequence()
    {
        return secondSequence;
    }

    public int GetFirstValue()
    {
        return firstValue;
    }

    public int GetSecondValue()
    {
        return secondValue;
    }

    public int GetSequenceLength()
    {
        return sequenceLength;
    }

    public bool IsMatch(byte[] bytes)
    {
        if (bytes == null)
        {
            throw new ArgumentNullException(StringTable.GetString(873970340));
        }
        // Uses the whole array length as the code length.
        return IsMatch(bytes, bytes.Length);
    }

    public bool IsMatch(byte[] bytes, int length)
    {
        if (bytes == null)
        {
            throw new ArgumentNullException(StringTable.GetString(873970323));
        }
        // A length mismatch returns false before any value is computed, so a one-byte code never
        // matches a two-byte entry even if its value lies in range.
        if (length != GetSequenceLength())
        {
            return false;
        }

        int value = PrefixCodeDecoder.ToInt(bytes, length);
        // Both ends are inclusive, so a code equal to either boundary value matches.
        return value >= GetFirstValue() && value <= GetSecondValue();
    }

    public override string ToString()
    {
        return string.Format(StringTable.GetString(873970334), GetSequenceLength(), GetFirstValue(), GetSecondValue());
    }
}
