/*
 * Builds one CellRecord from a ByteReader: it first calls uyq with the chunk's second value, then
 * reads fields in a fixed order, keeping uyi results as ushort and uyh results as short.
 */
using System;

internal sealed class RecordReader2 : IFactory<CellRecord>
{
	public RecordReader2()
	{
	}

	public CellRecord Create(FourCcChunk chunk, ByteReader reader, DataSource.Mode mode)
	{
		reader.uyq(chunk.GetSecondValue());
		short reserved;
		ushort value1 = reader.uyi();
		ushort value2 = reader.uyi();
		short value3 = reader.uyh();
		short value4 = reader.uyh();
		short value5 = reader.uyh();
		ushort value6 = reader.uyi();
		short value7 = reader.uyh();
		short value8 = reader.uyh();
		short value9 = reader.uyh();
		short value10 = reader.uyh();
		short value11 = reader.uyh();
		short value12 = reader.uyh();
		// These four results are not kept and do not reach the CellRecord.
		reader.uyh();
		reader.uyh();
		reader.uyh();
		reader.uyh();
		reserved = reader.uyh();
		// The record is accepted only when this field is zero; any other value throws
		// NotSupportedException.
		if (reserved != 0)
		{
			throw new NotSupportedException(StringTable.GetString(873877600));
		}
		ushort lastValue = reader.uyi();
		return new CellRecord(chunk, value1, value2, value3, value4, value5, value6, value7, value8, value9, value10, value11, value12, reserved, lastValue);
	}
}
