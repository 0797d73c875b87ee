/// <summary>
/// Reads a record from a parameter block's buffer in a fixed order: descriptor, flag word, name,
/// float matrix, scale, then three ReadIntPair results. A second float matrix is read only when bit
/// 0 of the flags is set. Only that matrix is kept, in Values, which stays null otherwise.
/// </summary>
internal sealed class MatrixArrayData
{
	internal float[][] Values;

	public MatrixArrayData(ArrayDescriptor descriptor, int flags, string name, float[][] matrix, float scale, int[] first, int[] second, int[] third, float[][] values)
	{
		Values = values;
	}

	public static MatrixArrayData Read(ParameterBlock block)
	{
		ByteBuffer buffer = block.GetSource();
		ArrayDescriptor descriptor = ArrayDescriptor.Read(block);
		int flags = buffer.ReadAlignedInt();
		string name = buffer.ReadString();
		float[][] matrix = buffer.ReadFloatMatrix();
		float scale = buffer.ReadAlignedFloat();
		int[] first = buffer.ReadIntPair();
		int[] second = buffer.ReadIntPair();
		int[] third = buffer.ReadIntPair();
		float[][] values = null;
		if ((flags & 1) != 0)
		{
			values = buffer.ReadFloatMatrix();
		}
		return new MatrixArrayData(descriptor, flags, name, matrix, scale, first, second, third, values);
	}
}
