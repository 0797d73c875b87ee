/*
 * Pairs a source value with a dictionary of series keyed by name and remembers the first series in
 * enumeration order. Bounds lookup and label text go through that first series, while
 * GetFirstValue enumerates the dictionary again and falls back to TransformMatrix.Identity when it
 * is empty.
 */
using System;
using System.Collections.Generic;


internal sealed class ChartDataSource
{

	public ChartDataSource(ColorValue2 source, IReadOnlyDictionary<string, CompactFontProgram> series)
	{
		this.source = source;
		this.seriesByName = (series ?? throw new ArgumentNullException(StringTable.lha(873872553)));
		// The loop returns after its first pass, so firstSeries is the first enumerated entry and
		// stays null for an empty dictionary.
		foreach (KeyValuePair<string, CompactFontProgram> keyValuePair in series)
		{
			this.firstSeries = keyValuePair.Value;
			return;
		}
	}


	public ColorValue2 GetSource()
	{
		return this.source;
	}


	public IReadOnlyDictionary<string, CompactFontProgram> GetSeriesByName()
	{
		return this.seriesByName;
	}


	public CompactFontProgram GetFirstSeries()
	{
		return this.firstSeries;
	}


	/// <summary>
	/// Reads the first entry directly from the dictionary rather than from firstSeries.
	/// </summary>
	public TransformMatrix GetFirstValue()
	{
		foreach (KeyValuePair<string, CompactFontProgram> keyValuePair in this.GetSeriesByName())
		{
			return keyValuePair.Value.GetDefaultUnit();
		}
		return TransformMatrix.Identity;
	}


	public RotatedRectangle? GetBoundsFor(string key)
	{
		return this.GetFirstSeries().FindLocation(key);
	}


	/// <summary>
	/// Without a resolver on the first series, a fixed table string is returned instead of a label
	/// for the index.
	/// </summary>
	public string GetLabelText(int index)
	{
		CompactFontProgram context = this.GetFirstSeries();
		if (context.GetResolver() != null)
		{
			return context.GetResolver().__ncf05a6e5a2463782874416af(index);
		}
		return StringTable.lha(873862266);
	}



	private readonly ColorValue2 source;


	private readonly IReadOnlyDictionary<string, CompactFontProgram> seriesByName;


	private readonly CompactFontProgram firstSeries;
}






