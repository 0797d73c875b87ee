internal sealed class GroupReference : Element2
{
    internal ReferenceNode4 TargetGroup;
    private string targetName;
    private int targetId = -1;

    /// <summary>
    /// The target is only recorded here. It is looked up later in ResolveReferences, once all
    /// elements are present in the dictionary.
    /// </summary>
    internal GroupReference(CommandNode node, System.Collections.Generic.Dictionary<int, Element2> elements, ref int count, bool resolve) : base(node.Index, node.Name, string.Empty, elements, ref count, resolve)
    {
        targetId = node.GetInt(0, 0);
        targetName = node.GetString(0);
    }

    internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> elements, bool resolve)
    {
        // If no element carries targetId, TargetGroup keeps its previous value.
        Element2 found = Element2.Find(targetId, elements);
        if (found != null)
        {
            TargetGroup = found as ReferenceNode4;
            // Resolution continues into the target group, so nested references resolve together.
            TargetGroup.Reset(elements, resolve);
        }
    }
}
