/*
 * Stores a list of doubles in run-length form, where each entry of values is paired with a repeat
 * count in counts, together with a list of ControlPoint items and an integer index. One
 * constructor builds the runs from a full list through lqi. The other passes text to the Element2
 * base and runs ResolveState, which parses the index, item ids, counts, values and a trailer from
 * lpv, then in a later step turns the ids into ControlPoint objects. PrintReport writes this data
 * back as one formatted line through ModelExporter, expanding and regrouping the runs first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class RunSegmentParser : Element2
{
	private string label;

	/// <summary>
	/// Set to -1 by the text constructor until ResolveState parses it.
	/// </summary>
	private int index;

	/// <summary>
	/// values[i] is repeated counts[i] times, so values and counts must have the same length and be
	/// indexed together.
	/// </summary>
	private System.Collections.Generic.List<double> values;

	private System.Collections.Generic.List<ControlPoint> items;

	/// <summary>
	/// Ids parsed from text; -1 marks an entry that did not parse. They are used when the lqh step
	/// builds items.
	/// </summary>
	private System.Collections.Generic.List<int> itemIds;

	private System.Collections.Generic.List<int> counts;

	private string trailer;

	/// <summary>
	/// Keeps the given items list reference and compresses strokeSizeList into values and counts.
	/// </summary>
	public RunSegmentParser(int layer, System.Collections.Generic.List<double> strokeSizeList, System.Collections.Generic.List<ControlPoint> strokeSizeListMapping)
	{
		this.index = layer;
		this.items = strokeSizeListMapping;
		this.CompressValues(strokeSizeList);
	}

	internal RunSegmentParser(int topLayer, string lineTypeName, string textBuffer, System.Collections.Hashtable imports) : base(topLayer, lineTypeName, textBuffer, imports)
	{
		this.index = -1;
		this.itemIds = null;
		this.counts = null;
		this.values = null;
		this.items = null;
		// Runs whichever step the base-class state lpr selects; each later step needs another
		// ResolveState call.
		this.ResolveState();
	}

	public string GetLabel()
	{
		return this.label;
	}

	public void SetLabel(string value)
	{
		this.label = value;
	}

	internal System.Collections.Generic.List<ControlPoint> GetItems()
	{
		return this.items;
	}

	/// <summary>
	/// Rebuilds the full list. For example, values [0.5, 2.0] with counts [3, 1] gives [0.5, 0.5,
	/// 0.5, 2.0]. values must be set first, and counts needs at least as many entries as values.
	/// </summary>
	internal System.Collections.Generic.List<double> ExpandValues()
	{
		List<double> list = new List<double>();
		int i = 0;
		while (i < this.values.Count) {
			double item = this.values[i];
			int num = this.counts[i];
			int j = 1;
			// A count of zero or less adds nothing for that value.
			while (j <= num) {
				list.Add(item);
				j++;
			}
			i++;
		}
		return list;
	}

	internal int GetIndex()
	{
		return this.index;
	}

	internal override void ResolveState()
	{
		// lpw is cleared on entry and set true only once items exist, that is in the lqh step when
		// at least one was built, or in lqi.
		this.lpw = false;
		string text;
		switch (this.lpr) {
		case ParseState.lqg:
		{
			text = this.lpv;
			string text2 = string.Empty;
			// The piece SplitTopLevelComma places in text2 is parsed as the index. If it is not an
			// integer, TryParse leaves 0.
			ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
			int num;
			int.TryParse(text2, out num);
			this.index = num;
			// Each of the three bracketed lists is found by the two StringResolver delimiters, and
			// both must be present for Substring to get a valid span.
			int startIndex = text.IndexOf(StringResolver.Lookup(966134208));
			int num2 = text.IndexOf(StringResolver.Lookup(966134232));
			this.itemIds = new System.Collections.Generic.List<int>();
			string text3 = text.Substring(startIndex + 1, num2 - startIndex - 1);
			string value = string.Empty;
			int num3;
			while (text3.Length > 0) {
				ValueTextHelper.SplitTopLevelComma(ref text3, ref value);
				value = value.Trim();
				// The first character of each trimmed entry is dropped before parsing. An entry
				// that still fails to parse is stored as -1, so there is one id per entry.
				value = value.Remove(0, 1);
				if (int.TryParse(value, out num3)) {
					this.itemIds.Add(num3);
				} else {
					this.itemIds.Add(-1);
				}
			}
			// Removes the consumed list and its closing delimiter. The three splits that follow
			// discard fields that are not stored.
			text = text.Remove(0, num2 + 1);
			ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
			ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
			ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
			this.counts = new System.Collections.Generic.List<int>();
			startIndex = text.IndexOf(StringResolver.Lookup(966134208));
			num2 = text.IndexOf(StringResolver.Lookup(966134232));
			text3 = text.Substring(startIndex + 1, num2 - startIndex - 1);
			while (text3.Length > 0) {
				ValueTextHelper.SplitTopLevelComma(ref text3, ref value);
				value = value.Trim();
				// An unparsable count is stored as 0, which ExpandValues turns into no copies of
				// that value.
				int.TryParse(value, out num3);
				this.counts.Add(num3);
			}
			text = text.Remove(0, num2 + 1);
			this.values = new System.Collections.Generic.List<double>();
			startIndex = text.IndexOf(StringResolver.Lookup(966134208));
			num2 = text.IndexOf(StringResolver.Lookup(966134232));
			text3 = text.Substring(startIndex + 1, num2 - startIndex - 1);
			double item;
			while (text3.Length > 0) {
				ValueTextHelper.SplitTopLevelComma(ref text3, ref value);
				value = value.Trim();
				item = devDept.Geometry.Utility.DoubleParse(value);
				this.values.Add(item);
			}
			text = text.Remove(0, num2 + 1);
			ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
			// The field taken after the value list is kept as trailer.
			this.trailer = text2;
			this.lpw = false;
			// Parsing ends with lpw still false; resolving the ids waits for the lqh step.
			this.lpr = ParseState.lqh;
			return;
		}
		case ParseState.lqh:
		{
			this.items = new System.Collections.Generic.List<ControlPoint>();
			int num4 = 0;
			while (num4 < this.itemIds.Count) {
				int num = this.itemIds[num4];
				// Calls lqf with each id and lpx. The as-cast stores null when the result is not a
				// ControlPoint, so items keeps one entry per id.
				ControlPoint item2 = lqf(num, this.lpx) as ControlPoint;
				this.items.Add(item2);
				num4++;
			}
			// With no items, the state stays lqh and lpw stays false, so the same step runs again
			// on a later call.
			if (this.items.Count > 0) {
				this.lpw = true;
				this.lpr = ParseState.lqi;
				return;
			}
			break;
		}
		case ParseState.lqi:
			this.lpw = true;
			break;
		default:
			return;
		}
	}

	/// <summary>
	/// lqi fills KnotEntry records from the full list. Each record's lkq becomes a value and its
	/// lkr the matching count, in the same order.
	/// </summary>
	private void CompressValues(System.Collections.Generic.List<double> nonequalLineList)
	{
		System.Collections.Generic.List<KnotEntry> list = new System.Collections.Generic.List<KnotEntry>();
		lqi(nonequalLineList, ref list);
		List<int> list2 = new List<int>();
		List<double> list3 = new List<double>();
		foreach (KnotEntry current in list) {
			list3.Add(current.lkq);
			list2.Add(current.lkr);
		}
		this.values = list3;
		this.counts = list2;
	}

	internal int PrintReport()
	{
		// Fills the format's six fields in this order: the index, the item ids, a fixed lookup
		// text, two copies of one lookup, and the count and value runs.
		string value = System.Convert.ToString(this.index);
		string text = string.Empty;
		this.AppendItemIds(ref text);
		string text2 = StringResolver.Lookup(966207301);
		string value3 = string.Empty;
		value3 = StringResolver.Lookup(966188646);
		string value4 = string.Empty;
		value4 = StringResolver.Lookup(966188646);
		string text3 = string.Empty;
		this.AppendValueRuns(ref text3);
		string value5 = string.Empty;
		// BeginRecord supplies the record prefix in value5 and the integer this method returns.
		// The formatted fields and DefaultText are appended to that prefix and written as one
		// line.
		int result = ModelExporter.BeginRecord(StringResolver.Lookup(966215770), ref value5);
		string value6 = string.Format(StringResolver.Lookup(966215742), new object[]
		{
			value,
			text,
			text2,
			value3,
			value4,
			text3
		});
		value6 += ValueTextHelper.DefaultText;
		value5 += value6;
		ModelExporter.GetOutput().WriteLine(value5);
		return result;
	}

	private void AppendItemIds(ref string strokeSizeListMapping)
	{
		System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
		int count = this.items.Count;
		for (int i = 0; i < count; i++) {
			// A null item is written as -1. Otherwise the id comes from ControlPoint.jou applied
			// to the item's jos().
			int item = this.items[i] != null ? ControlPoint.jou(this.items[i].jos()) : -1;
			list.Add(item);
		}
		string text = string.Empty;
		ValueTextHelper.AppendPrefixedIntList(list, ref text);
		strokeSizeListMapping += text;
	}

	private void AppendValueRuns(ref string nonEqualStrokeSizeList)
	{
		System.Collections.Generic.List<KnotEntry> list = new System.Collections.Generic.List<KnotEntry>();
		// The runs are expanded and passed through lqi again, so the output is built from the full
		// sequence rather than from the stored grouping.
		System.Collections.Generic.List<double> strokeSizeList = this.ExpandValues();
		lqi(strokeSizeList, ref list);
		List<int> list2 = new List<int>();
		List<double> list3 = new List<double>();
		foreach (KnotEntry current in list) {
			list3.Add(current.lkq);
			list2.Add(current.lkr);
		}
		string text = string.Empty;
		// Writes the counts first, then a StringResolver separator, the values, and a closing
		// lookup.
		ValueTextHelper.AppendIntList(list2, ref text);
		nonEqualStrokeSizeList += text;
		string text2 = string.Empty;
		ValueTextHelper.AppendDoubleList(list3, ref text2);
		nonEqualStrokeSizeList = nonEqualStrokeSizeList + StringResolver.Lookup(966162395) + text2;
		nonEqualStrokeSizeList += StringResolver.Lookup(966205715);
	}
}
