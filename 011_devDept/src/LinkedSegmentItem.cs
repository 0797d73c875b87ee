/*
 * Parses a text record that names two other elements by id, links it to those elements through the
 * shared id dictionary, and writes the start element plus two further entities through a
 * StepExporter. Reset works as a state machine on Kind. From Unparsed it parses startId and endId
 * out of Text and moves to Parsed. From Parsed it looks both ids up and moves to Resolved only
 * once both are found. From Resolved it just sets Visited. The constructor calls Reset once, so
 * calling Reset again after all elements exist is what fills StartTarget and EndTarget.
 * ComputeValue reads only StartTarget.
 */
using System;
using System.Collections.Generic;

internal sealed class LinkedSegmentItem : Element2
{
	/// <summary>
	/// Stays -1 when no id could be parsed, and Element2.Find is then given -1.
	/// </summary>
	private int startId;

	private int endId;

	internal Element2 StartTarget;

	internal Element2 EndTarget;

	internal LinkedSegmentItem(int id, string type, string text, Dictionary<int, Element2> elements, ref int index, bool resolve) : base(id, type, text, elements, ref index, resolve)
	{
		this.endId = -1;
		this.startId = -1;
		this.StartTarget = null;
		this.EndTarget = null;
		this.Reset(elements, resolve);
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool resolve)
	{
		// Cleared first, so Visited ends true only when the element is, or just became, Resolved.
		this.Visited = false;
		ParseState2 state = this.Kind;
		if (state != ParseState2.Unparsed)
		{
			if (state != ParseState2.Parsed)
			{
				if (state != ParseState2.Resolved)
				{
					return;
				}
				this.Visited = true;
			}
			else
			{
				this.StartTarget = Element2.Find(this.startId, elements);
				this.EndTarget = Element2.Find(this.endId, elements);
				// If either lookup fails, Kind stays Parsed and a later Reset call retries both
				// lookups.
				if (this.EndTarget != null && this.StartTarget != null)
				{
					this.Visited = true;
					this.Kind = ParseState2.Resolved;
					return;
				}
			}
		}
		else
		{
			string text = this.Text;
			int open = text.IndexOf(StringResources.GetString(923163388));
			int close = text.IndexOf(StringResources.GetString(923163380));
			// Takes the text between the two markers. If the closing marker is absent, close is
			// -1, the length is negative and Substring throws ArgumentOutOfRangeException.
			string inner = text.Substring(open + 1, close - open - 1);
			string token = string.Empty;
			int parsed = -1;
			// The loop relies on SplitTopLevelComma shortening inner on each pass. Each item
			// overwrites startId, so only the last item of the list is kept: for items "#5, #9",
			// startId ends as 9. Remove(0, 1) drops the first character of each trimmed item
			// before int.TryParse.
			while (inner.Length > 0)
			{
				StepValueHelper.SplitTopLevelComma(ref inner, ref token);
				token = token.Trim();
				token = token.Remove(0, 1);
				if (int.TryParse(token, out parsed))
				{
					this.startId = parsed;
				}
				else
				{
					this.startId = -1;
				}
			}
			// Drops the bracketed list, skips past the next marker, and takes the first top-level
			// item there as the end id, parsed the same way.
			text = text.Remove(0, close + 1);
			int next = text.IndexOf(StringResources.GetString(923167762));
			text = text.Remove(0, next + 1);
			text = text.Trim();
			string endToken = string.Empty;
			StepValueHelper.SplitTopLevelComma(ref text, ref endToken);
			endToken = endToken.Trim();
			endToken = endToken.Remove(0, 1);
			if (int.TryParse(endToken, out parsed))
			{
				this.endId = parsed;
			}
			else
			{
				this.endId = -1;
			}
			this.Visited = false;
			this.Kind = ParseState2.Parsed;
		}
	}

	internal int ComputeValue(StepExporter exporter)
	{
		// Stays -1, and is written as such, when StartTarget is null or matches none of the types
		// below. The first type test that matches wins.
		int value = -1;
		if (this.StartTarget is SpectralSeries)
		{
			value = (this.StartTarget as SpectralSeries).WriteEntry(exporter);
		}
		else if (this.StartTarget is WeightedGroupRecord)
		{
			value = (this.StartTarget as WeightedGroupRecord).WriteRecord(exporter);
		}
		else if (this.StartTarget is CurveRecord)
		{
			value = (this.StartTarget as CurveRecord).WriteRecord(exporter);
		}
		else if (this.StartTarget is StepParsedEntity)
		{
			value = (this.StartTarget as StepParsedEntity).WriteValue(exporter);
		}
		else if (this.StartTarget is SectionReference)
		{
			value = (this.StartTarget as SectionReference).PrintValue(exporter);
		}
		else if (this.StartTarget is PatchData)
		{
			value = (this.StartTarget as PatchData).WriteSurface(exporter);
		}
		else if (this.StartTarget is BeamElement)
		{
			value = (this.StartTarget as BeamElement).WriteEntity(exporter);
		}
		else if (this.StartTarget is PointLoad)
		{
			value = (this.StartTarget as PointLoad).EvaluateAndLog(exporter);
		}
		else if (this.StartTarget is IndexedTermBinding)
		{
			value = (this.StartTarget as IndexedTermBinding).ResolveAndReport(exporter);
		}
		else if (this.StartTarget is DimensionRecord)
		{
			value = (this.StartTarget as DimensionRecord).Report(exporter);
		}
		else if (this.StartTarget is ArrayCell)
		{
			value = (this.StartTarget as ArrayCell).WriteDimension(exporter);
		}
		else if (this.StartTarget is DirectionEntity)
		{
			value = (this.StartTarget as DirectionEntity).WriteEntry(exporter);
		}
		else if (this.StartTarget is GeometryRecord)
		{
			value = (this.StartTarget as GeometryRecord).WriteRecord(exporter);
		}
		else if (this.StartTarget is FaceEntity)
		{
			value = (this.StartTarget as FaceEntity).WriteEntry(exporter);
		}
		else if (this.StartTarget is FunctionCell)
		{
			value = (this.StartTarget as FunctionCell).Export(exporter, false);
		}
		else if (this.StartTarget is PercentCell)
		{
			value = (this.StartTarget as PercentCell).WriteStep(exporter);
		}
		else if (this.StartTarget is ParsedCurveElement)
		{
			value = (this.StartTarget as ParsedCurveElement).WriteDescription(exporter);
		}
		// The first entity is written first so that its id, entity, exists before the second line
		// refers to it. The second line appends value and that id. The method returns the id of
		// the second entity, not value.
		string line = string.Empty;
		int entity = exporter.WriteEntity(StringResources.GetString(923145462), ref line);
		System.IO.StreamWriter writer = exporter.GetWriter();
		writer.WriteLine(line);
		string closing = string.Empty;
		int result = exporter.WriteEntity(StringResources.GetString(923145345), ref closing);
		string tail = string.Format(StringResources.GetString(923145307), value, entity);
		closing += tail;
		writer.WriteLine(closing);
		return result;
	}
}
