/// <summary>
/// Static helpers that fill or copy double arrays and buffers through VectorMath and VectorKernels.
/// CopyInto copies source.Length values, so the target must be at least that long. CopyFrom returns
/// a full-length array in which slots before start stay 0.0. The Extract methods copy count values
/// from offset start into a new array.
/// </summary>
internal sealed class ArrayOps
{
	public static void FillArray(double[] values, double value)
	{
		VectorMath.FillRange(value, values, (uint)values.Length);
	}

	public static void FillBuffer(Matrix2 buffer, double value)
	{
		VectorMath.FillRange(value, buffer.Data, buffer.Length());
	}

	public static void CopyInto(double[] target, double[] source)
	{
		VectorKernels.CopyStrided(0u, source, 0u, target, (uint)source.Length);
	}

	public static double[] CopyFrom(uint start, double[] source)
	{
		double[] array = new double[source.Length];
		for (uint index = start; index < source.Length; index++)
		{
			array[index] = source[index];
		}
		return array;
	}

	public static double[] ExtractSeries(uint start, IDoubleVector source, uint count)
	{
		double[] array = new double[count];
		VectorKernels.CopyStrided(start, source, 0u, array, count);
		return array;
	}

	public static double[] ExtractBuffer(uint start, Matrix2 source, uint count)
	{
		double[] array = new double[count];
		VectorKernels.CopyStrided(start, source, 0u, array, count);
		return array;
	}
}
