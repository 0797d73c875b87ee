/*
 * Keeps a list of jb items together with filter settings. The settings are a selection value with
 * flags for how it applies, a lower bound, and an upper bound with its unit, reference, scale and
 * tolerance. SelectOnly, SelectExcluding and EnableHasUpperBound switch the flags; the
 * bound-related values are set separately through their setters. Clone carries into a new list
 * only the settings that the flags mark as active. GetEnvelope merges the rectangles reported by
 * the items.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

internal sealed class FilterableList : List<jb>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private BooleanFormat selection;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool hasSelection;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isExclusive;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IDimensionsProvider lowerBound;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool hasUpperBound;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IDimensionsProvider upperBound;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private decimal tolerance;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private WeightedSeries? reference;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private LineCap2 unit;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private LineJoin scale;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string label;

	public BooleanFormat GetSelection()
	{
		return selection;
	}

	private void SetSelection(BooleanFormat value)
	{
		selection = value;
	}

	public bool GetHasSelection()
	{
		return hasSelection;
	}

	private void SetHasSelection(bool value)
	{
		hasSelection = value;
	}

	public bool GetIsExclusive()
	{
		return isExclusive;
	}

	private void SetIsExclusive(bool value)
	{
		isExclusive = value;
	}

	public IDimensionsProvider GetLowerBound()
	{
		return lowerBound;
	}

	internal void SetLowerBound(IDimensionsProvider value)
	{
		lowerBound = value;
	}

	public bool GetHasUpperBound()
	{
		return hasUpperBound;
	}

	private void SetHasUpperBound(bool value)
	{
		hasUpperBound = value;
	}

	public IDimensionsProvider GetUpperBound()
	{
		return upperBound;
	}

	internal void SetUpperBound(IDimensionsProvider value)
	{
		upperBound = value;
	}

	public decimal GetTolerance()
	{
		return tolerance;
	}

	internal void SetTolerance(decimal value)
	{
		tolerance = value;
	}

	public WeightedSeries? GetReference()
	{
		return reference;
	}

	internal void SetReference(WeightedSeries? value)
	{
		reference = value;
	}

	public LineCap2 GetUnit()
	{
		return unit;
	}

	internal void SetUnit(LineCap2 value)
	{
		unit = value;
	}

	public LineJoin GetScale()
	{
		return scale;
	}

	internal void SetScale(LineJoin value)
	{
		scale = value;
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
	/// Turns on hasSelection and clears the exclusive and upper-bound flags, so a later Clone
	/// copies only the selection.
	/// </summary>
	public void SelectOnly(BooleanFormat value)
	{
		SetIsExclusive(false);
		SetHasUpperBound(false);
		SetHasSelection(true);
		SetSelection(value);
	}

	/// <summary>
	/// Leaves hasSelection and the upper-bound flag as they are. If hasSelection is already true,
	/// Clone still takes its SelectOnly path, and that path clears the exclusive flag on the copy.
	/// </summary>
	public void SelectExcluding(BooleanFormat value)
	{
		SetIsExclusive(true);
		SetSelection(value);
	}

	public void EnableHasUpperBound()
	{
		SetHasUpperBound(true);
	}

	/// <summary>
	/// The copy starts with no items and no label. When hasSelection is set, only the selection is
	/// copied. Otherwise, the exclusive settings and the upper-bound settings are each copied only
	/// if their own flag is set.
	/// </summary>
	internal FilterableList Clone()
	{
		FilterableList copy = new FilterableList();
		if (GetHasSelection())
		{
			copy.SelectOnly(GetSelection());
		}
		else
		{
			if (GetIsExclusive())
			{
				copy.SelectExcluding(GetSelection());
				copy.SetLowerBound(GetLowerBound());
			}
			if (GetHasUpperBound())
			{
				copy.EnableHasUpperBound();
				copy.SetUnit(GetUnit());
				copy.SetReference(GetReference());
				copy.SetScale(GetScale());
				copy.SetTolerance(GetTolerance());
				copy.SetUpperBound(GetUpperBound());
			}
		}
		return copy;
	}

	public PdfRectangle? GetEnvelope()
	{
		if (base.Count == 0)
		{
			return null;
		}
		// Items whose fip() gives no rectangle are skipped. If no item gives one, there is no
		// envelope.
		List<PdfRectangle> list = Enumerable.ToList(Enumerable.Select(Enumerable.Where(Enumerable.Select(this, (jb item) => item.fip()), (PdfRectangle? bounds) => bounds.HasValue), (PdfRectangle? bounds) => bounds.Value));
		if (list.Count == 0)
		{
			return null;
		}
		// Takes the union of all the rectangles. For example, (0,0)-(2,3) and (1,-1)-(4,2) give
		// left 0, bottom -1, right 4 and top 3.
		double minX = Enumerable.Min(list, (PdfRectangle glyph) => glyph.Left);
		double minY = Enumerable.Min(list, (PdfRectangle glyph) => glyph.Bottom);
		double maxX = Enumerable.Max(list, (PdfRectangle glyph) => glyph.Right);
		double maxY = Enumerable.Max(list, (PdfRectangle glyph) => glyph.Top);
		return new PdfRectangle(minX, minY, maxX, maxY);
	}
}
