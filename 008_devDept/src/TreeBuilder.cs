/*
 * Builds a symbol table from a page-tree dictionary. It constructs the tree from the root, rejects
 * it if invalid and collects leaf nodes by index. A warning is logged when the leaf count differs
 * from the dictionary's declared count. One Counter instance is shared across the whole build.
 * IsLeafNode decides leaf versus branch from the type and kids entries, and in strict mode also
 * checks each node's parent reference.
 */
using System;
using System.Collections.Generic;

internal sealed partial class TreeBuilder
{
	public static SymbolTable Build(NodeKey root, ValueDictionary dictionary, ComponentKind kind, SessionBase session, ILogSink log, bool lenient)
	{
		Counter counter = new Counter();
		// The root is passed with isRoot true, so the parent check in IsLeafNode is skipped for
		// it.
		TreeNode tree = BuildNode(root, dictionary, new NodeKey(1L, 0), true, kind, lenient, counter);
		if (!tree.IsValid())
			throw new ArgumentException(ResourceStrings.GetString(984730716), ResourceStrings.GetString(984730735));

		var leaves = new Dictionary<int, TreeNode>();
		CollectLeaves(tree, leaves);

		// A missing count reads as 0, and a mismatch is only logged, so the table is still
		// returned.
		int expected = ComponentRegistry.GetInt32(dictionary, ComponentTypes.Count, 0);
		if (expected != leaves.Count)
			log.Warn(string.Format(ResourceStrings.GetString(984730652), expected, leaves.Count, leaves.Count));

		return new SymbolTable(session, kind, tree, leaves);
	}

	private static bool IsLeafNode(ValueDictionary dictionary, NodeKey expectedParent, bool isRoot, ComponentKind kind, bool lenient)
	{
		bool isLeaf = false;
		ComponentTypes type;
		// With no type entry, strict mode throws. Lenient mode treats the node as a leaf only when
		// it also lacks a kids entry.
		if (!LookupExtensions.TryGetTable<ComponentTypes>(dictionary, ComponentTypes.Type, kind, out type))
		{
			if (!lenient)
				throw new ReaderException(string.Format(ResourceStrings.GetString(984731096), dictionary));

			ReadOnlyCommandList kids;
			if (!LookupExtensions.TryGetTable<ReadOnlyCommandList>(dictionary, ComponentTypes.Kids, kind, out kids))
				isLeaf = true;
		}
		else
		{
			isLeaf = type.Matches(ComponentTypes.Page);
			// A type other than Page or Pages throws only in strict mode. In lenient mode such a
			// node is treated as a branch.
			if (!isLeaf && !type.Matches(ComponentTypes.Pages) && !lenient)
				throw new ReaderException(string.Format(ResourceStrings.GetString(984731034), dictionary));
		}

		// In strict mode every non-root node must name exactly the expected parent, or reading
		// stops with an error.
		if (!lenient && !isRoot)
		{
			FontCollection parent;
			if (!LookupExtensions.TryGetTable<FontCollection>(dictionary, ComponentTypes.Parent, kind, out parent))
				throw new ReaderException(string.Format(ResourceStrings.GetString(984731221), dictionary));

			NodeKey parentKey = parent.GetValue();
			if (!parentKey.Equals((object)expectedParent))
				throw new ReaderException(string.Format(ResourceStrings.GetString(984731147), parent.GetValue(), expectedParent));
		}

		return isLeaf;
	}

	private static void CollectLeaves(TreeNode node, Dictionary<int, TreeNode> leaves)
	{
		if (node.IsLeaf())
		{
			if (!node.GetIndex().HasValue)
				throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984731391), node));

			// Leaves are keyed by index, so two leaves with the same index keep only the one
			// visited later.
			leaves[node.GetIndex().Value] = node;
			return;
		}

		foreach (TreeNode child in node.Children)
			CollectLeaves(child, leaves);
	}

	/// <summary>
	/// A reference type, so every recursive call that receives it updates the same count.
	/// </summary>
	private sealed class Counter
	{
		private int value;

		public int GetCurrentValue()
		{
			return value;
		}

		private void SetValue(int newValue)
		{
			value = newValue;
		}

		public void Increment()
		{
			int current = GetCurrentValue();
			SetValue(current + 1);
		}
	}
}
