/*
 * A graph node that wraps a Data block together with a mode, a float value and a long offset; its
 * count, indices and ranges come straight from the Data. Read parses the fields from a Reader in a
 * fixed order: data, mode, value, offset. Clone rebuilds the node with cloned Data and recursively
 * cloned children.
 */
using System;

internal sealed class ProfileData : GraphNode
{
	private Data data;

	private int mode;

	private float value;

	private long offset;

	public ProfileData(Data data, int mode, float value, long offset)
	{
		this.data = data;
		this.mode = mode;
		this.value = value;
		this.offset = offset;
	}

	public override int GetCount()
	{
		return data.GetCount();
	}

	public override int[] GetIndices()
	{
		return data.GetIndices();
	}

	public override int[] GetRanges()
	{
		return data.GetRanges();
	}

	public override GraphNode Clone(GraphNode parent)
	{
		ProfileData profileData = new ProfileData(data.Clone(), mode, value, offset);
		// Dependencies and mappings are handed over as the getters return them, and each child is
		// cloned with the new node as its parent.
		profileData.SetDependencies(GetDependencies());
		profileData.SetMappings(GetMappings());
		profileData.SetParent(parent);
		foreach (GraphNode item in GetChildren())
		{
			profileData.AddChild(item.Clone(profileData));
		}
		return profileData;
	}

	public static ProfileData Read(Reader reader)
	{
		ByteReader input = reader.GetByteReader();
		Data data = Data.Read(reader, false);
		// Streams older than version 9.0 carry neither mode nor offset, so both stay -1. Newer
		// streams must store a mode of 0, 1 or 2, and mode 1 omits the offset.
		int mode = -1;
		if (reader.GetVersion() >= 9.0)
		{
			mode = input.ReadInt32();
			if (mode < 0 || mode > 2)
			{
				throw new ArgumentException(StringLookup.GetString(1159824834) + mode);
			}
		}
		float value = input.ReadSingle();
		long offset = -1L;
		if (reader.GetVersion() >= 9.0 && mode != 1)
		{
			offset = input.ReadInt64();
		}
		return new ProfileData(data, mode, value, offset);
	}
}
