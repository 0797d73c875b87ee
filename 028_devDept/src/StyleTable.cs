/*
 * An indexed entry list tagged with a layer number. The constructor always adds a default entry
 * with both numbers zero before the given styles, so the supplied styles follow it in their
 * original order.
 */
using System.Collections.Generic;

internal sealed class StyleTable : IndexedEntryListBase
{
	private int layer;

	public StyleTable(int layer, IReadOnlyList<(int, int, string)> styles, IReadOnlyList<IndexedEntryListBase.IndexedEntry> entries) : base(entries)
	{
		SetLayer(layer);
		AddEntry(0, 0, StringResolver.GetString(-436586391));
		foreach ((int, int, string) style in styles)
		{
			AddEntry(style.Item1, style.Item2, style.Item3);
		}
	}

	public int GetLayer()
	{
		return layer;
	}

	public void SetLayer(int value)
	{
		layer = value;
	}
}
