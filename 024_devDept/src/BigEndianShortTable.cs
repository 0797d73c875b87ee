/*
 * Holds unsigned 16-bit values read big-endian from a byte list, or maps each position to itself
 * when built without bytes. ValueAt returns 0 for any position outside the table.
 */
using System.Collections.Generic;

internal sealed class BigEndianShortTable
{
	private readonly bool _identity;
	private readonly int[] _values;

	public BigEndianShortTable()
	{
		_identity = true;
		_values = null;
	}

	public BigEndianShortTable(IReadOnlyList<byte> bytes)
	{
		// An odd trailing byte is ignored; bytes 0x01, 0x02 give the single value 258.
		var count = bytes.Count / 2;
		_values = new int[count];
		var index = 0;
		for (var i = 0; i < count; i++)
		{
			var shorts = (bytes[index] << 8) | bytes[index + 1];
			_values[i] = shorts;
			index += 2;
		}
	}

	public int? ValueAt(int position)
	{
		if (this._identity)
			return new int?(position);
		if (position >= this._values.Length || position < 0)
			return new int?(0);
		return new int?(this._values[position]);
	}
}
