/*
 * Reads a scale, name and parent index from a command node; Reset later resolves that index
 * against the element table.
 */
using System.Collections.Generic;

internal sealed class ModuleHandleBinding : DefaultScaleElement
{
    internal string ModuleName;

    private int parentIndex = -1;

    internal ModuleHandleBinding(CommandNode node, Dictionary<int, Element2> elements, ref int index, bool flag) : base(node, elements, ref index, flag)
    {
        DefaultScale = node.GetDouble(0, 0);
        ModuleName = node.GetString(0);
        parentIndex = node.GetInt(0, 0);
    }

    internal override void Reset(Dictionary<int, Element2> elements, bool flag)
    {
        Element2 element = Element2.Find(parentIndex, elements);
        if (element != null)
        {
            // A found element that is not a ContainerNode sets Parent to null.
            Parent = element as ContainerNode;
        }
    }
}
