/// <summary>
/// Reads a target id and name from a CallNode at construction. Resolve looks the id up in the
/// Registry and, when found, stores the match as Target4 and resolves it too.
/// </summary>
internal sealed class NamedReferenceNode : CachedNode
{
    internal Reference Target4;
    private int targetId = -1;
    private string targetName;

    internal NamedReferenceNode(CallNode node, System.Collections.Hashtable table) : base(node.index, node.name, string.Empty, table)
    {
        this.targetId = node.GetInt(0, 0);
        this.targetName = node.GetStringArg(0);
    }

    internal override void Resolve()
    {
        CachedNode target = this.FindById(this.targetId, this.Registry);

        if (target != null)
        {
            this.Target4 = target as Reference;
            this.Target4.Resolve();
        }
    }
}
