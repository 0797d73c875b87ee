/// <summary>
/// Plain holder of a start node, an end node and an owner pair, all left unset by the constructor.
/// </summary>
internal sealed class SegmentLink
{
    internal SolverNode Start;
    internal SolverNode End;
    internal LongPair Owner;

    public SegmentLink()
    { }
}
