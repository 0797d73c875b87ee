/*
 * Holds a fixed description of a named layer: its name, a code-to-Unicode-name map, a transform
 * built from a six-number matrix, its bounds, its metrics and a resource set. Lookups by name go
 * through the resource set. GetEntries returns the elements stored for a name, or null;
 * GetBoundsFor passes those elements to ContentElement.ComputeBounds; HasResource checks the keys
 * of the resource map.
 */
using System;
using System.Collections.Generic;

internal sealed class MapLayerInfo
{
	private readonly string _name;
	private readonly IReadOnlyDictionary<int, string> _unicodeNames;
	private readonly Catalog _transform;
	private readonly PdfRectangle _bounds;
	private readonly LayerMetrics _metrics;
	private readonly RequestKey _resources;

	internal MapLayerInfo(string name, IReadOnlyDictionary<int, string> unicodeNames, ReadOnlyCommandList matrix, PdfRectangle bounds, LayerMetrics metrics, RequestKey resources)
	{
		_name = name;
		_unicodeNames = unicodeNames;
		_transform = ParseTransform(matrix);
		_bounds = bounds;
		// Metrics and resources are required and throw when null. The other arguments are stored
		// without checks.
		_metrics = metrics ?? throw new ArgumentNullException(ResourceStrings.GetString(984697919));
		_resources = resources ?? throw new ArgumentNullException(ResourceStrings.GetString(984697904));
	}

	public string GetName()
	{
		return _name;
	}

	public IReadOnlyDictionary<int, string> GetUnicodeNames()
	{
		return _unicodeNames;
	}

	public Catalog GetTransform()
	{
		return _transform;
	}

	public PdfRectangle GetBounds()
	{
		return _bounds;
	}

	public LayerMetrics GetMetrics()
	{
		return _metrics;
	}

	internal RequestKey GetResources()
	{
		return _resources;
	}

	public PdfRectangle? GetBoundsFor(string name)
	{
		return ContentElement.ComputeBounds(GetEntries(name));
	}

	public bool HasResource(string name)
	{
		return GetResources().GetResourceMap().ContainsKey(name);
	}

	private static Catalog ParseTransform(ReadOnlyCommandList matrix)
	{
		// A null matrix, or one that does not hold exactly six entries, falls back to a uniform
		// 0.001 scale with no shear and no offset, so a five-entry list is ignored rather than
		// partly used. An entry that is not a NumericObject throws on the cast.
		if (matrix == null || matrix.GetValue().Count != 6)
		{
			return Catalog.FromMatrix(0.001, 0d, 0d, 0.001, 0d, 0d);
		}

		double a = ((NumericObject)matrix.GetValue()[0]).ToDouble();
		double b = ((NumericObject)matrix.GetValue()[1]).ToDouble();
		double c = ((NumericObject)matrix.GetValue()[2]).ToDouble();
		double d = ((NumericObject)matrix.GetValue()[3]).ToDouble();
		double e = ((NumericObject)matrix.GetValue()[4]).ToDouble();
		double f = ((NumericObject)matrix.GetValue()[5]).ToDouble();
		return Catalog.FromMatrix(a, b, c, d, e, f);
	}

	public IReadOnlyList<ContentElement> GetEntries(string name)
	{
		IReadOnlyList<ContentElement> entries;
		if (!GetResources().TryGetElements(name, out entries))
		{
			return null;
		}

		return entries;
	}
}
