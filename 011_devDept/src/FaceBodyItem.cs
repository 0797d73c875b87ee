/*
 * Parses one record in two passes. The first reads a list of child ids and a parent id from the
 * raw text, and the second looks those ids up among the loaded elements. Kind moves from Unparsed
 * to Parsed to Resolved, one step per Reset call, and Visited is true only once the record is
 * resolved.
 */
using System.Collections.Generic;

internal sealed class FaceBodyItem : Element2
{
	internal List<int> ChildIds;
	internal int ParentId;
	internal List<Element2> Children;
	internal Element2 Parent;
	internal ChildNodeGroup Source;
	internal IndexedSection LoadRef;
	internal PlacementEntity Parameters;
	internal Element2 ParentRef;

	internal FaceBodyItem(int id, string keyword, string text, Dictionary<int, Element2> elements, ref int counter, bool strict) : base(id, keyword, text, elements, ref counter, strict)
	{
		ChildIds = null;
		ParentId = -1;
		Children = null;
		Parent = null;
		Reset(elements, strict);
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool strict)
	{
		Visited = false;
		string text;
		string token;
		Element2 element;
		int i;
		int childId;
		int open;
		int close;
		switch (Kind)
		{
			default:
				return;
			case ParseState2.Unparsed:
			{
				text = Text;
				open = text.IndexOf(StringResources.GetString(923163388));
				close = text.IndexOf(StringResources.GetString(923163380));
				ChildIds = new List<int>();
				string idList = text.Substring(open + 1, close - open - 1);
				token = string.Empty;
				childId = -1;
				while (idList.Length > 0)
				{
					// Each id token loses its first character before parsing; a token that still
					// fails to parse is stored as 0.
					StepValueHelper.SplitTopLevelComma(ref idList, ref token);
					token = token.Trim();
					token = token.Remove(0, 1);
					int.TryParse(token, out childId);
					ChildIds.Add(childId);
				}
				// The parent id is the first top-level comma item after the separator that follows
				// the closing delimiter.
				text = text.Remove(0, close + 1);
				int separator = text.IndexOf(StringResources.GetString(923167762));
				text = text.Remove(0, separator + 1);
				text = text.Trim();
				StepValueHelper.SplitTopLevelComma(ref text, ref token);
				token = token.Trim();
				token = token.Remove(0, 1);
				int.TryParse(token, out ParentId);
				Visited = false;
				Kind = ParseState2.Parsed;
				return;
			}
			case ParseState2.Parsed:
			{
				Children = new List<Element2>();
				for (i = 0; i < ChildIds.Count; i++)
				{
					childId = ChildIds[i];
					element = Element2.Find(childId, elements);
					Children.Add(element);
					// Children of two types are also kept in Source and LoadRef; if several match,
					// the last one wins.
					object candidate = element;
					if (candidate is ChildNodeGroup)
					{
						Source = candidate as ChildNodeGroup;
					}
					else if (candidate is IndexedSection)
					{
						LoadRef = candidate as IndexedSection;
					}
				}
				ParentRef = Element2.Find(ParentId, elements);
				Parent = ParentRef;
				// Without a child or a found parent the record stays Parsed with Visited false, so
				// a later Reset retries the lookup.
				if (Children.Count > 0 && Parent != null)
				{
					Visited = true;
					Kind = ParseState2.Resolved;
					return;
				}
				break;
			}
			case ParseState2.Resolved:
				Visited = true;
				break;
		}
	}
}
