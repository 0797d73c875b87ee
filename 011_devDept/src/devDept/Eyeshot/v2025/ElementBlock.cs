/*
 * An entity holding parallel arrays of indices and flags, written as a count followed by
 * index/flag pairs and read back from the same comma-separated layout.
 */
using System.Collections.Generic;

namespace devDept.Eyeshot.v2025;

internal sealed class ElementBlock : Entity2
{
	public int[] Indices;

	public bool[] Flags;

	public ElementBlock(int[] indices, bool[] flags, string name)
		: base(StringResources.GetString(923234295), false, name, System.Drawing.Color.Black)
	{
		Indices = indices;
		Flags = flags;
		base.isFlagged = 514;
		base.label = StringResources.GetString(923233205);
	}

	public ElementBlock(int a, int b, int c, int d, bool e, bool f, int g)
		: base(a, b, c, d, e, f, g)
	{
	}

	/// <summary>
	/// Requires a non-empty Indices and a Flags array at least as long; only the last flag ends
	/// with ';'. Example: Indices {4, 7} writes 2, 4, flag, 7, flag;
	/// </summary>
	public override void WriteFlagEntry(Dictionary<string, int> entries)
	{
		base.WriteFlagEntry(entries);
		int count = Indices.Length;
		AppendNumber(count, ',');
		checked
		{
			for (int i = 0; i < count - 1; i++)
			{
				AppendNumber(Indices[i], ',');
				AppendFlag(Flags[i], ',');
			}
			AppendNumber(Indices[count - 1], ',');
			AppendFlag(Flags[count - 1], ';');
		}
	}

	public override void ProcessChildren(string line, List<Entity2> entities)
	{
		// fields[1] holds the count, entry i is at fields[2+2i] and its flag at fields[3+2i], so a
		// count of 2 reads fields 2 to 5. A flag is true only when it parses to 1.
		string[] fields = Entity2.SplitFields(line);
		int count = StringCodec.ParseLengthPrefix(fields[1]);
		Indices = new int[checked(count - 1 + 1)];
		Flags = new bool[checked(count - 1 + 1)];
		int firstIndex = 0;
		checked
		{
			int lastIndex = count - 1;
			for (int i = firstIndex; i <= lastIndex; i++)
			{
				Indices[i] = StringCodec.ParseLengthPrefix(fields[2 + i * 2]);
				Flags[i] = StringCodec.ParseLengthPrefix(fields[3 + i * 2]) == 1;
			}
		}
	}
}
