/// <summary>
/// Reports whether the values at index and index + 1 lie within the inclusive limits bounds[0..1]
/// and bounds[2..3].
/// </summary>
internal sealed class RangeChecker2
{
	public RangeChecker2()
	{
	}

	public static bool IsInRange(uint index, Geometry2 values, double[] bounds)
	{
		if (values.GetAt(index) >= bounds[0] && values.GetAt(index + 1u) >= bounds[1] && values.GetAt(index) <= bounds[2])
		{
			return values.GetAt(index + 1u) <= bounds[3];
		}
		return false;
	}
}
