/// <summary>
/// Holds three SegmentPair slots and a weight; the three-argument constructor sets Left, Right and
/// Weight and leaves Extra null.
/// </summary>
internal sealed class BranchPair
{
    public SegmentPair Left;
    public SegmentPair Extra;
    public SegmentPair Right;
    public int Weight;
    public BranchPair()
    {
    }
    public BranchPair(SegmentPair left, SegmentPair right, int weight)
    {
        Left = left;
        Right = right;
        Weight = weight;
    }
}
