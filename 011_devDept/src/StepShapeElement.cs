using System.Collections.Generic;

/// <summary>
/// Record that a SingleLink names by instance id. It refers to a Body2 by instance id (whg, read by
/// StepModelLoader to match the body's shape node); its other fields are not read.
/// </summary>
internal sealed class StepShapeElement : Element2
{
	List<int> fieldIds = new List<int>();
	internal Body2 whg;

	internal StepShapeElement(int id, string name, string text, Dictionary<int, Element2> elements, ref int position, bool strict)
		: base(id, name, text, elements, ref position, strict)
	{
		whg = null;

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

				// Every field that is an instance reference is kept; the Body2 among them is linked next.
				while (stringInput.Length > 0)
				{
					StepValueHelper.SplitTopLevelComma(ref stringInput, ref substring);
					substring = substring.Trim();
					int id;
					if (substring.StartsWith("#") && int.TryParse(substring.Substring(1), out id))
						fieldIds.Add(id);
				}

				Visited = false;
				Kind = ParseState2.Parsed;
				break;

			case ParseState2.Parsed:
				// Moves to Resolved only when one of the fields yields a Body2; otherwise stays
				// Parsed and retries on the next call.
				foreach (int id in fieldIds)
				{
					whg = Find(id, elements) as Body2;
					if (whg != null)
					{
						Visited = true;
						Kind = ParseState2.Resolved;
						break;
					}
				}
				break;
			case ParseState2.Resolved:
				Visited = true;
				break;
		} // switch
	}
}
