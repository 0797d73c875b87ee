using System.Collections.Generic;

/// <summary>
/// Record that a SingleLink names by instance id. Nothing reads its fields, so it keeps only what
/// the base record parses; being found by the id is what lets the link resolve.
/// </summary>
internal sealed class StepShapeElement : Element2
{
	internal StepShapeElement(int id, string name, string text, Dictionary<int, Element2> elements, ref int position, bool strict)
		: base(id, name, text, elements, ref position, strict)
	{
	}
}
