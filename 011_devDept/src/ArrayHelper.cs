/// <summary>
/// Fills every element of a Sample array with one value.
/// </summary>
internal sealed class ArrayHelper
{
	public ArrayHelper()
	{
	}

	public static void FillArray(Sample[] array, Sample value)
	{
		VectorMath.FillRange(value, array, (uint)array.Length);
	}
}
