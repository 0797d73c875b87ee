/// <summary>
/// Node that points at one child by id. The child is looked up in the shared registry when Resolve
/// runs.
/// </summary>
internal sealed class ChildReference : CachedNode
{
    internal ResolvableNode Child;

    private int childId = -1;

    internal ChildReference(CallNode call, System.Collections.Hashtable registry)
        : base(call.index, call.name, string.Empty, registry)
    {
        childId = call.GetInt(0, 0);
    }

    internal override void Resolve()
    {
        CachedNode node = FindById(childId, Registry);
        if (node != null)
        {
            // If the found node is not a ResolvableNode, Child becomes null and nothing is
            // resolved.
            Child = node as ResolvableNode;
            if (Child != null)
            {
                Child.Resolve();
            }
        }
    }
}
