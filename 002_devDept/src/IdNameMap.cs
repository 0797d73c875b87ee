using System.Collections.Generic;

/// <summary>
/// Table mapping numeric ids to names.
/// </summary>
internal sealed class IdNameMap : NameTableBase
{
	/// <summary>
	/// Default constructor.
	/// </summary>
	public IdNameMap(IReadOnlyDictionary<int, string> shapes)
	{
		// Each key and value pair is added through the base class Add.
		foreach (var kvp in shapes)
			Add(kvp.Key, kvp.Value);
	}

	public override string Describe()
	{
		return StringTable.plg(-908893534);
	}
}
