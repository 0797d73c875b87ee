/*
 * Reads a record whose layout depends on the reader scale. At 9.0 and above it reads a ushort that
 * must be 1, a long and then either an sa payload or two skipped bytes plus a ShapeDescriptor.
 * Below 9.0 it reads a ushort that must be 1, an int and an IntQuad. The older constructor stores
 * nothing, so both getters then return null.
 */
using System;

internal sealed class StreamRecord
{
	private ShapeDescriptor primary;

	private sa secondary;

	public StreamRecord(int status, int err, IntQuad extendedError)
	{
	}

	public StreamRecord(int status, long err, ShapeDescriptor extendedError, sa data)
	{
		this.primary = extendedError;
		this.secondary = data;
	}

	public ShapeDescriptor GetPrimary()
	{
		return this.primary;
	}

	public sa GetSecondary()
	{
		return this.secondary;
	}

	public static StreamRecord Read(EntitySnapshot reader)
	{
		// Uses the layout without data, so the newer layout reads a ShapeDescriptor in its
		// non-extended form.
		return StreamRecord.Read(reader, false, false, false);
	}

	public static StreamRecord Read(EntitySnapshot reader, bool hasData, bool extended, bool reserved)
	{
		ByteBuffer buffer = reader.GetSource();
		if (reader.GetScale() >= 9.0)
		{
			int num = buffer.ReadUShortCount();
			if (num != 1)
			{
				throw new ArgumentException(StringResolver.Lookup(966225575) + num);
			}
			long err = buffer.ReadLongValue();
			ShapeDescriptor extendedError = null;
			sa data = null;
			// With hasData set, the sa payload is read and the descriptor stays null. Otherwise
			// the payload stays null.
			if (hasData)
			{
				data = sa.fng(reader, extended);
			}
			else
			{
				buffer.ReadByteArray(2);
				extendedError = ShapeDescriptor.ReadDescriptor(reader, extended);
			}
			return new StreamRecord(num, err, extendedError, data);
		}
		int num2 = buffer.ReadUShortCount();
		if (num2 != 1)
		{
			throw new ArgumentException(StringResolver.Lookup(966225575) + num2);
		}
		int err2 = buffer.ReadCount();
		IntQuad extendedError2 = IntQuad.ReadFrom(reader);
		return new StreamRecord(num2, err2, extendedError2);
	}
}
