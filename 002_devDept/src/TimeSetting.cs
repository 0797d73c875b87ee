/*
 * Reads a numeric timeLimit from a call node. It uses the first child named "Color", or the node's
 * own first number when the node has no children; otherwise timeLimit stays -1.0.
 */
using System;
using System.Collections;
using System.Resources;

internal class TimeSetting : CachedNode
{
    internal ResolverBase tagInfo;
    /// <summary>
    /// -1.0 stays when the node has children but none of them is named "Color".
    /// </summary>
    internal double timeLimit = -1.0;

    internal TimeSetting(CallNode node, Hashtable table) : base(node.index, node.name, String.Empty, table)
    {
        if (node.children.Count > 0)
        {
            foreach (CallNode child in node.children)
            {
                if (child.name == "Color")
                {
                    timeLimit = child.GetNumber(0, 0);
                    tagInfo = null;
                    // Returns at the first match, so later "Color" children are ignored.
                    return;
                }
            }
        }
        else
        {
            timeLimit = node.GetNumber(0, 0);
            tagInfo = null;
        }
    }
}
