/*
 * Holds a four-character tag and three unsigned values, and writes them to a stream as 16 bytes.
 * The tag's characters go first as single bytes, then the first, second and third values in
 * big-endian order. The constructor rejects a null tag or one that isn't exactly four characters
 * long.
 */
using System;
using System.Diagnostics;
using System.IO;

internal struct FourCcTag : IStreamLoader
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly string m_tag;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly uint m_offset;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly uint m_length;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly uint m_version;

	public FourCcTag(string tag, uint offset, uint length, uint version)
	{
		if (tag == null)
		{
			throw new ArgumentNullException(StringTable.GetString(-908895564));
		}
		if (tag.Length != 4)
		{
			throw new ArgumentException(StringTable.GetString(-908895569) + tag + StringTable.GetString(-908939513), StringTable.GetString(-908895520));
		}
		m_tag = tag;
		m_offset = offset;
		m_length = length;
		m_version = version;
	}

	public string GetFourCc()
	{
		return m_tag;
	}

	public uint GetFirstValue()
	{
		return m_offset;
	}

	public uint GetSecondValue()
	{
		return m_length;
	}

	public uint GetThirdValue()
	{
		return m_version;
	}

	/// <summary>
	/// Creates a tag whose three values are all zero.
	/// </summary>
	public static FourCcTag FromFourCc(string tag)
	{
		return new FourCcTag(tag, 0u, 0u, 0u);
	}

	public void Load(Stream dest)
	{
		for (int i = 0; i < GetFourCc().Length; i++)
		{
			// Each char is cast to a byte, which keeps only its low 8 bits, so the tag always
			// takes exactly four bytes.
			dest.WriteByte((byte)GetFourCc()[i]);
		}
		BinaryWriterHelper.WriteUInt32BigEndian(dest, GetFirstValue());
		BinaryWriterHelper.WriteUInt32BigEndian(dest, GetSecondValue());
		BinaryWriterHelper.WriteUInt32BigEndian(dest, GetThirdValue());
	}

	public override string ToString()
	{
		// The text lists the values as second, third, first, which is not the order Load writes
		// them in.
		return string.Format("[SplitterRecord: tag={0}, length={1}, version={2}, offset={3}]", GetFourCc(), GetSecondValue(), GetThirdValue(), GetFirstValue());
	}
}
