/*
 * Holds a record read from a ByteBuffer: a leading count kept as the kind, 32-bit flags and an
 * array of int entries. Clone copies the array through DataConversion.CloneArray.
 */
using System;

internal sealed class IndexRecord
{
	private int kind;

	private long flags;

	private int[] entries;

	public IndexRecord(int version, long flags, int[] assemblies)
	{
		this.kind = version;
		this.flags = flags;
		this.entries = assemblies;
	}

	public int GetKind()
	{
		return this.kind;
	}

	public int[] GetEntries()
	{
		return this.entries;
	}

	public IndexRecord Clone()
	{
		return new IndexRecord(this.kind, this.flags, DataConversion.CloneArray(this.entries));
	}

	/// <summary>
	/// Reads, in order, the kind and then, for scale 9.0 or above, a ushort that must equal 1
	/// (otherwise ArgumentException). It then reads the uint flags and a count n followed by n
	/// values. For example, a count of 3 reads three more values.
	/// </summary>
	public static IndexRecord Read(EntitySnapshot reader)
	{
		ByteBuffer buffer = reader.GetSource();
		int num = buffer.ReadCount();
		int num2 = -1;
		if (reader.GetScale() >= 9.0)
		{
			num2 = buffer.ReadUShortCount();
			if (num2 != 1)
			{
				throw new ArgumentException(StringResolver.Lookup(966225575) + num2);
			}
		}
		long flags = buffer.ReadUInt32();
		int[] array = new int[buffer.ReadCount()];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = buffer.ReadCount();
		}
		return new IndexRecord(num, flags, array);
	}
}
