/*
 * Element that refers to a list of child elements and to one parent element by id, parsed from its
 * Text. Reset is a state machine that advances one step per call. The first call parses the ids,
 * and a later call looks them up in the elements dictionary. The node becomes Resolved and Visited
 * only once at least one child and a parent are found.
 */
using System.Collections.Generic;

internal sealed class ReferenceNode : Element2
{
	internal Element2 parent;

	private List<int> childIds;

	private int parentId;

	private bool flagged;

	internal List<Element2> children;

	internal ReferenceNode(int id, string name, string name2, Dictionary<int, Element2> elements, ref int noffs, bool hasVar)
		: base(id, name, name2, elements, ref noffs, hasVar)
	{
		childIds = null;
		parentId = -1;
		flagged = false;
		// All three coordinates start at -1.0.
		Coordinates = new double[3];
		Coordinates[0] = -1.0;
		Coordinates[1] = -1.0;
		Coordinates[2] = -1.0;
		Reset(elements, hasVar);
	}

	public bool IsFlagged()
	{
		return flagged;
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool hasVar)
	{
		Visited = false;
		switch (Kind)
		{
		case ParseState2.Unparsed:
		{
			string text = Text;
			int start = text.IndexOf(StringResources.GetString(923163388));
			int end = text.IndexOf(StringResources.GetString(923163380));
			childIds = new List<int>();
			// The child list is the text between the two delimiters. Each top-level comma item has
			// its first character removed before int parsing, and an item that fails to parse is
			// stored as -1 so that list positions stay aligned.
			string list = text.Substring(start + 1, end - start - 1);
			string item = string.Empty;
			int value = -1;
			while (list.Length > 0)
			{
				StepValueHelper.SplitTopLevelComma(ref list, ref item);
				item = item.Trim();
				item = item.Remove(0, 1);
				if (!int.TryParse(item, out value))
				{
					value = -1;
				}
				childIds.Add(value);
			}
			// Everything up to the next separator after the list is dropped. The following item is
			// the parent id, parsed the same way, and the item after that sets flagged by exact
			// string comparison.
			text = text.Remove(0, end + 1);
			int separator = text.IndexOf(StringResources.GetString(923167762));
			text = text.Remove(0, separator + 1);
			text = text.Trim();
			StepValueHelper.SplitTopLevelComma(ref text, ref item);
			item = item.Trim();
			item = item.Remove(0, 1);
			if (int.TryParse(item, out value))
			{
				parentId = value;
			}
			else
			{
				parentId = -1;
			}
			StepValueHelper.SplitTopLevelComma(ref text, ref item);
			item = item.Trim();
			flagged = item == StringResources.GetString(923167562);
			Visited = false;
			Kind = ParseState2.Parsed;
			break;
		}
		case ParseState2.Parsed:
			children = new List<Element2>();
			for (int i = 0; i < childIds.Count; i++)
			{
				int elementId = childIds[i];
				Element2 element = Element2.Find(elementId, elements);
				children.Add(element);
			}
			parent = Element2.Find(parentId, elements);
			// With no child or no parent, the node stays Parsed, so the next Reset rebuilds
			// children and tries again.
			if (children.Count > 0 && parent != null)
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
