/*
 * Holds an element's list of child elements, built in stages by Reset. The first stage parses
 * integer ids out of Text, and the constructor runs it once. A later call looks each id up in the
 * shared element dictionary. Visited turns true only once the children are resolved.
 */
using System.Collections.Generic;

internal sealed class ChildNodeGroup : Element2
{
	private List<int> childIds;

	public List<Element2> Children;

	public ChildNodeGroup(int id, string name, string text, Dictionary<int, Element2> elements, ref int position, bool resolve)
		: base(id, name, text, elements, ref position, resolve)
	{
		childIds = null;
		Reset(elements, resolve);
	}

	public ChildNodeGroup(List<Element2> children)
	{
		Children = new List<Element2>();
		foreach (Element2 child in children)
		{
			Children.Add(child);
		}
	}

	internal void GetChildren(ref List<Element2> children)
	{
		children = Children;
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool resolve)
	{
		Visited = false;

		switch (Kind)
		{
			default:
				return;

			case ParseState2.Unparsed:
				string source = Text;
				int open = source.IndexOf(StringResources.GetString(923163388));
				int close = source.IndexOf(StringResources.GetString(923163380));
				childIds = new List<int>();
				// Takes the characters strictly between the two delimiter positions. Each
				// comma-separated item then loses its first character before parsing, and an
				// unparsable item is stored as -1.
				string list = source.Substring(open + 1, close - open - 1);
				string item = string.Empty;

				while (list.Length > 0)
				{
					StepValueHelper.SplitTopLevelComma(ref list, ref item);
					item = item.Trim();
					item = item.Remove(0, 1);

					int id;
					if (!int.TryParse(item, out id))
						id = -1;

					childIds.Add(id);
				}

				Visited = false;
				Kind = ParseState2.Parsed;
				return;

			case ParseState2.Parsed:
				Children = new List<Element2>();
				for (int i = 0; i < childIds.Count; i++)
				{
					Children.Add(Element2.Find(childIds[i], elements));
				}

				// With no children the state stays Parsed, so each later Reset rebuilds the list.
				if (Children.Count > 0)
				{
					Visited = true;
					Kind = ParseState2.Resolved;
					return;
				}
				break;

			case ParseState2.Resolved:
				Visited = true;
				break;
		}
	}
}
