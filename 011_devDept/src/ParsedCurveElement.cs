/*
 * An Element2 holding a PlacementEntity reference and two doubles, which Reset moves through three
 * states. In Unparsed, the text yields a reference id and two values. In Parsed, the id is
 * resolved against the element dictionary, and in Resolved the element is only marked visited.
 * WriteDescription writes the referenced placement before its own line.
 */
using System.Collections.Generic;

internal sealed class ParsedCurveElement : Element2
{
	internal double FirstValue;
	internal double SecondValue;
	internal PlacementEntity Reference;
	private int referenceId;

	internal ParsedCurveElement(int index, string name, string text, Dictionary<int, Element2> elements, ref int counter, bool flag)
		: base(index, name, text, elements, ref counter, flag)
	{
		referenceId = -1;
		FirstValue = 0d;
		SecondValue = 0d;
		Reference = null;
		Reset(elements, flag);
	}

	/// <summary>
	/// Builds a ready element directly, without parsing any text.
	/// </summary>
	internal ParsedCurveElement(PlacementEntity reference, double firstValue, double secondValue)
	{
		Reference = reference;
		FirstValue = firstValue;
		SecondValue = secondValue;
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool flag)
	{
		Visited = false;
		string text;
		int index;
		string idText, firstText, secondText;
		ParseState2 state = Kind;
		switch (state)
		{
			default:
				return;
			case ParseState2.Unparsed:
				text = Text;
				// Leading characters are dropped one by one until the first resource token no
				// longer occurs, and then every occurrence of the second token is removed.
				index = text.IndexOf(StringResources.GetString(923163388));
				while (index > -1)
				{
					text = text.Remove(0, 1);
					index = text.IndexOf(StringResources.GetString(923163388));
				}
				index = text.IndexOf(StringResources.GetString(923163380));
				while (index > -1)
				{
					text = text.Remove(index, 1);
					index = text.IndexOf(StringResources.GetString(923163380));
				}
				idText = string.Empty;
				StepValueHelper.SplitTopLevelComma(ref text, ref idText);
				idText = idText.Trim();
				// The id field needs at least one character. The first character is dropped, and a
				// non-numeric remainder gives -1.
				idText = idText.Remove(0, 1);
				int parsedId;
				if (int.TryParse(idText, out parsedId))
				{
					referenceId = parsedId;
				}
				else
				{
					referenceId = -1;
				}
				firstText = string.Empty;
				StepValueHelper.SplitTopLevelComma(ref text, ref firstText);
				firstText = firstText.Trim();
				FirstValue = devDept.Geometry.Utility.DoubleParse(firstText);
				secondText = string.Empty;
				StepValueHelper.SplitTopLevelComma(ref text, ref secondText);
				secondText = secondText.Trim();
				SecondValue = devDept.Geometry.Utility.DoubleParse(secondText);
				Visited = false;
				Kind = ParseState2.Parsed;
				return;
			case ParseState2.Parsed:
				// An id that is not found, or is not a PlacementEntity, keeps the state Parsed
				// with Visited false, so a later Reset tries again.
				Reference = Element2.Find(referenceId, elements) as PlacementEntity;
				if (Reference != null)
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

	internal int WriteDescription(StepExporter writer)
	{
		int id = 0;
		string line = string.Empty;
		id = writer.WriteEntity(StringResources.GetString(923145669), ref line);
		// The placement is written first so that its id can appear in this line.
		int placementId = Reference.WriteEntity(writer);
		string values = string.Format(StringResources.GetString(923145643), placementId, StepTranslator.ExtensionMethodsStep.ToStringStep(FirstValue), StepTranslator.ExtensionMethodsStep.ToStringStep(SecondValue));
		line += values;
		writer.GetWriter().WriteLine(line);
		return id;
	}
}
