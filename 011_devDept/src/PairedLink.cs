/*
 * Parses a record whose text holds two instance ids and resolves them through extractedInstances
 * into a PlacementEntity and an Attribute2. Each Reset call advances one state: Unparsed reads the
 * ids, Parsed looks them up, and Resolved only marks the record visited. Visited ends true only
 * once both references are resolved.
 */
using devDept.Geometry;

internal sealed class PairedLink : Element2
{
	internal PlacementEntity firstReference;
	internal Attribute2 secondReference;
	int firstId = 0;
	int secondId = 0;
	
	internal PairedLink(int instanceNumber, string name, string internalName, System.Collections.Generic.Dictionary<int, Element2> extractedInstances, ref int extractedInstancesCount, bool isFake) 
		: base(instanceNumber, name, internalName, extractedInstances, ref extractedInstancesCount, isFake)
	{
		firstReference = null;
		secondReference = null;

		Reset(extractedInstances, isFake);
	}

	internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> extractedInstances, bool isFake)
	{
		Visited = false;
		
		switch (Kind)
		{
			case ParseState2.Unparsed:
				string stringInput = Text;						
				
				// Drops leading characters while any '(' remains, so everything up to the last '('
				// goes; every ')' is then removed, turning "(#5,#7)" into "#5,#7".
				int found = stringInput.IndexOf('(');
				while (found > -1)
				{
					stringInput = stringInput.Remove(0, 1);
					found = stringInput.IndexOf('(');
				}
				
				found = stringInput.IndexOf(')');
				while (found > -1)
				{
					stringInput = stringInput.Remove(found, 1);
					found = stringInput.IndexOf(')');
				}

				string substring = string.Empty;
				StepValueHelper.SplitTopLevelComma(ref stringInput, ref substring);
				substring = substring.Trim();
				// Removing the first character makes "#5" parse as 5; an unparsable id becomes -1,
				// and an empty field makes Remove throw.
				substring = substring.Remove(0, 1);
				int tempValue;
				if (int.TryParse(substring, out tempValue))
					firstId = tempValue;
				else
					firstId = -1;

				StepValueHelper.SplitTopLevelComma(ref stringInput, ref substring);
				substring = substring.Trim();
				substring = substring.Remove(0, 1);
					
				if (int.TryParse(substring, out tempValue))
					secondId = tempValue;
				else
					secondId = -1;

				Visited = false;
				Kind = ParseState2.Parsed;
				break;
				
			case ParseState2.Parsed:
				
				// This state moves to Resolved once both lookups find the right types; a failed
				// cast leaves the field null and the next pass tries again.
				firstReference = Find(firstId, extractedInstances) as PlacementEntity;
				secondReference = Find(secondId, extractedInstances) as Attribute2;
				
				if (firstReference == null || secondReference == null)
					break;
				Visited = true;
				Kind = ParseState2.Resolved;
				break;
			case ParseState2.Resolved:
				Visited = true;
				break;
		} // switch

	}
}
