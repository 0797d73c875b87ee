using System;

internal sealed class TreeNode2
{
	/// <summary>
	/// Sibling is null until it is linked. The other fields start at their defaults.
	/// </summary>
	internal TreeNode2()
	{
		this.Sibling = null;
	}

	internal TreeNode2 Parent;

	internal TreeNode2 Left;

	internal NodeData Data;

	internal bool IsMarked;

	internal int Depth;

	internal SpanInfo Span;

	internal double Weight;

	internal TreeNode2 Sibling;
}
