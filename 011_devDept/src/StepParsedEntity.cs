/*
 * A STEP record that holds a tolerance and a reference to a placement entity. Reset advances a
 * state kept in Kind. Unparsed text yields a reference id and a tolerance; a later call looks the
 * id up in entities; a resolved record only marks itself visited. The parsing constructor calls
 * Reset once, so resolution happens on the next call.
 */
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class StepParsedEntity : Element2
{
	internal double Tolerance;
	internal PlacementEntity Resolved;
	private int referenceId;

	internal StepParsedEntity(int id, string name, string text, Dictionary<int, Element2> entities, ref int position, bool flag) : base(id, name, text, entities, ref position, flag)
	{
		referenceId = -1;
		Tolerance = 0d;
		Resolved = null;
		Reset(entities, flag);
	}

	internal StepParsedEntity(PlacementEntity placement, double tolerance)
	{
		Resolved = placement;
		Tolerance = tolerance;
	}

	internal override void Reset(Dictionary<int, Element2> entities, bool flag)
	{
		Visited = false;
		switch (Kind)
		{
			default:
				return;
			case ParseState2.Unparsed:
			{
				string text = Text;
				// Characters are removed from the front while the first marker still occurs, which
				// cuts the text through the first character of its last occurrence. Then each
				// occurrence of the second marker loses its first character.
				int index = text.IndexOf(StringResources.GetString(923163388));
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
				string reference = string.Empty;
				StepValueHelper.SplitTopLevelComma(ref text, ref reference);
				reference = reference.Trim();
				// The first character is dropped before parsing; for example, " #12" trims to
				// "#12" and parses as 12. An unparsable id becomes -1.
				reference = reference.Remove(0, 1);
				int id;
				if (int.TryParse(reference, out id))
					referenceId = id;
				else
					referenceId = -1;
				string value = string.Empty;
				StepValueHelper.SplitTopLevelComma(ref text, ref value);
				value = value.Trim();
				Tolerance = Utility.DoubleParse(value);
				Visited = false;
				Kind = ParseState2.Parsed;
				return;
			}
			case ParseState2.Parsed:
				// If the lookup fails, Kind stays Parsed with Visited false, so a later Reset
				// tries again.
				Resolved = Find(referenceId, entities) as PlacementEntity;
				if (Resolved != null)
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

	internal int WriteValue(StepExporter exporter)
	{
		double tolerance = Tolerance;
		// The placement is written first so that its id is available for the arguments. Resolved
		// must not be null here.
		int placementId = Resolved.WriteEntity(exporter);
		string line = string.Empty;
		int id = exporter.WriteEntity(StringResources.GetString(923145492), ref line);
		string arguments = string.Format(StringResources.GetString(923145686), placementId, StepTranslator.ExtensionMethodsStep.ToStringStep(tolerance));
		line += arguments;
		exporter.GetWriter().WriteLine(line);
		return id;
	}
}
