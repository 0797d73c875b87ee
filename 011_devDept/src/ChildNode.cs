/*
 * Parses a node's text into a list of numeric references and a closed flag, then resolves those
 * references against the entity dictionary. Reset is a small state machine that moves one stage
 * per call: Unparsed to Parsed, then Parsed to Resolved once indices exist, and Resolved only
 * marks the node visited.
 */
using System.Collections.Generic;

internal sealed class ChildNode : Element2
{
	private List<int> segmentIndices;

	private bool boundFlag;

	internal List<EntityReference> Segments;

	internal ChildNode(int rBuffIndx, string rName, string rSecondaryTag, Dictionary<int, Element2> entities, ref int linenum, bool oldversion)
		: base(rBuffIndx, rName, rSecondaryTag, entities, ref linenum, oldversion)
	{
		segmentIndices = null;
		Segments = null;
		boundFlag = false;
		Coordinates = new double[3] { -1.0, -1.0, -1.0 };
		Reset(entities, oldversion);
	}

	public bool IsClosed()
	{
		return boundFlag;
	}

	internal override void Reset(Dictionary<int, Element2> entities, bool oldVersion)
	{
		Visited = false;
		switch (Kind)
		{
		case ParseState2.Unparsed:
		{
			// The list is taken from the text between the first occurrences of the two delimiter
			// strings. Each comma-split item is trimmed, loses its first character, and becomes an
			// int, or -1 when it does not parse.
			string remainingText = Text;
			string word = string.Empty;
			int parsedId = -1;
			int openIndex = remainingText.IndexOf(StringResources.GetString(923163388));
			int closeIndex = remainingText.IndexOf(StringResources.GetString(923163380));
			segmentIndices = new List<int>();
			string rest = remainingText.Substring(openIndex + 1, closeIndex - openIndex - 1);
			while (rest.Length > 0)
			{
				StepValueHelper.SplitTopLevelComma(ref rest, ref word);
				word = word.Trim();
				word = word.Remove(0, 1);
				int value = (int.TryParse(word, out parsedId) ? parsedId : (-1));
				segmentIndices.Add(value);
			}
			// After the closing delimiter, one more character is dropped and the rest is trimmed;
			// boundFlag is true only on an exact match with the resource string.
			remainingText = remainingText.Remove(0, closeIndex + 1);
			remainingText = remainingText.Remove(0, 1);
			remainingText = remainingText.Trim();
			if (remainingText == StringResources.GetString(923167562))
			{
				boundFlag = true;
			}
			else
			{
				boundFlag = false;
			}
			Visited = false;
			Kind = ParseState2.Parsed;
			break;
		}
		case ParseState2.Parsed:
		{
			Segments = new List<EntityReference>();
			for (int i = 0; i < segmentIndices.Count; i++)
			{
				int key = segmentIndices[i];
				// An entity that is not an EntityReference adds null through the as cast, so
				// Segments stays aligned with segmentIndices by position.
				EntityReference reference = Element2.Find(key, entities) as EntityReference;
				Segments.Add(reference);
			}
			// With no indices the node stays Parsed, so a later Reset rebuilds Segments again.
			if (segmentIndices.Count > 0)
			{
				Visited = true;
				Kind = ParseState2.Resolved;
			}
			break;
		}
		case ParseState2.Resolved:
			Visited = true;
			break;
		}
	}
}
