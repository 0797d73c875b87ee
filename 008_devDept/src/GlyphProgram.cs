/*
 * Keeps a glyph byte buffer with its offset table and key/offset entries, all required to be
 * non-null. The arrays are kept as passed rather than copied. The highest glyph index is derived
 * from the offset count, and the offsets can be widened to longs.
 */
using System;

internal sealed class GlyphProgram
{
	private readonly byte[] bytes;
	private readonly uint[] offsets;
	private readonly KeyOffset[] entries;

	public GlyphProgram(byte[] bytes, uint[] offsets, KeyOffset[] entries)
	{
		this.bytes = bytes ?? throw new ArgumentNullException(ResourceStrings.GetString(984709146));
		this.offsets = offsets ?? throw new ArgumentNullException(ResourceStrings.GetString(984709135));
		this.entries = entries ?? throw new ArgumentNullException(ResourceStrings.GetString(984709120));
	}

	public byte[] GetBytes()
	{
		return bytes;
	}

	public uint[] GetOffsets()
	{
		return offsets;
	}

	public KeyOffset[] GetEntries()
	{
		return entries;
	}

	public ushort GetMaxIndex()
	{
		// With n offsets the highest index is n - 1, e.g. 5 offsets give 4. An empty array gives
		// -1, which an unchecked ushort cast turns into 65535.
		return (ushort)(GetOffsets().Length - 1);
	}

	public long[] ToLongArray()
	{
		// Each uint offset widens to long without loss.
		long[] result = new long[GetOffsets().Length];
		for (int i = 0; i < GetOffsets().Length; i++)
			result[i] = GetOffsets()[i];
		return result;
	}

	public override string ToString()
	{
		return string.Format(ResourceStrings.GetString(984709173), GetMaxIndex(), GetBytes().Length);
	}
}
