/*
 * Parsed group record that reads a list of child indices and one parent index from a function
 * call, then resolves them to records in the shared index dictionary.
 */
using System.Collections.Generic;

internal sealed class GroupNode3 : ParsedRecord
{
	internal List<ParsedRecord> Children;

	internal ParsedRecord Parent;

	private List<int> childrenNumbers;

	/// <summary>
	/// -1 stands for no parent until the constructor overwrites it from argument 1.
	/// </summary>
	private int parentNumber = -1;

	internal GroupNode3(FunctionCall ifc, Dictionary<int, ParsedRecord> dict, ref int count, bool addToLocalNeutralFile)
		: base(ifc.Index, ifc.Name, string.Empty, dict, ref count, addToLocalNeutralFile)
	{
		childrenNumbers = new List<int>();
		ifc.GetIntGroup(0, ref childrenNumbers);
		parentNumber = ifc.GetInt(1, 0);
		// Resolution runs during construction, so indices not yet in dict are dropped; a later
		// ClearDirty call rebuilds Children.
		ClearDirty(dict, addToLocalNeutralFile);
	}

	internal override void ClearDirty(Dictionary<int, ParsedRecord> dict, bool addToLocalNeutralFile)
	{
		ParsedRecord ie = FindByIndex(parentNumber, dict);
		// An unresolved parent leaves Parent at its previous value rather than clearing it.
		if (ie != null)
			Parent = ie;
		Children = new List<ParsedRecord>();
		foreach (int entityLabel in childrenNumbers)
		{
			ie = FindByIndex(entityLabel, dict);
			if (ie != null)
				Children.Add(ie);
		}
	}
}
