/*
 * Resolves one reference entry in steps, each Reset call moving Kind forward one state: Unparsed
 * reads the target index from Text, Parsed looks that index up in the shared dictionary, and
 * Resolved only keeps Visited set; Visited is true only once a target has been found.
 */
using System.Collections.Generic;

internal sealed class EntityReferenceStep : Element2
{
	int index;
	internal ReferenceResolver TargetEntry;

	internal EntityReferenceStep(int aIndex, string line, string body, Dictionary<int, Element2> dic, ref int lastIndex, bool indexOnly) : base(aIndex, line, body, dic, ref lastIndex, indexOnly)
	{
		index = -1;
		TargetEntry = null;
		Reset(dic, indexOnly);
		return;
	}

	internal override void Reset(Dictionary<int, Element2> dic, bool indexOnly)
	{
		Visited = false;
		
		switch (this.Kind)
		{

			case ParseState2.Unparsed:
				
				string line0 = Text;
				string item0 = string.Empty;
				int num = -1;
				// The index is the second top-level comma item with its first character removed;
				// if parsing fails, TryParse leaves num at 0.
				StepValueHelper.SplitTopLevelComma(ref line0, ref item0);
				item0 = item0.Trim();
				item0 = item0.Remove(0, 1);
				StepValueHelper.SplitTopLevelComma(ref line0, ref item0);
				item0 = item0.Trim();
				item0 = item0.Remove(0, 1);
				int.TryParse(item0, out num);
				index = num;
				Visited = false;
				Kind = ParseState2.Parsed;
				
				break;
			case ParseState2.Parsed:

				this.TargetEntry = Element2.Find(index, dic) as ReferenceResolver;
				if (TargetEntry != null)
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
