/*
 * Builds a tree node from a parsed call and collects the nodes later linked under it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class GroupNode : CachedNode
{
    internal List<CachedNode> Children;
    private String mFontType;
    private String mHeadersSize;
    /// <summary>
    /// Only the first child named set counts: its argument 0 becomes mFontType and its argument 1
    /// becomes mHeadersSize; without one, both stay null.
    /// </summary>
    internal GroupNode(CallNode callNode, Hashtable symbolTable) : base(callNode.index, callNode.name, String.Empty, symbolTable)
    {
        List<CallNode> children = callNode.children;
        CallNode set = null;
        for (Int32 i = 0; i < children.Count; i++)
        {
            CallNode child = children[i];
            if (child.name == "set")
            {
                set = child;
                break;
            }
        }
        if (set != null)
        {
            this.mHeadersSize = set.GetStringArg(1);
            this.mFontType = set.GetStringArg(0);
        }
    }

    internal override void OnLinked(CachedNode child)
    {
        // Children stays null until the first link, so readers must allow for a null list.
        if (this.Children == null)
        {
            this.Children = new List<CachedNode>();
        }
        this.Children.Add(child);
    }
}
