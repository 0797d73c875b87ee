/*
 * Keeps two PdfDictionary sources and a root PatternNode, and at construction indexes the tree's
 * variadic nodes by their repeat counts. Null arguments and a root for which IsRoot() is false are
 * rejected.
 */
using System;
using System.Collections.Generic;

internal sealed class NodeIndex {
	private readonly IReadOnlyDictionary<int, PatternNode> m_HandleMap;
	private readonly PdfDictionary m_FirstSource;
	private readonly PdfDictionary m_SecondSource;
	private readonly PatternNode m_Root;

	internal NodeIndex(PdfDictionary firstSource, PdfDictionary secondSource, PatternNode root) {
		m_FirstSource = firstSource ?? throw new ArgumentNullException(StringTable.Get(-908863779));
		m_SecondSource = secondSource ?? throw new ArgumentNullException(StringTable.Get(-908863792));
		m_Root = root ?? throw new ArgumentNullException(StringTable.Get(-908863797));

		if (!root.IsRoot()) {
			throw new ArgumentException(StringTable.Get(-908864194), StringTable.Get(-908864241));
		}

		Dictionary<int, PatternNode> resultMap = new Dictionary<int, PatternNode>();
		BuildHandleMap(root, resultMap);
		m_HandleMap = resultMap;
	}

	[NonLocalized]
	public PdfDictionary FirstSource {
		get { return m_FirstSource; }
	}

	[NonLocalized]
	public PdfDictionary SecondSource {
		get { return m_SecondSource; }
	}

	public PatternNode GetRoot(){
		return m_Root;
	}

	/// <summary>
	/// Recursion stops at a variadic node, so variadic nodes nested under another variadic node are
	/// not indexed. A variadic node with no repeat count throws. A duplicate count overwrites the
	/// earlier entry, so the node visited last wins.
	/// </summary>
	private static void BuildHandleMap(PatternNode currentNode, Dictionary<int, PatternNode> handleMap) {
		if (currentNode.IsVariadic()) {
			if (!currentNode.GetRepeatCount().HasValue) {
				throw new InvalidOperationException(String.Format(StringTable.Get(-908864254), currentNode));
			}

			handleMap[currentNode.GetRepeatCount().Value] = currentNode;

			return;
		}

		foreach (PatternNode childNode in currentNode.Children) {
			BuildHandleMap(childNode, handleMap);
		}
	}

	/// <summary>
	/// Throws InvalidOperationException instead of returning null when no node has this handle.
	/// </summary>
	internal PatternNode FindNode(int handle) {
		PatternNode node;
		if (!m_HandleMap.TryGetValue(handle, out node)) {
			throw new InvalidOperationException(String.Format(StringTable.Get(-908864183), handle));
		}

		return node;
	}

	/// <summary>
	/// Linear scan that compares each indexed node's span with the key and returns the first match,
	/// or null when none matches.
	/// </summary>
	internal PatternNode FindNodeByKey(CompositeKey key) {
		foreach (KeyValuePair<int, PatternNode> entry in m_HandleMap) {
			if (entry.Value.GetSpan().Equals((object)key)) {
				return entry.Value;
			}
		}
		return null;
	}
}
