/// <summary>
/// Immutable holder of three integers, set in argument order by the constructor and read through
/// one getter each, with no range checks.
/// </summary>
internal sealed class ThreeIndices
{
    private readonly int first;
    private readonly int second;
    private readonly int third;

    public ThreeIndices(int a, int b, int c)
    {
        this.first = a;
        this.second = b;
        this.third = c;
    }

    public int GetFirstIndex()
    {
        return first;
    }

    public int GetSecondIndex()
    {
        return second;
    }

    public int GetThirdIndex()
    {
        return third;
    }
}
