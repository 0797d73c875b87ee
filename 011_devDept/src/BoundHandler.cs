/// <summary>
/// Adds no members to ContainerNode; its constructor forwards every argument unchanged to the base
/// constructor.
/// </summary>
internal sealed class BoundHandler : ContainerNode
{
    internal BoundHandler(CommandNode command, System.Collections.Generic.Dictionary<int, Element2> elements, ref int counter, bool flag) : base(command, elements, ref counter, flag)
    {
    }
}
