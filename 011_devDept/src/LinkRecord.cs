using System.Collections.Generic;

/// <summary>
/// STEP record whose second field names an IndexedSection by instance id; the first field is read
/// and discarded. (021's copy, on 021's Element2, sits in devDept.Eyeshot.Control.Wpf.v2020.3.cs.)
/// </summary>
internal sealed class LinkRecord : Element2
{
	int contentId = -1;
	internal IndexedSection Content;

	internal LinkRecord(int id, string name, string text, Dictionary<int, Element2> elements, ref int position, bool strict)
		: base(id, name, text, elements, ref position, strict)
	{
		Content = null;

		Reset(elements, strict);
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool strict)
	{
		Visited = false;

		switch (Kind)
		{
			case ParseState2.Unparsed:
				string stringInput = Text;
				string substring = string.Empty;
				int id = -1;

				// The first field is split off and discarded; only the second, minus its first
				// character, is parsed as the content id.
				StepValueHelper.SplitTopLevelComma(ref stringInput, ref substring);
				substring = substring.Trim();
				substring = substring.Remove(0, 1);

				StepValueHelper.SplitTopLevelComma(ref stringInput, ref substring);
				substring = substring.Trim();
				substring = substring.Remove(0, 1);

				// On parse failure TryParse sets id to 0, not -1, so contentId becomes 0.
				int.TryParse(substring, out id);
				contentId = id;

				Visited = false;
				Kind = ParseState2.Parsed;
				break;

			case ParseState2.Parsed:
				// Moves to Resolved only once the id yields an IndexedSection; until then it stays
				// Parsed.
				Content = Find(contentId, elements) as IndexedSection;
				if (Content != null)
				{
					Visited = true;
					Kind = ParseState2.Resolved;
				}
				break;
			case ParseState2.Resolved:
				Visited = true;
				break;
		} // switch
	}
}
