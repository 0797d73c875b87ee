/// <summary>
/// Parses a record holding one instance id and resolves it through extractedInstances to a
/// CartesianPointData target. Reset advances one state per call: Unparsed reads the id, and Parsed
/// looks it up and moves on only when the lookup returns that type. Resolved just sets Visited, so
/// Visited ends true only for a resolved record.
/// </summary>
internal sealed class ReferenceHolder2 : Element2
{		
	internal CartesianPointData Target;
	int targetId = -1;
	
	internal ReferenceHolder2(int instanceNumber, string name, string internalName, System.Collections.Generic.Dictionary<int, Element2> extractedInstances, ref int extractedInstancesCount, bool isFake) : base(instanceNumber, name, internalName, extractedInstances, ref extractedInstancesCount, isFake)
	{
		Reset(extractedInstances, isFake);
	}

	internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> extractedInstances, bool isFake)
	{
		Visited = false;
		switch (Kind)
		{
			case ParseState2.Unparsed:
				string stringInput = Text;
				
				// Leading characters are dropped while the first resource marker still occurs, and
				// every occurrence of the second marker is deleted, before the first field is
				// read.
				int found = stringInput.IndexOf(StringResources.GetString(923163388));
				while (found > -1)
				{
					stringInput = stringInput.Remove(0, 1);
					found = stringInput.IndexOf(StringResources.GetString(923163388));
				}
				
				found = stringInput.IndexOf(StringResources.GetString(923163380));
				while (found > -1)
				{
					stringInput = stringInput.Remove(found, 1);
					found = stringInput.IndexOf(StringResources.GetString(923163380));
				}
				
				string substring = string.Empty;
				StepValueHelper.SplitTopLevelComma(ref stringInput, ref substring);
				substring = substring.Trim();
				substring = substring.Remove(0, 1);
				int tempValue;
				if (int.TryParse(substring, out tempValue))
					targetId = tempValue;
				else
					targetId = -1;

				Visited = false;
				Kind = ParseState2.Parsed;
				break;
			case ParseState2.Parsed:
				Target = Find(targetId, extractedInstances) as CartesianPointData;
				if (Target != null)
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
