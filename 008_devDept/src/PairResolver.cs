/*
 * Picks the edit and preview parameter nodes for a part index. Without a part mapping, or when the
 * mapped index falls outside the preview list, the default pair is returned. Otherwise the list
 * entry replaces the preview, falling back to the default when that entry is null. The edit node
 * never changes.
 */
using System.Collections.Generic;

internal sealed class PairResolver
{
	private readonly NodeItem editParameters;

	private readonly NodeItem previewParameters;

	private readonly bool hasPartMapping;

	private readonly IndexMapper childByPartIndex;

	private readonly IReadOnlyList<NodeItem> previewParametersList;

	public PairResolver(NodeItem editParameters, NodeItem previewParameters)
	{
		this.editParameters = editParameters;
		this.previewParameters = previewParameters;
	}

	public PairResolver(NodeItem editParameters, NodeItem previewParameters, IndexMapper childByPartIndex, IReadOnlyList<NodeItem> previewParametersList)
	{
		this.editParameters = editParameters;
		this.previewParameters = previewParameters;
		this.childByPartIndex = childByPartIndex;
		this.previewParametersList = previewParametersList;
		// Only this constructor sets the flag, so the mapper and list are read only after it.
		hasPartMapping = true;
	}

	public (NodeItem edit, NodeItem preview) ResolvePair(int partIndex)
	{
		if (!hasPartMapping)
		{
			return (edit: editParameters, preview: previewParameters);
		}
		int index = childByPartIndex.Get(partIndex);
		// Example: a mapped index of −1 or Count returns the default pair.
		if (index < 0 || index >= previewParametersList.Count)
		{
			return (edit: editParameters, preview: previewParameters);
		}
		NodeItem item = previewParametersList[index];
		return (edit: editParameters, preview: item ?? previewParameters);
	}
}
