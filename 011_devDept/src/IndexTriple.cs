/// <summary>
/// Holds three public integer indices and compares them by value: Equals(object) and IsEqualTo
/// return true for the same reference or when all three fields match, and false for null or for
/// other types. ToString passes the fields to a resource format string in the order first, third,
/// second, so the placeholder positions follow that order.
/// </summary>
internal sealed class IndexTriple
{
    public int FirstIndex;

    public int SecondIndex;

    public int ThirdIndex;

    public IndexTriple()
    {
    }

    public IndexTriple(
        int first,
        int second,
        int third)
    {
        FirstIndex = first;
        SecondIndex = second;
        ThirdIndex = third;
    }

    public override string ToString()
    {
        return string.Format(StringResources.GetString(923207566), FirstIndex, ThirdIndex, SecondIndex);
    }

    public override bool Equals(object other)
    {
        if (other == null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        if (!(other is IndexTriple))
        {
            return false;
        }

        return IsEqualTo((IndexTriple)other);
    }

    public bool IsEqualTo(IndexTriple other)
    {
        if (other == null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        if (FirstIndex == other.FirstIndex && ThirdIndex == other.ThirdIndex && SecondIndex == other.SecondIndex)
        {
            return true;
        }

        return false;
    }
}
