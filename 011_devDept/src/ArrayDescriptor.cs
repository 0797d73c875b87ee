/*
 * Pairs a VectorRecord with an int index array. Read builds one from a ParameterBlock by reading
 * the record, then a format short that must be 1 when the block's scale is at least 9.0, then a
 * length-prefixed run of ints from the same buffer. GetOrder and GetOffsets forward to the record.
 */
#nullable enable
internal sealed class ArrayDescriptor
{
	private VectorRecord record;
	private int[] indices;

	public ArrayDescriptor(VectorRecord source, int[] indexArray)
	{
		record = source;
		indices = indexArray;
	}

	public int GetOrder()
	{
		return record.GetSize();
	}

	public int[] GetIndices()
	{
		return indices;
	}

	public int[] GetOffsets()
	{
		return record.GetValues();
	}

	public ArrayDescriptor Clone()
	{
		return new ArrayDescriptor(record.Clone(), Codec.Copy(indices));
	}

	public static ArrayDescriptor Read(ParameterBlock block)
	{
			ByteBuffer buffer;
			buffer = block.GetSource();
			int[] array;
			int format;

			VectorRecord source = VectorRecord.Read(block);
			format = - 1;

			if (block.GetScale() >= 9.0) {
				format = buffer.ReadAlignedShort();

				if (format != 1) {
					throw (new System.ArgumentException(StringResources.GetString(923153188) + format.ToString()));
				}
			}

			int count = buffer.ReadAlignedInt();

			if (count < 0) {
				throw (new System.ArgumentException("Invalid index array length: " + count.ToString()));
			}

			// The initial capacity is capped at 1024 so a large count read from the buffer does
			// not reserve memory before the values themselves are read; the list still grows to
			// any count.
			var values = new System.Collections.Generic.List<int>(System.Math.Min(count, 1024));

			for (int i = 0; i < count; i++) {
				values.Add(buffer.ReadAlignedInt());
			}

			array = values.ToArray();

			return new ArrayDescriptor(source, array);
	}
}
