/*
 * Flattens a forest of ErrorDetail nodes lazily in depth-first pre-order. Each root comes first,
 * then all its descendants taken from xxd(), then the next root.
 */
using System.Collections.Generic;

internal sealed class HierarchyWalker
{
	private readonly IReadOnlyList<ErrorDetail> items;

	public HierarchyWalker(IReadOnlyList<ErrorDetail> items)
	{
		this.items = items;
	}

	public IReadOnlyList<ErrorDetail> GetItems()
	{
		return items;
	}

	public IEnumerable<ErrorDetail> Flatten()
	{
		foreach (ErrorDetail item in GetItems())
		{
			foreach (ErrorDetail detail in Flatten(item))
			{
				yield return detail;
			}
		}
	}

	private static IEnumerable<ErrorDetail> Flatten(ErrorDetail node)
	{
		// Yielding the node before recursing gives parent-first order. Each nesting level adds one
		// iterator, so deeper trees cost more per item.
		yield return node;
		foreach (ErrorDetail child in node.xxd())
		{
			foreach (ErrorDetail descendant in Flatten(child))
			{
				yield return descendant;
			}
		}
	}
}
