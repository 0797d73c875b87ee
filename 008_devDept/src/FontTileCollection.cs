/*
 * Wraps a dictionary of named tile queries with a font source. The value seen first when the
 * dictionary is enumerated is cached at construction. Lookups by name and index go to that cached
 * entry only, so which entry is "first" depends on the dictionary's enumeration order.
 */
using System;
using System.Collections.Generic;

internal sealed class FontTileCollection
{
	private readonly FontSource source;
	private readonly IReadOnlyDictionary<string, TileQuery> entries;
	private readonly TileQuery firstEntry;

	public FontTileCollection(FontSource source, IReadOnlyDictionary<string, TileQuery> entries)
	{
		this.source = source;
		this.entries = entries ?? throw new ArgumentNullException(ResourceStrings.GetString(984678624));
		// Returning inside the loop stops the constructor after the first pair. An empty
		// dictionary leaves firstEntry null, and FindOffset and GetName then have no entry to
		// call.
		foreach (KeyValuePair<string, TileQuery> pair in entries)
		{
			firstEntry = pair.Value;
			return;
		}
	}

	public FontSource GetSource()
	{
		return source;
	}

	public IReadOnlyDictionary<string, TileQuery> GetEntries()
	{
		return entries;
	}

	public TileQuery GetFirstEntry()
	{
		return firstEntry;
	}

	public Catalog GetFirstInfo()
	{
		// Unlike the cached entry, this enumerates again and returns Catalog.Default when the
		// dictionary is empty.
		foreach (KeyValuePair<string, TileQuery> pair in GetEntries())
			return pair.Value.GetCatalog();
		return Catalog.Default;
	}

	public PdfRectangle? FindOffset(string name)
	{
		return GetFirstEntry().QueryPoint(name);
	}

	public string GetName(int index)
	{
		TileQuery entry = GetFirstEntry();
		// Without a handler, a fixed resource string is returned for every index.
		if (entry.GetHandler() != null)
			return entry.GetHandler().GetName(index);
		return ResourceStrings.GetString(984692743);
	}
}
