/*
 * A parsed record that links a source record to a RelationItem by index. ClearDirty moves it one
 * state per call: from text, to parsed indices, to resolved references. WriteEntry writes the
 * source, then the target, then this record's own line.
 */
using System.Collections.Generic;

internal sealed class Binding : ParsedRecord
{
	private int sourceIndex;

	private int targetIndex;

	internal ParsedRecord source;

	internal RelationItem target;

	internal Binding(int index, string line, string text, Dictionary<int, ParsedRecord> records, ref int cursor, bool resolveNow)
		: base(index, line, text, records, ref cursor, resolveNow)
	{
		sourceIndex = -1;
		targetIndex = -1;
		source = null;
		target = null;
		ClearDirty(records, resolveNow);
	}

	public Binding(RangeNode range, RelationItem relation)
	{
		source = range.Record;
		target = relation;
	}

	/// <summary>
	/// Unparsed: each of the first two tokens loses its first character and the rest is parsed as
	/// an integer. A failed parse gives -1, and a token such as X12 yields 12. Parsed: both indices
	/// are looked up. The record becomes Resolved, with IsDirty set, only when both exist and the
	/// target is a RelationItem. Resolved: only IsDirty is set.
	/// </summary>
	internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool resolveNow)
	{
		IsDirty = false;
		switch (Kind)
		{
		case ParseState.Unparsed:
		{
			string text = Expression;
			string token = string.Empty;
			TextScanner.NextToken(ref text, ref token);
			token = token.Trim();
			token = token.Remove(0, 1);
			if (int.TryParse(token, out var result))
			{
				sourceIndex = result;
			}
			else
			{
				sourceIndex = -1;
			}
			TextScanner.NextToken(ref text, ref token);
			token = token.Trim();
			token = token.Remove(0, 1);
			if (int.TryParse(token, out result))
			{
				targetIndex = result;
			}
			else
			{
				targetIndex = -1;
			}
			IsDirty = false;
			Kind = ParseState.Parsed;
			break;
		}
		case ParseState.Parsed:
		{
			source = FindByIndex(sourceIndex, records);
			target = FindByIndex(targetIndex, records) as RelationItem;
			if (source != null && target != null)
			{
				IsDirty = true;
				Kind = ParseState.Resolved;
			}
			break;
		}
		case ParseState.Resolved:
			IsDirty = true;
			break;
		}
	}

	/// <summary>
	/// Writes the source through the Describe method of the first type it matches, keeping -1 when
	/// none matches. Then it writes the target's report and formats both returned numbers into this
	/// record's line. The return value is the number that WriteEntity gave this record.
	/// </summary>
	internal int WriteEntry(StepExporter session)
	{
		int num = -1;
		if (source is DirectionRecord)
		{
			num = (source as DirectionRecord).Describe(session);
		}
		else if (source is PointRecord)
		{
			num = (source as PointRecord).Describe(session);
		}
		else if (source is SplineSegment)
		{
			num = (source as SplineSegment).Describe(session);
		}
		else if (source is LineRecord)
		{
			num = (source as LineRecord).Describe(session);
		}
		else if (source is CurveRecord)
		{
			num = (source as CurveRecord).Describe(session);
		}
		else if (source is PlacementRecord)
		{
			num = (source as PlacementRecord).Describe(session);
		}
		else if (source is VectorRecord)
		{
			num = (source as VectorRecord).Describe(session);
		}
		int num2 = target.WriteReport(session);
		string text = string.Empty;
		int num3 = session.WriteEntity(StringLookup.GetString(1159832363), ref text);
		string arg = string.Format(StringLookup.GetString(1159746374), num, num2);
		text += arg;
		session.GetWriter().WriteLine(text);
		return num3;
	}

	/// <summary>
	/// Stores a new copy of the first three components, so vector needs at least three elements.
	/// </summary>
	internal void SetVector(double[] vector, string text)
	{
		hasValues = true;
		values = new double[3];
		values[0] = vector[0];
		values[1] = vector[1];
		values[2] = vector[2];
		valueText = text;
	}
}
