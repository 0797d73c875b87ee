/// <summary>
/// Linked node holding an offset, two OptionGroup ends and a parent.
/// </summary>
internal sealed class SweepEventNode
{
    public long Offset;
    public OptionGroup Start;
    public OptionGroup End;
    public SweepEventNode Parent;
}
