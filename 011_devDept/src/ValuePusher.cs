/// <summary>
/// A visitor that appends each visited unsigned value to Target, in visiting order.
/// </summary>
internal sealed class ValuePusher : IndexVisitorBase
{
    public UIntVector Target;

    public ValuePusher(UIntVector target)
    {
        Target = target;
    }

    public override void Visit(uint value)
    {
        Target.Append(value);
    }
}
