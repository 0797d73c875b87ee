/*
 * Models a call-style element whose text names a head element and a bracketed list of argument
 * elements by numeric index into a shared element dictionary. Each call to Reset advances it one
 * stage. An Unparsed element splits its text into headIndex and argumentIndices. A Parsed element
 * looks those indices up with Element2.Find to fill target and arguments. EvaluateAndLog writes
 * the recognized arguments and the target through the exporter, then writes its own line, which
 * refers to their returned ids.
 */
using System.Collections.Generic;

internal sealed class FunctionCall : Element2
{
	/// <summary>
	/// Index of the called element. If the head token does not parse, this is 0, because
	/// int.TryParse writes 0 on failure.
	/// </summary>
	internal int headIndex;

	internal Element2 target;

	/// <summary>
	/// Holds one entry per item in the argument list, in text order. An item that does not parse as
	/// an integer is stored as -1.
	/// </summary>
	internal List<int> argumentIndices;

	internal List<Element2> arguments;

	internal FunctionCall(int id, string text, Dictionary<int, Element2> elements, ref int position, bool resolve)
		: base(id, StringResources.GetString(923171172), text, elements, ref position, resolve)
	{
		headIndex = -1;
		target = null;
		argumentIndices = null;
		arguments = null;
		// Reset then does the work for whatever stage Kind is in, starting with no parsed or
		// resolved data.
		Reset(elements, resolve);
	}

	/// <summary>
	/// Builds a call that already has its target and arguments. The items are copied into a new
	/// list, so later changes to the caller's list do not change arguments. headIndex and
	/// argumentIndices keep their default values.
	/// </summary>
	internal FunctionCall(GeometryEntry entry, List<Element2> items)
	{
		target = entry.Target;
		arguments = new List<Element2>();
		foreach (Element2 item in items)
		{
			arguments.Add(item);
		}
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool resolve)
	{
		Visited = false;
		switch (Kind)
		{
		case ParseState2.Unparsed:
		{
			string body = Text;
			string head = string.Empty;
			// Moves the first top-level comma-separated item into head and leaves the rest in
			// body, the same way the loop below takes items off list.
			StepValueHelper.SplitTopLevelComma(ref body, ref head);
			head = head.Trim();
			// Drops the leading character of the token so only the number remains. For example, a
			// one-character prefix followed by 12 gives headIndex 12.
			head = head.Remove(0, 1);
			int.TryParse(head, out var parsedHead);
			headIndex = parsedHead;
			// The argument list is the text between the first opening marker and the first closing
			// marker. Both must be present, with the opening one first, or Substring throws. An
			// empty span yields an empty argumentIndices.
			int open = body.IndexOf(StringResources.GetString(923163388));
			int close = body.IndexOf(StringResources.GetString(923163380));
			argumentIndices = new List<int>();
			string list = body.Substring(open + 1, close - open - 1);
			string item = string.Empty;
			while (list.Length > 0)
			{
				StepValueHelper.SplitTopLevelComma(ref list, ref item);
				item = item.Trim();
				item = item.Remove(0, 1);
				int index;
				if (!int.TryParse(item, out index))
				{
					index = -1;
				}
				argumentIndices.Add(index);
			}
			Visited = false;
			Kind = ParseState2.Parsed;
			break;
		}
		case ParseState2.Parsed:
		{
			target = Element2.Find(headIndex, elements);
			arguments = new List<Element2>();
			for (int i = 0; i < argumentIndices.Count; i++)
			{
				int argumentIndex = argumentIndices[i];
				Element2 item = Element2.Find(argumentIndex, elements);
				arguments.Add(item);
				// The stage moves to Resolved only when a target was found and there is at least
				// one argument. With no target or no arguments the element stays Parsed, and the
				// next Reset repeats the lookups.
				if (target != null && arguments != null)
				{
					Visited = true;
					Kind = ParseState2.Resolved;
				}
			}
			break;
		}
		case ParseState2.Resolved:
			Visited = true;
			break;
		}
	}

	internal int EvaluateAndLog(StepExporter exporter)
	{
		int targetId = -1;
		string argumentText = string.Empty;
		string line = string.Empty;
		// Arguments are written before the target and before this line, so their ids are known
		// when the line is built.
		AppendArgumentReports(ref argumentText, exporter);
		// Only the listed target types are written. For any other type, or a null target, targetId
		// stays -1 in the output line.
		if (target is SpectralSeries)
		{
			targetId = (target as SpectralSeries).WriteEntry(exporter);
		}
		else if (target is CurveRecord)
		{
			targetId = (target as CurveRecord).WriteRecord(exporter);
		}
		else if (target is EntityLoop)
		{
			targetId = (target as EntityLoop).WriteEntry(exporter);
		}
		else if (target is DimensionRecord)
		{
			targetId = (target as DimensionRecord).Report(exporter);
		}
		else if (target is FunctionCell)
		{
			targetId = (target as FunctionCell).Export(exporter, false);
		}
		else if (target is DirectionEntity)
		{
			targetId = (target as DirectionEntity).WriteEntry(exporter);
		}
		else if (target is GeometryRecord)
		{
			targetId = (target as GeometryRecord).WriteRecord(exporter);
		}
		else if (target is FaceEntity)
		{
			targetId = (target as FaceEntity).WriteEntry(exporter);
		}
		else if (target is ArrayCell)
		{
			targetId = (target as ArrayCell).WriteDimension(exporter);
		}
		// WriteEntity starts line through the ref parameter, and its return value becomes this
		// method's result. The suffix with the target id and the argument references is appended
		// before the line is written.
		int result = exporter.WriteEntity(StringResources.GetString(923146306), ref line);
		string suffix = string.Format(StringResources.GetString(923146285), targetId, argumentText);
		line += suffix;
		exporter.GetWriter().WriteLine(line);
		return result;
	}

	/// <summary>
	/// Requires arguments to be non-null, so the element must have reached the Resolved stage or
	/// been built from a GeometryEntry.
	/// </summary>
	private void AppendArgumentReports(ref string text, StepExporter exporter)
	{
		List<int> list = new List<int>();
		_ = arguments.Count;
		for (int i = 0; i < arguments.Count; i++)
		{
			Element2 element = arguments[i];
			// The first matching type test wins, so this order decides which writer is used if one
			// listed type derives from another. Unlisted types and null entries are skipped, so
			// the id list can be shorter than arguments.
			if (element is SpectralSeries)
			{
				int item = (element as SpectralSeries).WriteEntry(exporter);
				list.Add(item);
			}
			else if (element is WeightedGroupRecord)
			{
				int item = (element as WeightedGroupRecord).WriteRecord(exporter);
				list.Add(item);
			}
			else if (element is CurveRecord)
			{
				int item = (element as CurveRecord).WriteRecord(exporter);
				list.Add(item);
			}
			else if (element is StepParsedEntity)
			{
				int item = (element as StepParsedEntity).WriteValue(exporter);
				list.Add(item);
			}
			else if (element is SectionReference)
			{
				int item = (element as SectionReference).PrintValue(exporter);
				list.Add(item);
			}
			else if (element is PatchData)
			{
				int item = (element as PatchData).WriteSurface(exporter);
				list.Add(item);
			}
			else if (element is BeamElement)
			{
				int item = (element as BeamElement).WriteEntity(exporter);
				list.Add(item);
			}
			else if (element is PointLoad)
			{
				int item = (element as PointLoad).EvaluateAndLog(exporter);
				list.Add(item);
			}
			else if (element is IndexedTermBinding)
			{
				int item = (element as IndexedTermBinding).ResolveAndReport(exporter);
				list.Add(item);
			}
			else if (element is DimensionRecord)
			{
				int item = (element as DimensionRecord).Report(exporter);
				list.Add(item);
			}
			else if (element is ArrayCell)
			{
				int item = (element as ArrayCell).WriteDimension(exporter);
				list.Add(item);
			}
			else if (element is DirectionEntity)
			{
				int item = (element as DirectionEntity).WriteEntry(exporter);
				list.Add(item);
			}
			else if (element is GeometryRecord)
			{
				int item = (element as GeometryRecord).WriteRecord(exporter);
				list.Add(item);
			}
			else if (element is FaceEntity)
			{
				int item = (element as FaceEntity).WriteEntry(exporter);
				list.Add(item);
			}
			else if (element is FunctionCell)
			{
				int item = (element as FunctionCell).Export(exporter, false);
				list.Add(item);
			}
			else if (element is PercentCell)
			{
				int item = (element as PercentCell).WriteStep(exporter);
				list.Add(item);
			}
			else if (element is ParsedCurveElement)
			{
				int item = (element as ParsedCurveElement).WriteDescription(exporter);
				list.Add(item);
			}
			else if (element is ReportingLink)
			{
				int item = (element as ReportingLink).WriteCountReport(exporter);
				list.Add(item);
			}
		}
		string references = string.Empty;
		StepValueHelper.AppendEntityReferences(list, ref references);
		text += references;
	}
}
