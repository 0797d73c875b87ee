/*
 * Holds a grid of control points read from one text record, along with two sets of knot
 * multiplicities and values, per-row weights and form flags, and writes the same layout back out.
 * Reading takes two ResolveState calls: the first splits the text at tag strings and parses ids
 * and numbers, and the second swaps each id for its ControlPoint. The second constructor skips
 * parsing and builds the record from expanded knot lists and points. WriteRecord rebuilds
 * multiplicities from the expanded lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class ShapeRecord : Element2
{
	#region Variables

	private List<List<int>> nodeIds;
	private string formName;
	private bool rowsClosed;
	private bool columnsClosed;
	private bool selfIntersecting;
	private List<int> multiplicities;
	private List<int> altMultiplicities;
	private List<double> expandedValues;
	private List<double> altExpandedValues;
	private List<double> values;
	private List<double> altValues;
	private string knotSpec;

	// one list of weights per row of nodes
	private List<List<double>> weights;

	private List<List<ControlPoint>> nodes;
	private bool isSimple;

	/// <summary>
	/// These are the tag strings ParseText searches for. ApplySubstitutedTags may replace all six
	/// before parsing, so they are instance fields.
	/// </summary>
	private string prefixTag = StringResolver.Lookup(966205688);
	private string knotTag = StringResolver.Lookup(966202003);
	private string sectionTag = StringResolver.Lookup(966205647);
	private string weightTag = StringResolver.Lookup(966205603);
	private string endTag = StringResolver.Lookup(966207445);
	private string simpleTag = StringResolver.Lookup(966207767);

	/// <summary>
	/// -1 means not yet set; ParseHeader or the second constructor fills them.
	/// </summary>
	private int rowCount = -1;
	private int columnCount = -1;

	#endregion Variables

	#region Constructors and destructor

	internal ShapeRecord(int id, string text, Hashtable entities) : base(id, StringResolver.Lookup(966201534), text, entities)
	{
		rowCount = -1;
		columnCount = -1;
		nodeIds = null;
		multiplicities = null;
		altMultiplicities = null;
		expandedValues = null;
		altExpandedValues = null;
		nodes = null;
		weights = null;
		isSimple = false;
		// This single call only runs the parse step and leaves state at Linking, so linking ids to
		// points needs another call.
		ResolveState();
	}

	/// <summary>Complete controlled parameters' constructor</summary>
	internal ShapeRecord
	(
		int							rowCount,
		int							columnCount,
		List<double>				expandedValues,
		List<double>				altExpandedValues,
		List<List<ControlPoint>>	points
	)
	{
		SetRowCount(rowCount);
		SetColumnCount(columnCount);
		this.expandedValues = expandedValues;
		this.altExpandedValues = altExpandedValues;
		LoadNodes(points);
		isSimple = false;
	}

	#endregion Constructors and destructor

	#region Methods

	internal List<double> GetExpandedValues()
	{
		// The result is built once and cached. Each value is repeated as many times as its
		// multiplicity: values [0, 1] with multiplicities [3, 2] give [0, 0, 0, 1, 1], and a
		// multiplicity of 0 or less drops the value.
		if (expandedValues == null)
		{
			expandedValues = new List<double>();

			for (int i = 0; i < values.Count; i++)
			{
				double x = values[i];

				for (int j = 1; j <= multiplicities[i]; j++)
					expandedValues.Add(x);
			}
		}

		return expandedValues;
	}

	internal void SetExpandedValues(List<double> expandedValues)
	{
		this.expandedValues = expandedValues;
	}

	internal List<double> GetAltExpandedValues()
	{
		if (altExpandedValues == null)
		{
			altExpandedValues = new List<double>();

			for (int i = 0; i < altValues.Count; i++)
			{
				double x = altValues[i];

				for (int j = 1; j <= altMultiplicities[i]; j++)
					altExpandedValues.Add(x);
			}
		}

		return altExpandedValues;
	}

	internal void SetAltExpandedValues(List<double> altExpandedValues)
	{
		this.altExpandedValues = altExpandedValues;
	}

	internal int GetRowCount()
	{
		return rowCount;
	}
	internal void SetRowCount(int value)
	{
		rowCount = value;
	}
	internal int GetColumnCount()
	{
		return columnCount;
	}
	internal void SetColumnCount(int value)
	{
		columnCount = value;
	}

	internal List<List<ControlPoint>> GetNodes()
	{
		return nodes;
	}
	internal void SetNodes(List<List<ControlPoint>> value)
	{
		nodes = value;
	}

	internal List<List<double>> GetWeights()
	{
		return weights;
	}

	internal bool IsSimpleRecord()
	{
		return isSimple;
	}

	/// <summary>
	/// Must run before ParseText, because the tags chosen here decide where the text is split.
	/// </summary>
	private void ApplySubstitutedTags()
	{
		if (ValueTextHelper.Substituted)
		{
			prefixTag = StringResolver.Lookup(966205571);
			knotTag = StringResolver.Lookup(966205599);
			sectionTag = StringResolver.Lookup(966205547);
			weightTag = StringResolver.Lookup(966205560);
			endTag = StringResolver.Lookup(966207343);
			simpleTag = StringResolver.Lookup(966205555);
		}
	}

	internal override void ResolveState()
	{
		isResolved = false;

		// Each call advances at most one stage: Initial parses, Linking resolves ids, and Done
		// only reports success.
		switch (state)
		{
			case ParseState.Initial:
				ApplySubstitutedTags();
				ParseText();
				isResolved = false;
				state = ParseState.Linking;
				return;

			case ParseState.Linking:
				nodes = new List<List<ControlPoint>>();

				for (int i = 0; i < nodeIds.Count; i++)
				{
					List<int> ids = nodeIds[i];
					List<ControlPoint> row = new List<ControlPoint>();

					for (int j = 0; j < ids.Count; j++)
					{
						// The as cast leaves null in the slot when the looked-up entity is not a
						// ControlPoint, so each row keeps the length of its id row.
						ControlPoint point = LookupEntity(ids[j], entities) as ControlPoint;
						row.Add(point);
					}

					nodes.Add(row);
				}

				// With no rows the switch breaks with isResolved false and state still Linking, so
				// the next call retries linking.
				if (nodes.Count > 0)
				{
					isResolved = true;
					state = ParseState.Done;
					return;
				}
				break;

			case ParseState.Done:
				isResolved = true;
				break;

			default:
				return;
		}
	}

	private void ParseText()
	{
		string rest = text;
		int position = rest.IndexOf(prefixTag);
		rest = rest.Remove(0, position);
		rest = rest.Remove(0, prefixTag.Length);
		position = rest.IndexOf(knotTag);

		// A knot tag after some header text selects the full form. Otherwise the record is read as
		// the simple form, which has no knot section.
		if (position > 0)
		{
			string header = rest.Substring(0, position);
			rest = rest.Remove(0, position + knotTag.Length);

			position = rest.IndexOf(sectionTag);
			// The knot section ends at the section tag, or runs to the end when that tag is
			// missing; weightTag is then searched in the same remaining text.
			string knots = position == -1 ? rest : rest.Substring(0, position);

			position = rest.IndexOf(weightTag);
			rest = rest.Remove(0, position + weightTag.Length);
			position = rest.IndexOf(endTag);
			string weightText = position == -1 ? rest : rest.Substring(0, position);

			header = ValueTextHelper.ExtractParenthesized(header);
			knots = ValueTextHelper.ExtractParenthesized(knots);
			weightText = ValueTextHelper.ExtractParenthesized(weightText);

			ParseHeader(header);

			// The read order must stay multiplicities, alternate multiplicities, values, alternate
			// values, then the spec token, because each call consumes its list from the front of
			// knots. AppendKnots writes them in the same order.
			multiplicities = ParseIntList(ref knots);
			altMultiplicities = ParseIntList(ref knots);
			values = ParseDoubleList(ref knots);
			altValues = ParseDoubleList(ref knots);

			string token = string.Empty;
			ValueTextHelper.SplitTopLevelComma(ref knots, ref token);
			knotSpec = token;

			weights = ParseNestedValues(weightText);
		}
		else
		{
			position = rest.IndexOf(simpleTag);
			isSimple = true;

			string header = rest.Substring(0, position);
			rest = rest.Remove(0, position + simpleTag.Length);

			position = rest.IndexOf(weightTag);
			rest = rest.Remove(0, position + weightTag.Length);
			position = rest.IndexOf(endTag);
			string weightText = rest.Substring(0, position);

			header = ValueTextHelper.ExtractParenthesized(header);
			weightText = ValueTextHelper.ExtractParenthesized(weightText);

			ParseHeader(header);

			// The simple form reads no knot data: multiplicities becomes an empty list and the
			// other knot lists are left unchanged.
			multiplicities = new List<int>();

			weights = ParseNestedValues(weightText);
		}
	}

	private void ParseHeader(string header)
	{
		string token = string.Empty;
		int count;

		ValueTextHelper.SplitTopLevelComma(ref header, ref token);
		// TryParse leaves 0 when the token is not an integer, so a bad count becomes 0 rather than
		// throwing.
		int.TryParse(token, out count);
		rowCount = count;

		ValueTextHelper.SplitTopLevelComma(ref header, ref token);
		int.TryParse(token, out count);
		columnCount = count;

		int end = FindListEnd(header);
		nodeIds = ParseNestedIds(header);
		// Removes the text through the character at the id list's end marker and the two
		// characters after it, so the next token is the form name.
		header = header.Remove(0, end + 3);

		ValueTextHelper.SplitTopLevelComma(ref header, ref token);
		formName = token;

		ValueTextHelper.SplitTopLevelComma(ref header, ref token);
		rowsClosed = token == StringResolver.Lookup(966188656);

		ValueTextHelper.SplitTopLevelComma(ref header, ref token);
		columnsClosed = token == StringResolver.Lookup(966188656);

		ValueTextHelper.SplitTopLevelComma(ref header, ref token);
		selfIntersecting = token == StringResolver.Lookup(966188656);
	}

	/// <summary>
	/// Returns the position of the first end marker and tries a second marker when the first is
	/// absent; the result is -1 when neither occurs.
	/// </summary>
	private static int FindListEnd(string text)
	{
		int end = text.IndexOf(StringResolver.Lookup(966184501));

		if (end < 0)
			end = text.IndexOf(StringResolver.Lookup(966205504));

		return end;
	}

	private static List<List<int>> ParseNestedIds(string text)
	{
		int start = text.IndexOf(StringResolver.Lookup(966134208));
		int end = FindListEnd(text);
		// Keeps the text from just after the first opener through the end marker position,
		// inclusive, for the group loop below.
		string list = text.Substring(start + 1, end - start);

		List<List<int>> result = new List<List<int>>();
		string token = string.Empty;

		while (list.Length > 0)
		{
			int open = list.IndexOf(StringResolver.Lookup(966134208));
			int close = list.IndexOf(StringResolver.Lookup(966134232));
			List<int> ids = new List<int>();
			string items = list.Substring(open + 1, close - open - 1);

			while (items.Length > 0)
			{
				ValueTextHelper.SplitTopLevelComma(ref items, ref token);
				token = token.Trim();
				// The first character of each trimmed token is dropped before parsing. A token
				// that still fails to parse is stored as -1, so ids keep their positions.
				token = token.Remove(0, 1);

				int id;
				if (int.TryParse(token, out id))
					ids.Add(id);
				else
					ids.Add(-1);
			}

			result.Add(ids);
			// Removing text through each group's closer moves the next group to the front; the
			// loop ends when the text runs out.
			list = list.Remove(0, close + 1);
		}

		return result;
	}

	private static List<List<double>> ParseNestedValues(string text)
	{
		int start = text.IndexOf(StringResolver.Lookup(966134208));
		int end = FindListEnd(text);
		string list = text.Substring(start + 1, end - start);

		List<List<double>> result = new List<List<double>>();
		string token = string.Empty;

		while (list.Length > 0)
		{
			int open = list.IndexOf(StringResolver.Lookup(966134208));
			int close = list.IndexOf(StringResolver.Lookup(966134232));
			List<double> row = new List<double>();
			string items = list.Substring(open + 1, close - open - 1);

			while (items.Length > 0)
			{
				ValueTextHelper.SplitTopLevelComma(ref items, ref token);
				token = token.Trim();
				row.Add(Utility.DoubleParse(token));
			}

			result.Add(row);
			list = list.Remove(0, close + 1);
		}

		return result;
	}

	private static List<int> ParseIntList(ref string section)
	{
		List<int> result = new List<int>();
		int open = section.IndexOf(StringResolver.Lookup(966134208));
		int close = section.IndexOf(StringResolver.Lookup(966134232));
		string items = section.Substring(open + 1, close - open - 1);
		string token = string.Empty;

		while (items.Length > 0)
		{
			ValueTextHelper.SplitTopLevelComma(ref items, ref token);
			token = token.Trim();

			int value;
			int.TryParse(token, out value);
			result.Add(value);
		}

		// Consumes the list, its closer and the one character after it, so the next parser starts
		// at the following list.
		section = section.Remove(0, close + 2);
		return result;
	}

	private static List<double> ParseDoubleList(ref string section)
	{
		List<double> result = new List<double>();
		int open = section.IndexOf(StringResolver.Lookup(966134208));
		int close = section.IndexOf(StringResolver.Lookup(966134232));
		string items = section.Substring(open + 1, close - open - 1);
		string token = string.Empty;

		while (items.Length > 0)
		{
			ValueTextHelper.SplitTopLevelComma(ref items, ref token);
			token = token.Trim();
			result.Add(Utility.DoubleParse(token));
		}

		section = section.Remove(0, close + 2);
		return result;
	}

	internal int WriteRecord()
	{
		// Size is written from rowCount and columnCount, while the id grid's shape comes from
		// nodes, with every row taken to have nodes[0].Count entries.
		string size = Convert.ToString(rowCount) + StringResolver.Lookup(966162395) + Convert.ToString(columnCount);
		string nodeText = string.Empty;

		List<List<int>> ids = new List<List<int>>();
		int rows = nodes.Count;
		int columns = nodes[0].Count;

		for (int i = 0; i < rows; i++)
		{
			List<int> row = new List<int>();

			for (int j = 0; j < columns; j++)
				row.Add(ControlPoint.Write(nodes[i][j].GetCoordinates()));

			ids.Add(row);
		}

		string idText = string.Empty;
		ValueTextHelper.AppendNestedIntList(ids, ref idText);
		nodeText += idText;

		// The form name and the three flags are written from fixed looked-up strings, not from the
		// parsed formName and flag fields.
		string form = StringResolver.Lookup(966207301);
		string flag1 = StringResolver.Lookup(966188646);
		string flag2 = StringResolver.Lookup(966188646);
		string flag3 = StringResolver.Lookup(966188646);

		string body;
		string record = string.Empty;
		int recordId;

		if (!isSimple)
		{
			string knotText = string.Empty;
			AppendKnots(ref knotText);
			string weightText = string.Empty;
			AppendWeights(ref weightText);
			recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966205530), ref record);
			body = string.Format(StringResolver.Lookup(966205475), new object[] { size, nodeText, form, flag1, flag2, flag3, knotText, weightText });
		}
		else
		{
			string weightText = string.Empty;
			AppendWeights(ref weightText);
			recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966205530), ref record);
			body = string.Format(StringResolver.Lookup(966206354), new object[] { size, nodeText, form, flag1, flag2, flag3, weightText });
		}

		// DefaultText is appended after the formatted body, and the finished record goes out as
		// one line. The id from BeginRecord is returned.
		body += ValueTextHelper.DefaultText;
		record += body;
		ModelExporter.GetOutput().WriteLine(record);

		return recordId;
	}

	private void AppendKnots(ref string text)
	{
		List<KnotEntry> knots = new List<KnotEntry>();
		// CollectKnots turns the expanded list back into entries carrying a value and its
		// multiplicity, which are split into parallel count and value lists.
		CollectKnots(GetExpandedValues(), ref knots);

		List<int> counts = new List<int>();
		List<double> knotValues = new List<double>();
		foreach (KnotEntry knot in knots)
		{
			knotValues.Add(knot.Value);
			counts.Add(knot.Multiplicity);
		}

		string countText = string.Empty;
		ValueTextHelper.AppendIntList(counts, ref countText);
		countText += ValueTextHelper.Separator;
		text = text + countText;

		List<KnotEntry> altKnots = new List<KnotEntry>();
		CollectKnots(GetAltExpandedValues(), ref altKnots);

		List<int> altCounts = new List<int>();
		List<double> altKnotValues = new List<double>();
		foreach (KnotEntry knot in altKnots)
		{
			altKnotValues.Add(knot.Value);
			altCounts.Add(knot.Multiplicity);
		}

		string altCountText = string.Empty;
		ValueTextHelper.AppendIntList(altCounts, ref altCountText);
		altCountText += ValueTextHelper.Separator;
		text = text + altCountText;

		string valueText = string.Empty;
		ValueTextHelper.AppendDoubleList(knotValues, ref valueText);
		valueText += ValueTextHelper.Separator;
		text = text + valueText;

		string altValueText = string.Empty;
		ValueTextHelper.AppendDoubleList(altKnotValues, ref altValueText);
		text = text + altValueText;
		// Separators go between the four lists but not after the last one, which is followed by a
		// closing string instead.
		text = text + StringResolver.Lookup(966205715);
	}

	private void LoadNodes(List<List<ControlPoint>> points)
	{
		weights = new List<List<double>>();
		nodes = new List<List<ControlPoint>>();

		for (int i = 0; i < points.Count; i++)
		{
			List<ControlPoint> source = points[i];
			List<double> rowWeights = new List<double>();
			List<ControlPoint> row = new List<ControlPoint>();

			for (int j = 0; j < source.Count; j++)
			{
				row.Add(source[j]);
				// Index 3 of each point's coordinates is taken as its weight; the rows hold the
				// same point references as the input.
				rowWeights.Add(source[j].GetCoordinates()[3]);
			}

			nodes.Add(row);
			GetWeights().Add(rowWeights);
		}
	}

	private void AppendWeights(ref string text)
	{
		string result = string.Empty;
		int count = 0;

		foreach (List<double> row in weights)
		{
			count++;
			List<double> rowCopy = new List<double>(row);

			string rowText = string.Empty;
			ValueTextHelper.AppendDoubleList(rowCopy, ref rowText);

			// A separator follows every row except the last: with 3 rows, count reaches 1 and 2
			// below weights.Count but not 3.
			if (weights.Count > count)
				rowText += ValueTextHelper.Separator;

			result += rowText;
		}

		text = text + result;
	}

	#endregion
}
