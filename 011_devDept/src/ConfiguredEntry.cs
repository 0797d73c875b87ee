/*
 * When tag is 15, reads a count and that many indices from a comma-separated record and makes the
 * matching entities visible.
 */
using System;
using System.Collections.Generic;

internal sealed class ConfiguredEntry : Entity2
{
	public ConfiguredEntry(int arg0, int arg1, int arg2, int arg3, bool option0, bool option1, int arg4)
		: base(arg0, arg1, arg2, arg3, option0, option1, arg4)
	{
		isFlagged = 402;
		label = StringResources.GetString(923233344);
	}

	public override void ProcessChildren(string record, List<Entity2> entities)
	{
		string[] fields = record.TrimEnd(';').Split(new[] { ',' }, StringSplitOptions.None);
		if (tag != 15)
		{
			return;
		}
		int count = StringCodec.ParseLengthPrefix(fields[1]);
		int[] indices = new int[count];
		for (int i = 0; i < count; i++)
		{
			indices[i] = StringCodec.ParseLengthPrefix(fields[2 + i]);
			// Each index is halved first, so a parsed 6 shows entities[3].
			entities[indices[i] / 2].SetVisible(true);
		}
	}
}
