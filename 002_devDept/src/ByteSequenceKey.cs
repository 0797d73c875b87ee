/*
 * Wraps a byte list as a key that is compared by content. Two keys are equal when their lists have
 * the same length and the same bytes in the same order, and GetHashCode is built from those bytes,
 * so equal keys hash alike.
 */
using System.Collections.Generic;

internal sealed class ByteSequenceKey : IEquatableLookup<IReadOnlyList<byte>>, Expression2, System.IEquatable<Expression2>
{
    private readonly IReadOnlyList<byte> bytes;

    public ByteSequenceKey(IReadOnlyList<byte> value)
    {
        bytes = value;
    }

    public IReadOnlyList<byte> GetItem() => bytes;

    public bool Equals(Expression2 other)
    {
        // Comparing a key with itself returns true at once.
        if (this == other)
        {
            return true;
        }

        if (other is not ByteSequenceKey key)
        {
            return false;
        }

        if (GetItem().Count != key.GetItem().Count)
        {
            return false;
        }

        for (int i = 0; i < GetItem().Count; i++)
        {
            if (GetItem()[i] != key.GetItem()[i])
            {
                return false;
            }
        }

        return true;
    }

    public override int GetHashCode()
    {
        int hash = 17;
        for (int i = 0; i < GetItem().Count; i++)
        {
            // The hash starts at 17 and folds in each byte as hash*31+b. For the bytes {1, 2} this
            // gives (17*31+1)*31+2 = 16370.
            hash = unchecked(hash * 31 + GetItem()[i]);
        }

        return hash;
    }
}
