/*
 * Represents a rational curve that is parsed from a text record, resolved against a registry and
 * written back out. When built from text, each Resolve call advances Kind by one stage. Unparsed
 * splits the body into a count, point ids, knots and weights, or into a reference form holding
 * node ids. Parsed looks those ids up in the registry. Resolved only sets IsActive. Knots are kept
 * compressed as distinct values with a parallel list of multiplicities. ExpandKnots undoes this,
 * while SetKnots and AppendKnots compress through BuildRuns. WriteSection turns the stored data
 * into GeometryExporter lines in one of three record layouts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using devDept.Geometry;

internal sealed class NurbsCurve2 : CachedNode
{
	/// <summary>
	/// Resolve sets Standard when the knots token is present and Alternate when only the alternate
	/// token is. The reference form leaves the kind untouched.
	/// </summary>
	internal enum CurveKind
	{
		Undefined,
		Standard,
		Alternate
	}

	private CurveKind kind;

	private string text;

	private int count;

	/// <summary>
	/// Holds distinct knot values, each paired by index with multiplicities.
	/// </summary>
	private List<double> knots;

	private List<CoordinateSet> points;

	/// <summary>
	/// Holds one weight per control point. The Parsed stage resolves only when this count equals
	/// the number of points.
	/// </summary>
	internal List<double> Weights;

	/// <summary>
	/// Holds registry ids read from the point list, with -1 for fields that do not parse. When
	/// null, the Parsed stage takes the reference path.
	/// </summary>
	private List<int> pointIds;

	private List<int> multiplicities;

	private string trailer;

	private bool isAlternate;

	/// <summary>
	/// Set by the reference form of the text. WriteSection then writes the reference record instead
	/// of knots and weights.
	/// </summary>
	private bool isReference;

	/// <summary>
	/// SingleIndex and Indices are the ids read by the reference form. SingleReference and
	/// References hold the nodes they resolve to.
	/// </summary>
	internal int SingleIndex;

	internal CachedNode SingleReference;

	internal List<int> Indices;

	internal List<CachedNode> References;

	/// <summary>
	/// These are the default tokens. SelectTokens may replace all six before parsing.
	/// </summary>
	private string headerToken = StringTable.plg(-908885714);

	private string fallbackToken = StringTable.plg(-908882428);

	private string knotsToken = StringTable.plg(-908872609);

	private string weightsToken = StringTable.plg(-908885733);

	private string endToken = StringTable.plg(-908885639);

	private string alternateToken = StringTable.plg(-908881967);

	internal NurbsCurve2()
	{
	}

	/// <summary>
	/// Example: control points (0,0,0,1) and (2,0,0,0.5) give coordinates built from their values
	/// and weights [1, 0.5], taken from component 3. knots arrives expanded, for instance
	/// [0,0,1,1], and is stored as knots [0,1] with multiplicities [2,2].
	/// </summary>
	public NurbsCurve2(int count, List<double> knots, List<QuadValue> controlPoints)
	{
		this.count = count;
		points = new List<CoordinateSet>();
		foreach (QuadValue controlPoint in controlPoints)
		{
			points.Add(new CoordinateSet(controlPoint.GetValues()));
			SetWeights(controlPoints);
		}
		SetKnots(knots);
	}

	/// <summary>
	/// All parsed state is cleared to null or -1, then Resolve runs once. Later calls move the
	/// instance through the remaining stages.
	/// </summary>
	internal NurbsCurve2(int id, string body, Hashtable registry)
		: base(id, StringTable.plg(-908872074), body, registry)
	{
		count = -1;
		pointIds = null;
		multiplicities = null;
		knots = null;
		points = null;
		Weights = null;
		isAlternate = false;
		isReference = false;
		Resolve();
	}

	internal CurveKind GetKind()
	{
		return kind;
	}

	internal void SetKind(CurveKind value)
	{
		kind = value;
	}

	public bool IsAlternate()
	{
		return isAlternate;
	}

	public string GetText()
	{
		return text;
	}

	public void SetText(string value)
	{
		text = value;
	}

	internal List<CoordinateSet> GetPoints()
	{
		return points;
	}

	/// <summary>
	/// Example: knots [0,1] with multiplicities [3,2] expands to [0,0,0,1,1]. A multiplicity of 0
	/// or less drops that knot. multiplicities must be at least as long as knots.
	/// </summary>
	internal List<double> ExpandKnots()
	{
		List<double> list = new List<double>();
		for (int i = 0; i < knots.Count; i++)
		{
			double knot = knots[i];
			int multiplicity = multiplicities[i];
			for (int repeat = 1; repeat <= multiplicity; repeat++)
			{
				list.Add(knot);
			}
		}
		return list;
	}

	internal int GetCount()
	{
		return count;
	}

	/// <summary>
	/// Only switches to the second token set when the thread flag is on and never restores the
	/// defaults, so an instance that has switched keeps the second set.
	/// </summary>
	private void SelectTokens()
	{
		if (ArgumentText.GetThreadFlag())
		{
			headerToken = StringTable.plg(-908885661);
			fallbackToken = StringTable.plg(-908885673);
			knotsToken = StringTable.plg(-908885692);
			weightsToken = StringTable.plg(-908885576);
			endToken = StringTable.plg(-908885581);
			alternateToken = StringTable.plg(-908885600);
		}
	}

	/// <summary>
	/// IsActive is cleared on every call and set again only when the Resolved state is reached or
	/// already holds.
	/// </summary>
	internal override void Resolve()
	{
		int position;
		int open;
		int close;
		string body;
		string token;
		string list;
		string field;
		int parsed = -1;
		IsActive = false;
		switch (Kind)
		{
		default:
			return;
		case ParseState2.Unparsed:
			SelectTokens();
			body = Body;
			token = headerToken;
			// If the header token is found, everything up to and including it is cut. Otherwise
			// the text before the fallback token is cut and the token itself is kept.
			position = body.IndexOf(token);
			if (position != -1)
			{
				body = body.Remove(0, position);
				body = body.Remove(0, token.Length);
			}
			else
			{
				token = fallbackToken;
				position = body.IndexOf(token);
				body = body.Remove(0, position);
			}
			token = knotsToken;
			if (body.Contains(token))
			{
				SetKind(CurveKind.Standard);
				position = body.IndexOf(token);
				// A position of 0 means there is no header text before the knots token. Kind then
				// stays Unparsed.
				if (position <= 0)
				{
					break;
				}
				string header = body.Substring(0, position);
				body = body.Remove(0, position + token.Length);
				token = StringTable.plg(-908885611);
				position = body.IndexOf(token);
				string knotPart = body.Substring(0, position);
				token = weightsToken;
				position = body.IndexOf(token);
				body = body.Remove(0, position + token.Length);
				position = body.IndexOf(endToken);
				string weightPart = ((position != -1) ? body.Substring(0, position) : body);
				header = ArgumentText.ExtractParenthesized(header);
				knotPart = ArgumentText.ExtractParenthesized(knotPart);
				weightPart = ArgumentText.ExtractParenthesized(weightPart);
				string first = string.Empty;
				// The first field of the header is the count. TryParse leaves 0 when it fails.
				ArgumentText.SplitFirstField(ref header, ref first);
				int.TryParse(first, out int value);
				count = value;
				open = header.IndexOf(StringTable.plg(-908939393));
				close = header.IndexOf(StringTable.plg(-908939401));
				pointIds = new List<int>();
				// The point ids are the fields between the first open delimiter and the first
				// close delimiter. Each field loses one leading character before it is parsed as
				// an int.
				list = header.Substring(open + 1, close - open - 1);
				field = string.Empty;
				while (list.Length > 0)
				{
					ArgumentText.SplitFirstField(ref list, ref field);
					field = field.Trim();
					field = field.Remove(0, 1);
					int pointId;
					if (int.TryParse(field, out parsed))
					{
						pointId = parsed;
					}
					else
					{
						pointId = -1;
					}
					pointIds.Add(pointId);
				}
				header = header.Remove(0, close + 1);
				// Three more header fields are consumed and discarded, which leaves the header at
				// the data that follows them.
				ArgumentText.SplitFirstField(ref header, ref first);
				ArgumentText.SplitFirstField(ref header, ref first);
				ArgumentText.SplitFirstField(ref header, ref first);
				multiplicities = new List<int>();
				open = knotPart.IndexOf(StringTable.plg(-908939393));
				close = knotPart.IndexOf(StringTable.plg(-908939401));
				list = knotPart.Substring(open + 1, close - open - 1);
				while (list.Length > 0)
				{
					ArgumentText.SplitFirstField(ref list, ref field);
					field = field.Trim();
					// A multiplicity that does not parse is stored as 0, because TryParse sets its
					// out value to 0 on failure.
					int.TryParse(field, out parsed);
					multiplicities.Add(parsed);
				}
				knotPart = knotPart.Remove(0, close + 1);
				knots = new List<double>();
				open = knotPart.IndexOf(StringTable.plg(-908939393));
				close = knotPart.IndexOf(StringTable.plg(-908939401));
				list = knotPart.Substring(open + 1, close - open - 1);
				while (list.Length > 0)
				{
					ArgumentText.SplitFirstField(ref list, ref field);
					field = field.Trim();
					double knot = Utility.DoubleParse(field);
					knots.Add(knot);
				}
				// The knot section holds two delimited lists, multiplicities first and then
				// values. Text from the next delimiter onward is kept in trailer.
				knotPart = knotPart.Remove(0, close + 1);
				open = knotPart.IndexOf(StringTable.plg(-908939513));
				list = knotPart.Substring(open);
				trailer = list;
				Weights = new List<double>();
				open = weightPart.IndexOf(StringTable.plg(-908939393));
				close = weightPart.IndexOf(StringTable.plg(-908939401));
				list = weightPart.Substring(open + 1, close - open - 1);
				while (list.Length > 0)
				{
					ArgumentText.SplitFirstField(ref list, ref field);
					field = field.Trim();
					double weight = Utility.DoubleParse(field);
					Weights.Add(weight);
				}
				// Moves Kind to Parsed. The next Resolve call resolves the ids against the
				// registry.
				IsActive = false;
				Kind = ParseState2.Parsed;
				break;
			}
			// The alternate form has no knot section: it holds only the count, point ids and
			// weights. Weights here are parsed with the invariant culture, and one that fails to
			// parse becomes 0.
			token = alternateToken;
			if (body.Contains(token))
			{
				isAlternate = true;
				SetKind(CurveKind.Alternate);
				token = StringTable.plg(-908885611);
				position = body.IndexOf(token);
				if (position <= 0)
				{
					break;
				}
				string header = body.Substring(0, position);
				body = body.Remove(0, position + token.Length);
				token = alternateToken;
				position = body.IndexOf(token);
				body.Substring(0, position);
				token = weightsToken;
				position = body.IndexOf(token);
				body.Substring(0, position);
				body = body.Remove(0, position + token.Length);
				position = body.IndexOf(endToken);
				string weightPart = ((position != -1) ? body.Substring(0, position) : body);
				header = ArgumentText.ExtractParenthesized(header);
				weightPart = ArgumentText.ExtractParenthesized(weightPart);
				string number = string.Empty;
				ArgumentText.SplitFirstField(ref header, ref number);
				int.TryParse(number, out var result);
				count = result;
				open = header.IndexOf(StringTable.plg(-908939393));
				close = header.IndexOf(StringTable.plg(-908939401));
				pointIds = new List<int>();
				list = header.Substring(open + 1, close - open - 1);
				field = string.Empty;
				while (list.Length > 0)
				{
					ArgumentText.SplitFirstField(ref list, ref field);
					field = field.Trim();
					field = field.Remove(0, 1);
					int pointId;
					if (int.TryParse(field, out parsed))
					{
						pointId = parsed;
					}
					else
					{
						pointId = -1;
					}
					pointIds.Add(pointId);
				}
				header = header.Remove(0, close + 1);
				ArgumentText.SplitFirstField(ref header, ref number);
				ArgumentText.SplitFirstField(ref header, ref number);
				ArgumentText.SplitFirstField(ref header, ref number);
				Weights = new List<double>();
				open = weightPart.IndexOf(StringTable.plg(-908939393));
				close = weightPart.IndexOf(StringTable.plg(-908939401));
				list = weightPart.Substring(open + 1, close - open - 1);
				while (list.Length > 0)
				{
					ArgumentText.SplitFirstField(ref list, ref field);
					field = field.Trim();
					double.TryParse(field, NumberStyles.Float, CultureInfo.InvariantCulture, out var weight);
					Weights.Add(weight);
				}
				IsActive = false;
				Kind = ParseState2.Parsed;
				break;
			}
			// The reference form reads its first field as one id, after an open delimiter and a
			// single prefix character. The following delimited list supplies Indices, parsed the
			// same way as point ids.
			token = fallbackToken;
			if (body.Contains(token))
			{
				isReference = true;
				string first = string.Empty;
				ArgumentText.SplitFirstField(ref body, ref first);
				position = first.IndexOf(StringTable.plg(-908939393));
				first = first.Remove(0, position + 1);
				first = first.Trim();
				first = first.Remove(0, 1);
				int.TryParse(first, out var index);
				SingleIndex = index;
				open = body.IndexOf(StringTable.plg(-908939393));
				close = body.IndexOf(StringTable.plg(-908939401));
				Indices = new List<int>();
				list = body.Substring(open + 1, close - open - 1);
				field = string.Empty;
				while (list.Length > 0)
				{
					ArgumentText.SplitFirstField(ref list, ref field);
					field = field.Trim();
					field = field.Remove(0, 1);
					int referenceId;
					if (int.TryParse(field, out parsed))
					{
						referenceId = parsed;
					}
					else
					{
						referenceId = -1;
					}
					Indices.Add(referenceId);
				}
				IsActive = false;
				Kind = ParseState2.Parsed;
			}
			// A body containing none of the three tokens leaves Kind Unparsed.
			break;
		case ParseState2.Parsed:
			// Ids that resolve to something other than a CoordinateSet add null entries. With no
			// points or a weight count that does not match, Kind stays Parsed, so a later call
			// retries.
			points = new List<CoordinateSet>();
			if (pointIds != null)
			{
				for (int i = 0; i < pointIds.Count; i++)
				{
					int pointId = pointIds[i];
					CoordinateSet point = FindById(pointId, Registry) as CoordinateSet;
					points.Add(point);
				}
				if (points.Count > 0 && Weights.Count == points.Count)
				{
					IsActive = true;
					Kind = ParseState2.Resolved;
				}
				break;
			}
			// The reference path becomes Resolved once SingleReference is found and at least one
			// Indices entry has been looked up. An empty Indices list keeps it Parsed.
			SingleReference = FindById(SingleIndex, Registry);
			References = new List<CachedNode>();
			for (int i = 0; i < Indices.Count; i++)
			{
				int referenceId = Indices[i];
				CachedNode reference = FindById(referenceId, Registry);
				References.Add(reference);
				if (SingleReference != null && References != null)
				{
					IsActive = true;
					Kind = ParseState2.Resolved;
				}
			}
			break;
		case ParseState2.Resolved:
			IsActive = true;
			break;
		}
	}

	/// <summary>
	/// BuildRuns turns the expanded list into pairs. The rbf of each pair goes into knots and the
	/// rbg into multiplicities, in the same order.
	/// </summary>
	private void SetKnots(List<double> expandedKnots)
	{
		List<int> list;
		List<double> list2;
		List<RatioIndexPair> runs = new List<RatioIndexPair>();
		BuildRuns(expandedKnots, ref runs);
		list = new List<int>();
		list2 = new List<double>();
		foreach (RatioIndexPair item in runs)
		{
			list2.Add(item.rbf);
			list.Add(item.rbg);
		}
		knots = list2;
		multiplicities = list;
	}

	/// <summary>
	/// Multiplies the first three coordinates of each point by its weight, in place. For example,
	/// (1,2,0) with weight 0.5 becomes (0.5,1,0). Nothing changes when the counts differ, and
	/// calling it again scales the points again.
	/// </summary>
	private void ApplyWeights()
	{
		int pointCount = points.Count;
		int weightCount = Weights.Count;
		if (pointCount != weightCount)
		{
			return;
		}
		for (int i = 0; i < pointCount; i++)
		{
			CoordinateSet point = points[i];
			double weight = Weights[i];
			point.pra()[0] *= weight;
			point.pra()[1] *= weight;
			point.pra()[2] *= weight;
		}
	}

	/// <summary>
	/// Returns the id that GeometryExporter.WriteLabel assigns to the main line. The record body is
	/// chosen in this order: reference form, standard form with knots and weights, or alternate
	/// form with weights only.
	/// </summary>
	internal int WriteSection()
	{
		string record;
		string secondField;
		string thirdField;
		string line;
		string referenceText;
		string countText = Convert.ToString(count);
		string pointText = string.Empty;
		AppendPointIds(ref pointText);
		string curveForm = StringTable.plg(-908885623);
		secondField = string.Empty;
		secondField = StringTable.plg(-908953442);
		thirdField = string.Empty;
		thirdField = StringTable.plg(-908953442);
		line = string.Empty;
		int id = GeometryExporter.WriteLabel(StringTable.plg(-908885515), ref line);
		record = string.Empty;
		if (!IsAlternate())
		{
			if (isReference)
			{
				int referenceId = -1;
				referenceText = string.Empty;
				// referenceId stays -1 unless SingleReference is a DimensionConstraint. References
				// that are not ParsedEntry instances are left out of the id list.
				if (SingleReference is DimensionConstraint constraint)
				{
					referenceId = constraint.Emit();
				}
				List<int> traceIds = new List<int>();
				foreach (CachedNode reference in References)
				{
					if (reference is ParsedEntry entry)
					{
						int traceId = entry.WriteTrace();
						traceIds.Add(traceId);
					}
				}
				string idText = string.Empty;
				ArgumentText.AppendPrefixedInts(traceIds, ref idText);
				string formatted = string.Format(StringTable.plg(-908885540), referenceId, idText);
				referenceText = referenceText + StringTable.plg(-908885568) + formatted;
				record += referenceText;
			}
			else
			{
				string weightText = string.Empty;
				AppendWeights(ref weightText);
				string knotText = string.Empty;
				AppendKnots(ref knotText);
				record = string.Format(StringTable.plg(-908885907), countText, pointText, curveForm, secondField, thirdField, knotText, weightText);
			}
		}
		else
		{
			string weightText = string.Empty;
			AppendWeights(ref weightText);
			record = string.Format(StringTable.plg(-908885810), countText, pointText, curveForm, secondField, thirdField, weightText);
		}
		record += StringTable.plg(-908979082);
		line += record;
		TextWriter writer = GeometryExporter.GetWriter();
		writer.WriteLine(line);
		// The link record is written first, because its id is embedded in the line written next.
		if (IsInitialized)
		{
			int rounded = NumberRounder.oao(Coordinates);
			int linkId = WriteLinkRecord(ref rounded, ref id);
			string linkLine = string.Empty;
			record = string.Empty;
			GeometryExporter.WriteLabel(StringTable.plg(-908884042), ref linkLine);
			record = string.Format(StringTable.plg(-908883977), linkId, -1);
			linkLine += record;
			linkLine += StringTable.plg(-908979082);
			writer.WriteLine(linkLine);
		}
		return id;
	}

	/// <summary>
	/// Returns 0 without writing when GeometryExporter has no writer. Otherwise it returns the
	/// label id of the line it wrote.
	/// </summary>
	private int WriteLinkRecord(ref int first, ref int second)
	{
		StreamWriter writer = GeometryExporter.GetWriter();
		if (writer == null)
		{
			return 0;
		}
		string record = string.Empty;
		string line = string.Empty;
		int result = GeometryExporter.WriteLabel(StringTable.plg(-908883993), ref line);
		record = string.Format(StringTable.plg(-908884019), first, second);
		line += record;
		line += StringTable.plg(-908979082);
		writer.WriteLine(line);
		return result;
	}

	/// <summary>
	/// Turns each point's coordinate array into an int through CoordinateSet.prc. Every point must
	/// be non-null.
	/// </summary>
	private void AppendPointIds(ref string output)
	{
		List<int> list = new List<int>();
		int pointCount = points.Count;
		for (int i = 0; i < pointCount; i++)
		{
			int item = CoordinateSet.prc(points[i].pra());
			list.Add(item);
		}
		string text = string.Empty;
		ArgumentText.AppendPrefixedInts(list, ref text);
		output += text;
	}

	/// <summary>
	/// Re-expands and then recompresses the knots, so equal neighbouring values are merged before
	/// writing. Example: knots [0,0,1] with multiplicities [2,1,2] are written as multiplicities
	/// 3,2 followed by values 0,1.
	/// </summary>
	private void AppendKnots(ref string output)
	{
		List<int> list;
		List<double> list2;
		List<double> expanded = ExpandKnots();
		List<RatioIndexPair> runs = new List<RatioIndexPair>();
		BuildRuns(expanded, ref runs);
		list = new List<int>();
		list2 = new List<double>();
		foreach (RatioIndexPair item in runs)
		{
			list2.Add(item.rbf);
			list.Add(item.rbg);
		}
		string text = string.Empty;
		ArgumentText.AppendInts(list, ref text);
		output += text;
		text = string.Empty;
		ArgumentText.AppendDoubles(list2, ref text);
		output = output + StringTable.plg(-908930337) + text;
		output += StringTable.plg(-908884417);
	}

	private void AppendWeights(ref string output)
	{
		List<double> list = new List<double>();
		foreach (double item in Weights)
		{
			list.Add(item);
		}
		string text = string.Empty;
		ArgumentText.AppendDoubles(list, ref text);
		output += text;
	}

	/// <summary>
	/// Takes component 3 of each control point as its weight, giving one weight per point in the
	/// same order.
	/// </summary>
	private void SetWeights(List<QuadValue> controlPoints)
	{
		Weights = new List<double>();
		for (int i = 0; i < controlPoints.Count; i++)
		{
			double item = controlPoints[i].GetValues()[3];
			Weights.Add(item);
		}
	}
}
