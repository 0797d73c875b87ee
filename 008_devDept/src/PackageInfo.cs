/*
 * Holds a package's descriptive metadata and decodes its packed version and date into Version and
 * DateTime values.
 */
using System;
using System.Diagnostics;

internal sealed class PackageInfo
{
	public string Title;

	public string Publisher;

	public string Description;

	internal long PackedVersion;

	public int Major;

	public int Minor;

	public int Build;

	public int Revision;

	public Guid Id;

	public int PackedDate;

	public bool HasDate()
	{
		// A value of one still counts as a date here, though ToDateTime maps it to MinValue.
		return PackedDate != 0;
	}

	public Version ToVersion()
	{
		// Splits the 64-bit value into four 16-bit fields, most significant first, so
		// 0x0001000200030004 becomes 1.2.3.4.
		return new Version((int)((PackedVersion >> 48) & 0xFFFFu), (int)((PackedVersion >> 32) & 0xFFFFu), (int)((PackedVersion >> 16) & 0xFFFFu), (int)(PackedVersion & 0xFFFFu));
	}

	public DateTime ToDateTime()
	{
		// Zero means no date and yields MaxValue, and one yields MinValue; otherwise bits above 16
		// are added to 1999, bits 8–15 give the month and bits 0–7 the day, so 0x00190C1F decodes
		// to 2024-12-31.
		if (PackedDate != 0)
		{
			if (PackedDate != 1)
			{
				return new DateTime(1999 + (PackedDate >> 16), (PackedDate & 0xFF00) >> 8, PackedDate & 0xFF);
			}
			return DateTime.MinValue;
		}
		return DateTime.MaxValue;
	}

	internal void ResetBlock(ref ByteBlock block)
	{
		block.Clear();
	}

	internal struct ByteBlock
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte Leading;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte Trailing;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte Flags;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public long Signature;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Marker;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Length;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Offset;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Checksum;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Guid Identifier;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Tag;

		internal void Clear()
		{
		}
	}
}
