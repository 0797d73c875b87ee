using System.Collections.Generic;

/// <summary>
/// A block written as a subfigure definition (308): its nesting depth, its name and the entries of the
/// entities it holds, which it takes as its dependents.
/// </summary>
internal sealed class SubfigureDefinition : Entity2
{
	private int depth;
	private string figureName;
	private readonly Entity2[] members;
	private int[] memberPointers = new int[0];

	public SubfigureDefinition(int depth, string name, Entity2[] members, string layer)
		: base(StringResources.GetString(923233180), false, layer, System.Drawing.Color.Empty)
	{
		isFlagged = 308;
		label = StringResources.GetString(923233165);
		this.depth = depth;
		figureName = name;
		this.members = members;
	}

	public SubfigureDefinition(int sequence, int color, int level, int matrix, bool marked, bool visible, int form)
		: base(sequence, color, level, matrix, marked, visible, form)
	{
	}

	/// <summary>The name of the block, read from the file.</summary>
	public string GetFigureName()
	{
		return figureName;
	}

	/// <summary>The directory entry numbers of the members, read from the file.</summary>
	public int[] GetMemberPointers()
	{
		return memberPointers;
	}

	/// <summary>
	/// Reads the depth, the name, the count and the member entries; the members become dependents of
	/// the definition, so they are read into its block only.
	/// </summary>
	public override void ProcessChildren(string line, List<Entity2> entities)
	{
		string[] fields = SplitFields(line);
		depth = StringCodec.ParseLengthPrefix(fields[1]);
		figureName = fields[2];
		int count = StringCodec.ParseLengthPrefix(fields[3]);
		memberPointers = new int[count];
		for (int i = 0; i < count; i++)
		{
			memberPointers[i] = StringCodec.ParseLengthPrefix(fields[4 + i]);
			SelectHalfway(memberPointers[i], entities);
		}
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
		if (members == null || members.Length == 0)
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
