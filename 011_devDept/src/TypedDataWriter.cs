/*
 * Collects a fixed number of values of one element kind under a name and encodes them into a byte
 * array, or into a string list for text. SetType chooses the kind from a CLR type and validates
 * the setup against the archive, and it must come before any write. Each Write method checks the
 * cursor against count, allocates Bytes on first use as count * elementSize, stores one value at
 * position * elementSize and advances the cursor. ResetPosition rewinds the cursor, so later
 * writes overwrite from the start.
 */
using System;
using System.Collections.Generic;

internal sealed class TypedDataWriter
{
	private ArchiveReader archive;

	private string name;

	private DataKind dataType;

	private char[] typeName;

	/// <summary>
	/// Number of values the writer accepts; writes at or past it throw.
	/// </summary>
	private ulong count;

	private bool fixedLength;

	private bool scaled;

	/// <summary>
	/// Byte width of one slot, supplied by the caller rather than derived from the kind; e.g. Int32
	/// with a size of 8 fills bytes 0 to 3 of each slot and leaves 4 to 7 zero.
	/// </summary>
	private ulong elementSize;

	private int position;

	private List<string> strings;

	public byte[] Bytes;

	/// <summary>
	/// Until SetType runs, the kind defaults to Int32 and the type name is null, which Validate
	/// rejects for any non-text kind.
	/// </summary>
	public TypedDataWriter(ArchiveReader reader, string dataName, ulong valueCount, bool isFixedLength, bool isScaled)
	{
		archive = reader;
		name = dataName;
		dataType = DataKind.Int32;
		count = valueCount;
		fixedLength = isFixedLength;
		scaled = isScaled;
		typeName = null;
	}

	public void SetType(Type type, ulong size)
	{
		typeName = new char[type.ToString().Length];
		typeName = type.ToString().ToCharArray();
		elementSize = size;
		// A type outside this list keeps the previous kind, which is Int32 for a fresh writer.
		if (type == typeof(sbyte))
		{
			dataType = DataKind.Int8;
		}
		else if (type == typeof(byte))
		{
			dataType = DataKind.UInt8;
		}
		else if (type == typeof(short))
		{
			dataType = DataKind.Int16;
		}
		else if (type == typeof(ushort))
		{
			dataType = DataKind.UInt16;
		}
		else if (type == typeof(int))
		{
			dataType = DataKind.Int32;
		}
		else if (type == typeof(uint))
		{
			dataType = DataKind.UInt32;
		}
		else if (type == typeof(long))
		{
			dataType = DataKind.Int64;
		}
		else if (type == typeof(bool))
		{
			dataType = DataKind.Boolean;
		}
		else if (type == typeof(double))
		{
			dataType = DataKind.Double;
		}
		else if (type == typeof(float))
		{
			dataType = DataKind.Float;
		}
		else if (type == typeof(string))
		{
			dataType = DataKind.Text;
			if (strings == null)
			{
				// Text values get a list of count null entries, filled by index as WriteString
				// advances; an existing list is kept.
				strings = new List<string>(new string[count]);
			}
		}
		Validate();
	}

	public string GetName()
	{
		return name;
	}

	/// <summary>
	/// Requires an open archive and hands the name to ParsePath; a non-text kind needs a type name
	/// and a nonzero element size, while text needs the string list.
	/// </summary>
	private void Validate()
	{
		if (!archive.IsOpen())
		{
			throw new Exception(StringResources.GetString(922953654));
		}
		archive.ParsePath(name);
		if (dataType != DataKind.Text)
		{
			if (typeName == null)
			{
				throw new Exception();
			}
			if (elementSize == 0L)
			{
				throw new Exception();
			}
		}
		else if (strings == null)
		{
			throw new Exception();
		}
	}

	public ulong GetCount()
	{
		return count;
	}

	/// <summary>
	/// Throws on the first of name, kind, count, fixed-length flag or element size that differs;
	/// the scaled flag and type name are not compared.
	/// </summary>
	public void CheckMatches(TypedDataWriter other)
	{
		if (name != other.GetName())
		{
			throw new Exception();
		}
		if (dataType != other.GetDataType())
		{
			throw new Exception();
		}
		if (count != other.GetCount())
		{
			throw new Exception();
		}
		if (fixedLength != other.GetIsFixedLength())
		{
			throw new Exception();
		}
		if (elementSize != other.GetElementSize())
		{
			throw new Exception();
		}
	}

	public ulong GetElementSize()
	{
		return elementSize;
	}

	public bool GetIsFixedLength()
	{
		return fixedLength;
	}

	public DataKind GetDataType()
	{
		return dataType;
	}

	public ArchiveReader GetWriter()
	{
		return archive;
	}

	/// <summary>
	/// Rewinds the cursor without clearing Bytes or the string list, so earlier values remain until
	/// overwritten.
	/// </summary>
	public void ResetPosition()
	{
		position = 0;
	}

	public ulong GetPosition()
	{
		return (ulong)position;
	}

	public void WriteFloat(float value)
	{
		WriteValue(value);
	}

	public void WriteDouble(double value)
	{
		WriteValue(value);
	}

	/// <summary>
	/// The value arrives boxed and is converted with Convert, which rounds a double to the nearest
	/// integer with ties to even: writing 2.5 to an Int32 stores 2, while 3.5 stores 4.
	/// </summary>
	private void WriteValue(object value)
	{
		if (position >= (int)count)
		{
			throw new Exception(StringResources.GetString(922953625));
		}
		int offset = position * (int)elementSize;
		if (Bytes == null)
		{
			Bytes = new byte[count * elementSize];
		}
		switch (dataType)
		{
		case DataKind.Int8:
			Bytes[offset] = (byte)(sbyte)Convert.ToInt64(value);
			break;
		case DataKind.UInt8:
			// Convert.ToUInt64 throws OverflowException for values that round below zero, so
			// unsigned kinds reject them here rather than wrapping.
			Bytes[offset] = (byte)Convert.ToUInt64(value);
			break;
		case DataKind.Int16:
		{
			short shortValue = (short)Convert.ToInt64(value);
			Bytes[offset] = (byte)shortValue;
			// Integer kinds are laid out little-endian by shifting, low byte first; e.g. Int16
			// value 0x1234 stores 0x34 then 0x12.
			Bytes[offset + 1] = (byte)(shortValue >> 8);
			break;
		}
		case DataKind.UInt16:
		{
			ushort ushortValue = (ushort)Convert.ToUInt64(value);
			Bytes[offset] = (byte)ushortValue;
			Bytes[offset + 1] = (byte)(ushortValue >> 8);
			break;
		}
		case DataKind.Int32:
		{
			int intValue = (int)Convert.ToInt64(value);
			Bytes[offset] = (byte)intValue;
			Bytes[offset + 1] = (byte)(intValue >> 8);
			Bytes[offset + 2] = (byte)(intValue >> 16);
			Bytes[offset + 3] = (byte)(intValue >> 24);
			break;
		}
		case DataKind.UInt32:
		{
			uint uintValue = (uint)Convert.ToUInt64(value);
			Bytes[offset] = (byte)uintValue;
			Bytes[offset + 1] = (byte)(uintValue >> 8);
			Bytes[offset + 2] = (byte)(uintValue >> 16);
			Bytes[offset + 3] = (byte)(uintValue >> 24);
			break;
		}
		case DataKind.Int64:
		{
			long longValue = Convert.ToInt64(value);
			Bytes[offset] = (byte)longValue;
			Bytes[offset + 1] = (byte)(longValue >> 8);
			Bytes[offset + 2] = (byte)(longValue >> 16);
			Bytes[offset + 3] = (byte)(longValue >> 24);
			Bytes[offset + 4] = (byte)(longValue >> 32);
			Bytes[offset + 5] = (byte)(longValue >> 40);
			Bytes[offset + 6] = (byte)(longValue >> 48);
			Bytes[offset + 7] = (byte)(longValue >> 56);
			break;
		}
		case DataKind.Boolean:
			// Any nonzero value, including a fraction such as 0.1, stores 1.
			Bytes[offset] = (byte)((Convert.ToDouble(value) != 0.0) ? 1u : 0u);
			break;
		case DataKind.Float:
		{
			// Floating kinds take BitConverter's bytes, which follow the machine's byte order
			// rather than the explicit little-endian shifts used for integers.
			byte[] floatBytes = BitConverter.GetBytes(Convert.ToSingle(value));
			Bytes[offset] = floatBytes[0];
			Bytes[offset + 1] = floatBytes[1];
			Bytes[offset + 2] = floatBytes[2];
			Bytes[offset + 3] = floatBytes[3];
			break;
		}
		case DataKind.Double:
		{
			byte[] doubleBytes = BitConverter.GetBytes(Convert.ToDouble(value));
			Bytes[offset] = doubleBytes[0];
			Bytes[offset + 1] = doubleBytes[1];
			Bytes[offset + 2] = doubleBytes[2];
			Bytes[offset + 3] = doubleBytes[3];
			Bytes[offset + 4] = doubleBytes[4];
			Bytes[offset + 5] = doubleBytes[5];
			Bytes[offset + 6] = doubleBytes[6];
			Bytes[offset + 7] = doubleBytes[7];
			break;
		}
		case DataKind.Text:
			throw new Exception(StringResources.GetString(922953602));
		default:
			throw new Exception(StringResources.GetString(922953568));
		}
		position++;
	}

	public void WriteScaled(long value, double scale, double shift)
	{
		// A writer built without the scaled flag ignores scale and shift and stores the raw value
		// through WriteInteger.
		if (!scaled)
		{
			WriteInteger(value);
			return;
		}
		if (position >= (int)count)
		{
			throw new Exception(StringResources.GetString(922953527));
		}
		if (Bytes == null)
		{
			Bytes = new byte[count * elementSize];
		}
		int offset = position * (int)elementSize;
		// Floating kinds keep value * scale + shift as is; other kinds round half up with Floor(x
		// + 0.5), e.g. 7 * 0.5 = 3.5 becomes 4 and -7 * 0.5 = -3.5 becomes -3.
		double scaledValue = ((dataType == DataKind.Float || dataType == DataKind.Double) ? (value * scale + shift) : Math.Floor(value * scale + shift + 0.5));
		switch (dataType)
		{
		case DataKind.Int8:
			Bytes[offset] = (byte)(sbyte)scaledValue;
			break;
		case DataKind.UInt8:
			Bytes[offset] = (byte)scaledValue;
			break;
		case DataKind.Int16:
		{
			short shortValue = (short)scaledValue;
			Bytes[offset] = (byte)shortValue;
			Bytes[offset + 1] = (byte)(shortValue >> 8);
			break;
		}
		case DataKind.UInt16:
		{
			ushort ushortValue = (ushort)scaledValue;
			Bytes[offset] = (byte)ushortValue;
			Bytes[offset + 1] = (byte)(ushortValue >> 8);
			break;
		}
		case DataKind.Int32:
		{
			int intValue = (int)scaledValue;
			Bytes[offset] = (byte)intValue;
			Bytes[offset + 1] = (byte)(intValue >> 8);
			Bytes[offset + 2] = (byte)(intValue >> 16);
			Bytes[offset + 3] = (byte)(intValue >> 24);
			break;
		}
		case DataKind.UInt32:
		{
			uint uintValue = (uint)scaledValue;
			Bytes[offset] = (byte)uintValue;
			Bytes[offset + 1] = (byte)(uintValue >> 8);
			Bytes[offset + 2] = (byte)(uintValue >> 16);
			Bytes[offset + 3] = (byte)(uintValue >> 24);
			break;
		}
		case DataKind.Int64:
		{
			long longValue = (long)scaledValue;
			Bytes[offset] = (byte)longValue;
			Bytes[offset + 1] = (byte)(longValue >> 8);
			Bytes[offset + 2] = (byte)(longValue >> 16);
			Bytes[offset + 3] = (byte)(longValue >> 24);
			Bytes[offset + 4] = (byte)(longValue >> 32);
			Bytes[offset + 5] = (byte)(longValue >> 40);
			Bytes[offset + 6] = (byte)(longValue >> 48);
			Bytes[offset + 7] = (byte)(longValue >> 56);
			break;
		}
		case DataKind.Boolean:
			Bytes[offset] = (byte)((scaledValue != 0.0) ? 1u : 0u);
			break;
		case DataKind.Float:
		{
			float floatValue = (float)scaledValue;
			// A scaled result beyond float range, such as 1e40, becomes infinity in the cast and
			// is rejected.
			if (float.IsNaN(floatValue) || float.IsInfinity(floatValue))
			{
				throw new Exception(StringResources.GetString(922953501));
			}
			Buffer.BlockCopy(BitConverter.GetBytes(floatValue), 0, Bytes, offset, 4);
			break;
		}
		case DataKind.Double:
		{
			double doubleValue = scaledValue;
			if (double.IsNaN(doubleValue) || double.IsInfinity(doubleValue))
			{
				throw new Exception(StringResources.GetString(922953475));
			}
			Buffer.BlockCopy(BitConverter.GetBytes(doubleValue), 0, Bytes, offset, 8);
			break;
		}
		}
		position++;
	}

	public void WriteInteger(long value)
	{
		if (position >= (int)count)
		{
			throw new Exception(StringResources.GetString(922953625));
		}
		int offset = position * (int)elementSize;
		if (Bytes == null)
		{
			Bytes = new byte[count * elementSize];
		}
		switch (dataType)
		{
		case DataKind.Int8:
			// The 8-bit kinds keep only the low byte, so 300 stores 44 and -1 stores 255.
			Bytes[offset] = (byte)value;
			break;
		case DataKind.UInt8:
			Bytes[offset] = (byte)value;
			break;
		case DataKind.Int16:
		{
			short shortValue = (short)value;
			Bytes[offset] = (byte)shortValue;
			Bytes[offset + 1] = (byte)(shortValue >> 8);
			break;
		}
		case DataKind.UInt16:
		{
			ushort ushortValue = (ushort)value;
			Bytes[offset] = (byte)ushortValue;
			Bytes[offset + 1] = (byte)(ushortValue >> 8);
			break;
		}
		case DataKind.Int32:
		{
			int intValue = (int)value;
			Bytes[offset] = (byte)intValue;
			Bytes[offset + 1] = (byte)(intValue >> 8);
			Bytes[offset + 2] = (byte)(intValue >> 16);
			Bytes[offset + 3] = (byte)(intValue >> 24);
			break;
		}
		case DataKind.UInt32:
		{
			uint uintValue = (uint)value;
			Bytes[offset] = (byte)uintValue;
			Bytes[offset + 1] = (byte)(uintValue >> 8);
			Bytes[offset + 2] = (byte)(uintValue >> 16);
			Bytes[offset + 3] = (byte)(uintValue >> 24);
			break;
		}
		case DataKind.Int64:
		{
			long longValue = value;
			Bytes[offset] = (byte)longValue;
			Bytes[offset + 1] = (byte)(longValue >> 8);
			Bytes[offset + 2] = (byte)(longValue >> 16);
			Bytes[offset + 3] = (byte)(longValue >> 24);
			Bytes[offset + 4] = (byte)(longValue >> 32);
			Bytes[offset + 5] = (byte)(longValue >> 40);
			Bytes[offset + 6] = (byte)(longValue >> 48);
			Bytes[offset + 7] = (byte)(longValue >> 56);
			break;
		}
		case DataKind.Boolean:
			Bytes[offset] = ((value != 0L) ? ((byte)1) : ((byte)0));
			break;
		case DataKind.Float:
		{
			// Converting a long to float can drop low bits; 16777217 is stored as 16777216.
			float floatValue = value;
			if (float.IsNaN(floatValue) || float.IsInfinity(floatValue))
			{
				throw new Exception(StringResources.GetString(922953448));
			}
			Buffer.BlockCopy(BitConverter.GetBytes(floatValue), 0, Bytes, offset, 4);
			break;
		}
		case DataKind.Double:
		{
			double doubleValue = value;
			if (double.IsNaN(doubleValue) || double.IsInfinity(doubleValue))
			{
				throw new Exception(StringResources.GetString(922953421));
			}
			Buffer.BlockCopy(BitConverter.GetBytes(doubleValue), 0, Bytes, offset, 8);
			break;
		}
		case DataKind.Text:
			throw new Exception(StringResources.GetString(922953602));
		default:
			throw new Exception(StringResources.GetString(922953568));
		}
		position++;
	}

	/// <summary>
	/// Text writes go only to the string list, never to Bytes, and share the same position cursor
	/// and count limit.
	/// </summary>
	public void WriteString(string value)
	{
		if (dataType != DataKind.Text)
		{
			throw new Exception();
		}
		if (position >= (int)count)
		{
			throw new Exception();
		}
		strings[position] = value;
		position++;
	}
}
