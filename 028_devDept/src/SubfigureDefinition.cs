using System.Collections.Generic;

/// <summary>
/// A block written as a subfigure definition (308): its nesting depth, its name and the entries of the
/// entities it holds, which it takes as its dependents.
/// </summary>
internal sealed class SubfigureDefinition : Entity2
{
	private readonly int depth;
	private readonly string figureName;
	private readonly Entity2[] members;

	public SubfigureDefinition(int depth, string name, Entity2[] members, string layer)
		: base(StringResources.GetString(923233180), false, layer, System.Drawing.Color.Empty)
	{
		isFlagged = 308;
		label = StringResources.GetString(923233165);
		this.depth = depth;
		figureName = name;
		this.members = members;
	}

	/// <summary>
	/// Writes the depth, the name, the count and the entry number of each member, ';' closing the last
	/// field.
	/// </summary>
	public override void WriteFlagEntry(Dictionary<string, int> entries)
	{
		base.WriteFlagEntry(entries);
		AppendNumber(depth, ',');
		AppendText(figureName, ',');
		if (members.Length == 0)
		{
			AppendNumber(0, ';');
			return;
		}
		AppendNumber(members.Length, ',');
		for (int i = 0; i < members.Length - 1; i++)
			AppendNumber(members[i].GetNumber(), ',');
		AppendNumber(members[members.Length - 1].GetNumber(), ';');
	}
}
