using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

/// <summary>
/// Items and Children are kept side by side; Reset clears both.
/// </summary>
internal sealed class TaskList : PayloadTreeNode
{
	internal List<PayloadTreeNode> Items = new List<PayloadTreeNode>();

	public TaskList()
	{
	}

	public void Reset()
	{
		// Each slot is set to null before clearing, so the list keeps no references to the old
		// nodes.
		for (int i = 0; i < Items.Count; i++)
		{
			Items[i] = null;
		}
		Items.Clear();
		Children.Clear();
	}

	public PayloadTreeNode PeekFirst()
	{
		if (Children.Count > 0)
		{
			return Children[0];
		}
		return null;
	}

	/// <summary>
	/// When the first child is not the first item, one item is left out of the count. Children must
	/// be non-empty whenever Items is, or the index throws.
	/// </summary>
	public int GetPendingCount()
	{
		int num = Items.Count;
		if (num > 0 && !ReferenceEquals(Children[0], Items[0]))
		{
			num--;
		}
		return num;
	}
}
