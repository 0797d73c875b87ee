/// <summary>
/// Allocates arrays of a given length; the object version fills every slot with a new TetraElement,
/// while numeric arrays stay zeroed.
/// </summary>
internal static class ArrayFactory
{
	public static TetraElement[] NewObjectArray(uint count)
	{
		TetraElement[] array = new TetraElement[count];
		for (int i = 0; i < count; i++)
		{
			array[i] = new TetraElement();
		}
		return array;
	}

	public static double[] NewDoubleArray(uint count)
	{
		return new double[count];
	}

	public static uint[] NewUintArray(uint count)
	{
		return new uint[count];
	}
}
