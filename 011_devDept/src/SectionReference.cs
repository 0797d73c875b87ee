/*
 * An Element2 that refers to a PlacementEntity by id. Reset advances one stage per call: it first
 * parses referenceId from Text, then looks the id up among the elements, and after that only marks
 * the element visited. A failed lookup stays in the Parsed stage, so a later Reset retries it.
 * PrintValue writes the referenced entity first, then this entity with the referenced entity's id.
 */
using System;
using System.Collections.Generic;

internal sealed class SectionReference : Element2
{
	internal PlacementEntity Table;

	private int referenceId;

	internal SectionReference(int id, string name, string body, Dictionary<int, Element2> markXElements, ref int pos, bool isUriNode)
		: base(id, name, body, markXElements, ref pos, isUriNode)
	{
		referenceId = -1;
		// Parsing starts at once; referenceId stays -1 until a number is read.
		Reset(markXElements, isUriNode);
	}

	public SectionReference(double[] PointsArray, double[] CurvesArray)
	{
		Table = new PlacementEntity(PointsArray, CurvesArray, null);
	}

	public SectionReference(double[] PointsArray, double[] CurvesArray, double[] RemappedArray)
	{
		Table = new PlacementEntity(PointsArray, CurvesArray, RemappedArray);
	}

	internal override void Reset(Dictionary<int, Element2> elementsDictionary, bool isUriNode)
	{
		Visited = false;
		switch (Kind)
		{
		case default(ParseState2):
		{
			string keyAndValueCollection = Text;
			int markerIndex = keyAndValueCollection.IndexOf(StringResources.GetString(923163388));
			// Characters are dropped from the front while the first marker still occurs, which
			// strips the text up to its last occurrence. Then one character is deleted at each
			// occurrence of the second marker until none remains.
			while (markerIndex > -1)
			{
				keyAndValueCollection = keyAndValueCollection.Remove(0, 1);
				markerIndex = keyAndValueCollection.IndexOf(StringResources.GetString(923163388));
			}

			markerIndex = keyAndValueCollection.IndexOf(StringResources.GetString(923163380));
			while (markerIndex > -1)
			{
				keyAndValueCollection = keyAndValueCollection.Remove(markerIndex, 1);
				markerIndex = keyAndValueCollection.IndexOf(StringResources.GetString(923163380));
			}

			string valueRef = string.Empty;
			StepValueHelper.SplitTopLevelComma(ref keyAndValueCollection, ref valueRef);
			valueRef = valueRef.Trim();
			// After the top-level comma split, the first character of the trimmed value is dropped
			// and the rest is parsed; a non-number leaves -1.
			valueRef = valueRef.Remove(0, 1);
			if (int.TryParse(valueRef, out var result))
			{
				referenceId = result;
			}
			else
			{
				referenceId = -1;
			}

			Visited = false;
			Kind = ParseState2.Parsed;
			break;
		}
		case ParseState2.Parsed:
			Table = Element2.Find(referenceId, elementsDictionary) as PlacementEntity;
			if (Table != null)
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

	internal int PrintValue(StepExporter context)
	{
		int result = 0;
		string body = string.Empty;
		// The referenced entity is written first so that its id can be placed in this entity's
		// text.
		int entityId = Table.WriteEntity(context);
		string value = string.Format(StringResources.GetString(923144662), entityId);
		result = context.WriteEntity(StringResources.GetString(923144649), ref body);
		body += value;
		context.GetWriter().WriteLine(body);
		return result;
	}
}
