/*
 * Holds a run of VectorPath entries plus the styling state that describes the run: a leading or
 * trailing mode with a BooleanFormat family, justification settings, and linked point sources.
 * StartLeading, StartTrailing and MarkJustified switch the modes, while the setters for the other
 * fields are internal. Clone copies only the state the active modes use and never the paths.
 * ResolveRun measures the paths the list holds.
 */
using System.Collections.Generic;

/// <summary>
/// A list of vector paths together with the styling state of the run they belong to.
/// </summary>
internal sealed class StyleRunList : List<VectorPath>
{
	private BooleanFormat family;
	private bool leading;
	private bool trailing;
	private IPointSource leadingRun;
	private bool justified;
	private IPointSource trailingRun;
	private decimal indent;
	private WeightedSeries? limit;
	private LineCap spacing;
	private LineJoin alignment;
	private string label;

	public StyleRunList()
	{
	}

	public BooleanFormat GetFamily()
	{
		return family;
	}

	private void SetFamily(BooleanFormat value)
	{
		family = value;
	}

	public bool IsLeading()
	{
		return leading;
	}

	private void SetLeading(bool value)
	{
		leading = value;
	}

	public bool IsTrailing()
	{
		return trailing;
	}

	private void SetTrailing(bool value)
	{
		trailing = value;
	}

	public IPointSource GetLeadingRun()
	{
		return leadingRun;
	}

	internal void SetLeadingRun(IPointSource value)
	{
		leadingRun = value;
	}

	public bool IsJustified()
	{
		return justified;
	}

	private void SetJustified(bool value)
	{
		justified = value;
	}

	public IPointSource GetTrailingRun()
	{
		return trailingRun;
	}

	internal void SetTrailingRun(IPointSource value)
	{
		trailingRun = value;
	}

	public decimal GetIndent()
	{
		return indent;
	}

	internal void SetIndent(decimal value)
	{
		indent = value;
	}

	public WeightedSeries? GetLimit()
	{
		return limit;
	}

	internal void SetLimit(WeightedSeries? value)
	{
		limit = value;
	}

	public LineCap GetSpacing()
	{
		return spacing;
	}

	internal void SetSpacing(LineCap value)
	{
		spacing = value;
	}

	public LineJoin GetAlignment()
	{
		return alignment;
	}

	internal void SetAlignment(LineJoin value)
	{
		alignment = value;
	}

	public string GetLabel()
	{
		return label;
	}

	internal void SetLabel(string value)
	{
		label = value;
	}

	/// <summary>
	/// Clears trailing and justified so that the run is purely leading.
	/// </summary>
	public void StartLeading(BooleanFormat font)
	{
		SetTrailing(false);
		SetJustified(false);
		SetLeading(true);
		SetFamily(font);
	}

	/// <summary>
	/// Leaves the leading and justified flags untouched, so a run can be leading and trailing at
	/// once.
	/// </summary>
	public void StartTrailing(BooleanFormat font)
	{
		SetTrailing(true);
		SetFamily(font);
	}

	public void MarkJustified()
	{
		SetJustified(true);
	}

	/// <summary>
	/// The copy starts empty, and the label is not carried over. Leading takes precedence, so a
	/// leading run copies only its family even when other flags are set. Otherwise the trailing and
	/// justified groups are copied independently of each other.
	/// </summary>
	internal StyleRunList Clone()
	{
		var copy = new StyleRunList();
		if (IsLeading())
		{
			copy.StartLeading(GetFamily());
		}
		else
		{
			if (IsTrailing())
			{
				copy.StartTrailing(GetFamily());
				copy.SetLeadingRun(GetLeadingRun());
			}

			if (IsJustified())
			{
				copy.MarkJustified();
				copy.SetSpacing(GetSpacing());
				copy.SetLimit(GetLimit());
				copy.SetAlignment(GetAlignment());
				copy.SetIndent(GetIndent());
				copy.SetTrailingRun(GetTrailingRun());
			}
		}

		return copy;
	}

	/// <summary>
	/// Bounds come from VectorPath.GetBounds over this list's own paths, and the result is
	/// nullable.
	/// </summary>
	public RotatedRectangle? ResolveRun()
	{
		return VectorPath.GetBounds(this);
	}
}
