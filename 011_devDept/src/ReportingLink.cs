/*
 * Links an entity and a LinkedSegmentItem, either parsed from record text and resolved by id or
 * supplied directly, and writes one line for them through a StepExporter. Reset moves from
 * Unparsed to Parsed by reading both ids, and to Resolved once both lookups succeed. The entity
 * may be any Element2, but the lookup has to be a LinkedSegmentItem.
 */
using System.Collections.Generic;
using devDept.Geometry;
using System;

internal sealed class ReportingLink : Element2
{
	int entityId = -1;
	int lookupId = -1;
	internal Element2 entity = null;
	internal LinkedSegmentItem lookup = null;

	internal ReportingLink(int instanceNumber, string name, string internalName, Dictionary<int, Element2> extractedInstances, ref int extractedInstancesCount, bool isFake) : base(instanceNumber, name, internalName, extractedInstances, ref extractedInstancesCount, isFake)
	{
		Reset(extractedInstances, isFake);
	}

	/// <summary>
	/// Takes both references directly and never runs Reset, so the ids stay -1.
	/// </summary>
	public ReportingLink(ModelWrapper wrapper, LinkedSegmentItem item)
	{
		entity = wrapper.Model;
		lookup = item;
	}

	internal override void Reset(Dictionary<int, Element2> extractedInstances, bool isFake)
	{
		Visited = false;
		switch (Kind)
		{
			case ParseState2.Unparsed:
			{
				string stringInput = Text;
				string substring = string.Empty;
				StepValueHelper.SplitTopLevelComma(ref stringInput, ref substring);
				substring = substring.Trim();
				// Unlike PairedLink, the text is split as is, with no parentheses removed; the
				// first character of each trimmed field is dropped before parsing, and a failed
				// parse stores -1.
				substring = substring.Remove(0, 1);
				if (int.TryParse(substring, out int tempValue))
				{
					entityId = tempValue;
				}
				else
				{
					entityId = -1;
				}
				StepValueHelper.SplitTopLevelComma(ref stringInput, ref substring);
				substring = substring.Trim();
				substring = substring.Remove(0, 1);
				if (int.TryParse(substring, out tempValue))
				{
					lookupId = tempValue;
				}
				else
				{
					lookupId = -1;
				}
				Visited = false;
				Kind = ParseState2.Parsed;
				break;
			}
			case ParseState2.Parsed:
				entity = Find(entityId, extractedInstances);
				lookup = Find(lookupId, extractedInstances) as LinkedSegmentItem;
				if (entity != null && lookup != null)
				{
					Visited = true;
					Kind = ParseState2.Resolved;
				}
				break;
			case ParseState2.Resolved:
				Visited = true;
				break;
		}
	}

	internal int WriteCountReport(StepExporter exporter)
	{
		int entityValue = -1;
		// The first matching type writes the entity and supplies its value; an entity of none of
		// these types leaves -1 in the output.
		if (entity is WeightedGroupRecord)
		{
			entityValue = (entity as WeightedGroupRecord).WriteRecord(exporter);
		}
		else if (entity is StepParsedEntity)
		{
			entityValue = (entity as StepParsedEntity).WriteValue(exporter);
		}
		else if (entity is SectionReference)
		{
			entityValue = (entity as SectionReference).PrintValue(exporter);
		}
		else if (entity is PatchData)
		{
			entityValue = (entity as PatchData).WriteSurface(exporter);
		}
		else if (entity is BeamElement)
		{
			entityValue = (entity as BeamElement).WriteEntity(exporter);
		}
		else if (entity is PointLoad)
		{
			entityValue = (entity as PointLoad).EvaluateAndLog(exporter);
		}
		else if (entity is IndexedTermBinding)
		{
			entityValue = (entity as IndexedTermBinding).ResolveAndReport(exporter);
		}
		// Both values are obtained before this record's line is started, since the suffix formats
		// them; lookup has to be non-null here.
		int lookupValue = lookup.ComputeValue(exporter);
		string line = string.Empty;
		int result = exporter.WriteEntity(StringResources.GetString(923144698), ref line);
		string suffix = string.Format(StringResources.GetString(923165189), entityValue, lookupValue);
		line += suffix;
		exporter.GetWriter().WriteLine(line);
		return result;
	}

	internal void SetVectorAndLabel(double[] vector, string label)
	{
		IsLoaded = true;
		// Only the first three entries are read, so vector needs at least three; a fresh array
		// keeps later changes to vector out of Coordinates.
		Coordinates = new double[3];
		Coordinates[0] = vector[0];
		Coordinates[1] = vector[1];
		Coordinates[2] = vector[2];
		Label = label;
	}
}
