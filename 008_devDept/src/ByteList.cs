/*
 * Keeps a growable byte list whose entries are stored through EncodeByte and read back through
 * DecodeByte, each given the byte's index. Writing past the end pads with encoded zeros: with
 * three bytes stored, SetByte at index 5 adds zeros at 3 and 4, then the value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed partial class ByteList : SecureValueBase, IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private List<byte> bytes = new List<byte>();

	public ByteList()
	{
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetLength()
	{
		return bytes.Count;
	}

	public void ClearAll()
	{
		bytes.Clear();
	}

	public SecureValueBase CreateEmpty()
	{
		return new ByteList();
	}

	public void Dispose()
	{
		ClearAll();
		bytes = null;
	}

	public void GetByte(int index, out byte value)
	{
		value = DecodeByte(bytes[index], index);
	}

	public void SetByte(int index, ref byte value)
	{
		int count = bytes.Count;
		while (true)
		{
			if (count <= index)
			{
				if (count != index)
				{
					bytes.Add(EncodeByte(0, count));
					count++;
					continue;
				}
				bytes.Add(EncodeByte(value, count));
			}
			else
			{
				bytes[index] = EncodeByte(value, index);
			}
			break;
		}
	}
}
