/// <summary>
/// Record whose second field names a StepShapeElement by instance id; the first field is read and
/// discarded.
/// </summary>
internal sealed class SingleLink : Element2
{
	int targetId = -1;
	internal StepShapeElement target;
	
	internal SingleLink(int instanceNumber, string name, string internalName, System.Collections.Generic.Dictionary<int, Element2> extractedInstances, ref int extractedInstancesCount, bool isFake) 
		: base(instanceNumber, name, internalName, extractedInstances, ref extractedInstancesCount, isFake)
	{
		target = null;

		Reset(extractedInstances, isFake);
	}

	internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> extractedInstances, bool isFake)
	{
		Visited = false;
		
		switch (Kind)
		{
			case ParseState2.Unparsed:
				string stringInput = Text;
				
				string substring = string.Empty;
				int id = -1;
				
				// First field is skipped; only the second is kept as the id.
				StepValueHelper.SplitTopLevelComma(ref stringInput, ref substring);
				substring = substring.Trim();
				substring = substring.Remove(0, 1);
				
				StepValueHelper.SplitTopLevelComma(ref stringInput, ref substring);
				substring = substring.Trim();
				substring = substring.Remove(0, 1);
				
				// On parse failure TryParse sets id to 0, not -1, so targetId becomes 0.
				int.TryParse(substring, out id);
				targetId = id;

				Visited = false;
				Kind = ParseState2.Parsed;
				break;
				
			case ParseState2.Parsed:
				// Moves to Linked only when the lookup yields a StepShapeElement; otherwise stays
				// Parsed and retries on the next call.
				target = Find(targetId, extractedInstances) as StepShapeElement;
				if (target != null)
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
