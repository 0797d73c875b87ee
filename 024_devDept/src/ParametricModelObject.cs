/*
 * Holds a font's top dictionary, bounds, resource lookup, cache and code table, and looks up
 * curves by tag. Each Find method reads start and end bounds, which can be overridden per tag, and
 * then queries the curve cache held as the second alternative of lookup. When the first
 * alternative is present the call throws NotImplementedException, and when neither is present it
 * gives null or false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

internal class CompactFontProgram
{
	readonly FontTopDictionary options;
	readonly Bounds range;
	readonly IResourceLookup2 source;
	/// <summary>
	/// Only the second alternative is used by the Find methods.
	/// </summary>
	readonly Either<FontGlyphCache, CurveCache> lookup;
	readonly CodeTableBase resolver;

	internal CompactFontProgram(FontTopDictionary c, Bounds x, IResourceLookup2 a, Either<FontGlyphCache, CurveCache> m, CodeTableBase r)
	{
		options = c;
		range = x;
		source = a;
		lookup = m;
		resolver = r;
	}

	internal FontTopDictionary GetOptions() => options;

	internal Bounds GetRange() => range;

	internal IResourceLookup2 GetSource() => source;

	internal Either<FontGlyphCache, CurveCache> GetLookup() => lookup;

	public CodeTableBase GetResolver() => resolver;

	#region [class] Convenience methods

	public TransformMatrix GetDefaultUnit() => GetOptions().CoreUnits();

	public string GetName() => GetOptions()?.Identifier();

	/// <summary>
	/// Zero when no options are set; GetDefaultUnit has no such null guard.
	/// </summary>
	public decimal GetScale() => GetOptions()?.ParameterTolerance() ?? decimal.Zero;

	/// <summary>
	/// Returns the bounds of the matching series. When the series has none, it returns a rectangle
	/// at the origin whose width is the curve's threshold, or zero if there is none, and whose
	/// height is the frame height.
	/// </summary>
	public RotatedRectangle? FindLocation(string tag)
	{
		var start = GetStartBound(tag);
		var end = GetEndBound(tag);

		if (GetLookup().TryGetFirst(out var _))
		{
			throw new NotImplementedException(StringTable.Get(873872491));
		}
		if (!GetLookup().TryGetSecond(out var model))
		{
			return null;
		}

		var edge = model.GetCurve(tag, (double)start, (double)end);
		var point = VectorPath.GetBounds(edge.GetSeries());

		if (point.HasValue)
		{
			return point;
		}

		var frame = GetOptions().Frame();
		double x = 0, y = 0;
		var lenghtAsDouble = edge.GetThreshold();

		return new RotatedRectangle(x, y, lenghtAsDouble ?? 0, frame.Height());
	}

	public bool TryFindMatches(string tag, out IReadOnlyList<VectorPath> data)
	{
		var start = GetStartBound(tag);
		var end = GetEndBound(tag);

		if (GetLookup().TryGetFirst(out var _))
		{
			throw new NotImplementedException(StringTable.Get(873872491));
		}
		if (!GetLookup().TryGetSecond(out var model))
		{
			data = null;
			return false;
		}

		data = model.GetCurve(tag, (double)start, (double)end).GetSeries();
		return true;
	}

	public IReadOnlyList<VectorPath> FindMatches(string tag)
	{
		var start = GetStartBound(tag);
		var end = GetEndBound(tag);

		if (GetLookup().TryGetFirst(out var _))
		{
			throw new NotImplementedException(StringTable.Get(873872491));
		}
		if (!GetLookup().TryGetSecond(out var model))
		{
			return null;
		}

		return model.GetCurve(tag, (double)start, (double)end).GetSeries();
	}

	/// <summary>
	/// By default the bounds ignore the tag and come from the range; subclasses can narrow them per
	/// tag. Both are converted to double before the query.
	/// </summary>
	protected virtual decimal GetStartBound(string tag) => GetRange().Minimum();

	protected virtual decimal GetEndBound(string tag) => GetRange().Maximum();
	#endregion
}

internal struct PointD
{
	public double X;
	public double Y;

	public PointD(double x, double y)
	{
		this.X = x;
		this.Y = y;
	}

	public PointD(PointD c) : this(c.X, c.Y)
	{
	}

	/// <summary>
	/// Widens integer coordinates to double.
	/// </summary>
	public PointD(IntPoint v) : this((double)v.X, (double)v.Y)
	{
	}
}
