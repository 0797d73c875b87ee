/*
 * Mutable tree node with Parent, Left and Sibling links, plus data, a mark flag, depth, span and
 * weight, all starting at default values.
 */
using System;

internal sealed class SpanTreeNode
{
	internal SpanTreeNode()
	{
		this.Sibling = null;
	}

	internal SpanTreeNode Parent;

	internal SpanTreeNode Left;

	internal NodeData Data;

	internal bool IsMarked;

	internal int Depth;

	internal SpanInfo Span;

	internal double Weight;

	internal SpanTreeNode Sibling;
}
