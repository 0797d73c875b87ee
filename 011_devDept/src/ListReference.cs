/*
 * Parses a textual record into a list of child indices and one parent index, then resolves them to
 * elements over successive Reset calls.
 */
using System.Collections.Generic;

internal sealed class ListReference : Element2
{
	internal List<int> ChildIndices;

	internal int ParentIndex;

	internal List<Element2> Children;

	internal Element2 Parent;

	internal List<CurveGroup> ChildBlocks;
	internal ListReference(int index, string name, string text, Dictionary<int, Element2> elements, ref int counter, bool option)
		: base(index, name, text, elements, ref counter, option)
	{
		ChildIndices = null;
		ParentIndex = -1;
		ChildBlocks = null;
		Children = null;
		Parent = null;
		Reset(elements, option);
	}
	/// <summary>
	/// Each call advances at most one stage: Unparsed parses Text into indices, Parsed looks the
	/// indices up, and Resolved only marks the element visited. The constructor runs only the first
	/// stage, so a second Reset is needed before Children or Parent exist.
	/// </summary>
	internal override void Reset(Dictionary<int, Element2> elements, bool option)
	{
		base.Visited = false;
		switch (base.Kind)
		{
		case ParseState2.Unparsed:
		{
			int openIndex = base.Text.IndexOf(StringResources.GetString(923163388));
			int closeIndex = base.Text.IndexOf(StringResources.GetString(923163380));
			ChildIndices = new List<int>();
			// Takes the text between the first opening and first closing delimiter. Each
			// comma-separated token then loses its first character before parsing, so it must not
			// be empty, and a token that does not parse adds 0.
			string items = base.Text.Substring(openIndex + 1, closeIndex - openIndex - 1);
			string token = string.Empty;
			int value = -1;
			while (items.Length > 0)
			{
				StepValueHelper.SplitTopLevelComma(ref items, ref token);
				token = token.Trim();
				token = token.Remove(0, 1);
				int.TryParse(token, out value);
				ChildIndices.Add(value);
			}
			// The parent index is the first token after the separator that follows the list,
			// handled the same way.
			string rest = base.Text.Remove(0, closeIndex + 1);
			int separator = rest.IndexOf(StringResources.GetString(923167762));
			rest = rest.Remove(0, separator + 1);
			rest = rest.Trim();
			StepValueHelper.SplitTopLevelComma(ref rest, ref token);
			token = token.Trim();
			token = token.Remove(0, 1);
			int.TryParse(token, out ParentIndex);
			base.Visited = false;
			base.Kind = ParseState2.Parsed;
			break;
		}
		case ParseState2.Parsed:
		{
			Children = new List<Element2>();
			ChildBlocks = new List<CurveGroup>();
			for (int j = 0; j < ChildIndices.Count; j++)
			{
				if (Element2.Find(ChildIndices[j], elements) is CurveGroup)
				{
					CurveGroup curve = Element2.Find(ChildIndices[j], elements) as CurveGroup;
					ChildBlocks.Add(curve);
				}
			}
			for (int k = 0; k < ChildIndices.Count; k++)
			{
				int childIndex = ChildIndices[k];
				Element2 child = Element2.Find(childIndex, elements);
				Children.Add(child);
			}
			Parent = Element2.Find(ParentIndex, elements);
			// Without at least one child slot and a found parent the state stays Parsed, and the
			// next Reset rebuilds both lists.
			if (Children.Count > 0 && Parent != null)
			{
				base.Visited = true;
				base.Kind = ParseState2.Resolved;
			}
			break;
		}
		case ParseState2.Resolved:
		{
			base.Visited = true;
			break;
		}
		}
	}
}
