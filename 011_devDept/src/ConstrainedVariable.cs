/*
 * Builds an element from a command node by passing the node's index and name to the base
 * constructor, then reads a whole-number index from the node.
 */
using System;
using System.Collections.Generic;

internal sealed class ConstrainedVariable : Element2
{
    private string name = null;
    private string description = null;

    private int index = -1;

    internal ConstrainedVariable(CommandNode node, Dictionary<int, Element2> elements, ref int counter, bool flag) : base(node.Index, node.Name, string.Empty, elements, ref counter, flag)
    {
        this.index = -1;

        // The value from GetDouble(0, 0) is truncated to int, and any negative result is raised to
        // 0, so index is never below zero after construction.
        this.index = (int)node.GetDouble(0, 0);
        if (index < 0)
        {
            index = 0;
        }
    }
}
