/*
 * Walks the stored items lazily, yielding each item before its descendants through nested
 * iterators. GetChildren is called on an item only when the walk reaches it.
 */
using System.Collections.Generic;

/// <summary>Enumerates a list of items together with all of their descendants, depth first.</summary>
internal sealed class SequenceFlattener
{
	private readonly IReadOnlyList<TreeItem> sequences;

	public SequenceFlattener(IReadOnlyList<TreeItem> sequences)
	{
		this.sequences = sequences;
	}

	public IReadOnlyList<TreeItem> GetSequences()
	{
		return sequences;
	}

	public IEnumerable<TreeItem> Flatten()
	{
		foreach (TreeItem item in GetSequences())
		{
			foreach (TreeItem descendant in Flatten(item))
				yield return descendant;
		}
	}

	/// <summary>
	/// For a root R with children A (which has child A1) and B, the walk yields R, A, A1, B.
	/// </summary>
	private static IEnumerable<TreeItem> Flatten(TreeItem item)
	{
		yield return item;

		foreach (TreeItem child in item.GetChildren())
		{
			foreach (TreeItem descendant in Flatten(child))
				yield return descendant;
		}
	}
}
