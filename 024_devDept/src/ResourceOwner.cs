/*
 * A four-character code kept in one uint, first character in the lowest byte. It converts
 * implicitly to and from uint, int and string, compares and hashes by the raw value, and formats
 * either as its four characters or as a number. The int constructor and int conversions
 * reinterpret the bits without overflow checks.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct ResourceOwner : IEquatable<ResourceOwner>, IFormattable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private uint value;

	public ResourceOwner(string fourCc)
	{
		// Exactly four characters are required; any other length throws ArgumentException naming
		// the parameter, and a null string fails on Length.
		if (fourCc.Length != 4)
		{
			throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, StringTable.GetString(873913356), new object[] { fourCc }), StringTable.GetString(873913521));
		}
		// The first character goes into the lowest byte, so "abcd" gives 0x64636261. A character
		// above 0xFF overlaps the next character's byte.
		value = (uint)fourCc[3] << 24 | (uint)fourCc[2] << 16 | (uint)fourCc[1] << 8 | fourCc[0];
	}

	public ResourceOwner(char first, char second, char third, char fourth)
	{
		value = (uint)fourth << 24 | (uint)third << 16 | (uint)second << 8 | first;
	}

	public ResourceOwner(uint value)
	{
		this.value = value;
	}

	public ResourceOwner(int value)
	{
		// unchecked keeps the bits, so -1 becomes 0xFFFFFFFF.
		this.value = unchecked((uint)value);
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly ResourceOwner Empty = new ResourceOwner(0);

	public static implicit operator uint(ResourceOwner fourCc)
	{
		return fourCc.value;
	}

	public static implicit operator int(ResourceOwner fourCc)
	{
		return unchecked((int)fourCc.value);
	}

	public static implicit operator ResourceOwner(uint value)
	{
		return new ResourceOwner(value);
	}

	public static implicit operator ResourceOwner(int value)
	{
		return new ResourceOwner(value);
	}

	public static implicit operator string(ResourceOwner fourCc)
	{
		return fourCc.ToString();
	}

	public static implicit operator ResourceOwner(string fourCc)
	{
		return new ResourceOwner(fourCc);
	}

	public override string ToString()
	{
		// Each byte, low to high, becomes one char, undoing the packing for characters up to 0xFF.
		return string.Format(StringTable.GetString(873898711), new object[]
		{
			new string(new char[]
			{
				(char)(value & 255u),
				(char)(value >> 8 & 255u),
				(char)(value >> 16 & 255u),
				(char)(value >> 24 & 255u)
			})
		});
	}

	public bool Equals(ResourceOwner other)
	{
		return value == other.value;
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		// Only a boxed ResourceOwner can be equal; a boxed uint with the same value is not.
		return obj is ResourceOwner && Equals((ResourceOwner)obj);
	}

	public override int GetHashCode()
	{
		return unchecked((int)value);
	}

	public string ToString(string format, IFormatProvider formatProvider)
	{
		// A null or empty format becomes entry 873913532, the first format matched after
		// upper-casing; a match returns the character form, a second entry gives a numeric form,
		// and any other format goes straight to uint.ToString, which throws FormatException on one
		// it does not accept.
		if (string.IsNullOrEmpty(format))
		{
			format = StringTable.GetString(873913532);
		}
		if (formatProvider == null)
		{
			formatProvider = CultureInfo.CurrentCulture;
		}
		string upper = format.ToUpperInvariant();
		if (upper == StringTable.GetString(873913532))
		{
			return ToString();
		}
		if (upper == StringTable.GetString(873913508))
		{
			return value.ToString(StringTable.GetString(873913516), formatProvider);
		}
		return value.ToString(format, formatProvider);
	}

	public static bool operator ==(ResourceOwner left, ResourceOwner right)
	{
		return left.Equals(right);
	}

	public static bool operator !=(ResourceOwner left, ResourceOwner right)
	{
		return !left.Equals(right);
	}
}
