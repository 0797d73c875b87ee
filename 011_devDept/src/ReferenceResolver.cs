/*
 * Resolves an element whose text refers to another element by id. Each Reset call moves Kind
 * forward one stage. Unparsed reads the id from the text, Parsed looks the target up, and Resolved
 * only marks the element visited. The constructor runs the first pass, so a later Reset is needed
 * to find the target.
 */
using System;
using System.Collections.Generic;

internal sealed class ReferenceResolver : Element2
{
	private int targetId;

	internal ParseNode Target;

	internal ReferenceResolver(int id, string type, string text, Dictionary<int, Element2> elements, ref int position, bool flag)
		: base(id, type, text, elements, ref position, flag)
	{
		targetId = -1;
		Target = null;
		Reset(elements, flag);
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool flag)
	{
		Visited = false;
		switch (Kind)
		{
		case ParseState2.Unparsed:
		{
			string text = Text;
			string rest = string.Empty;
			int id = -1;
			StepValueHelper.SplitTopLevelComma(ref text, ref rest);
			rest = rest.Trim();
			// After each split, the leading character of the trimmed remainder is dropped before
			// the next step.
			rest = rest.Remove(0, 1);
			StepValueHelper.SplitTopLevelComma(ref text, ref rest);
			rest = rest.Trim();
			rest = rest.Remove(0, 1);
			// If the text does not parse, TryParse writes 0, so targetId becomes 0, not -1.
			int.TryParse(rest, out id);
			targetId = id;
			Visited = false;
			Kind = ParseState2.Parsed;
			break;
		}
		case ParseState2.Parsed:
			// If no ParseNode has this id, Target stays null and Kind stays Parsed, so a later
			// Reset tries again.
			Target = Element2.Find(targetId, elements) as ParseNode;
			if (Target != null)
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
}
