/*
 * Holds a byte array, a uint offset array and a TableEntry array, each required to be non-null,
 * and hands each one back without copying.
 */
using System;

internal sealed class PackedTable
{
	private readonly byte[] bytes;

	private readonly uint[] offsets;

	private readonly TableEntry[] entries;

	public PackedTable(byte[] encodedString, uint[] charCodes, TableEntry[] cids)
	{
		bytes = encodedString ?? throw new ArgumentNullException(StringTable.plg(-908902016));
		offsets = charCodes ?? throw new ArgumentNullException(StringTable.plg(-908901893));
		entries = cids ?? throw new ArgumentNullException("cids");
	}

	public byte[] GetBytes() => bytes;

	public uint[] GetOffsets() => offsets;

	public TableEntry[] GetEntries() => entries;

	/// <summary>
	/// One less than the offset count, cast to ushort. For example, 5 offsets give 4, which
	/// ToString prints as '4:' followed by the byte count.
	/// </summary>
	public ushort GetLastIndex() => (ushort) (GetOffsets().Length - 1);

	public long[] GetOffsetsAsLong()
	{
		long[] array = new long[GetOffsets().Length];
		for (int b = 0; b < GetOffsets().Length; b++) {
			array[b] = GetOffsets()[b];
		}
		return array;
	}

	public override string ToString()
	{
		return $"{GetLastIndex()}:{GetBytes().Length}";
	}
}
