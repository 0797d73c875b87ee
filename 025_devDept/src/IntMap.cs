/*
 * Wraps an int-to-int dictionary that can be read from a ByteReader as a run of key/value pairs.
 * Also declares NativeBlock, a record with sequential field layout.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal sealed class IntMap
{
	public IntMap(Dictionary<int, int> pairs)
	{
		this.pairs = pairs;
	}

	public Dictionary<int, int> GetPairs()
	{
		return this.pairs;
	}

	public void SetPair(int key, int value)
	{
		this.pairs[key] = value;
	}

	public static IntMap ReadPairs(ByteReader reader)
	{
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		// Reads until a key of 0, so 0 is never stored as a key here; a repeated key keeps its
		// last value.
		while (true)
		{
			int key = reader.hsr();
			if (key == 0)
			{
				break;
			}
			dictionary[key] = reader.hsr();
		}
		return new IntMap(dictionary);
	}

	private Dictionary<int, int> pairs;
}

[StructLayout(LayoutKind.Sequential)]
internal sealed class NativeBlock
{
	public yd Header;

	public uint Flags;

	public TrailerRecord[] Items;

	public DataBinding Data;
}
