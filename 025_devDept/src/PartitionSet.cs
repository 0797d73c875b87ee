/// <summary>
/// Holds two arrays, one of PartitionSlot and one of PartitionBucket. Each is filled with new
/// instances at construction and can be replaced whole through its setter.
/// </summary>
internal sealed class PartitionSet
{
	private PartitionSlot[] firstSlots;
	private PartitionBucket[] secondSlots;

	public PartitionSet(int firstCount, int secondCount, int thirdCount, int fourthCount)
	{
		// A count of zero or less leaves that array null, so the matching getter then returns null
		// rather than an empty array.
		if (firstCount > 0)
		{
			firstSlots = new PartitionSlot[firstCount];
			for (int i = 0; i < firstCount; i++)
				firstSlots[i] = new PartitionSlot();
		}

		if (secondCount > 0)
		{
			secondSlots = new PartitionBucket[secondCount];
			for (int i = 0; i < secondCount; i++)
				secondSlots[i] = new PartitionBucket();
		}
	}

	public PartitionSlot[] GetFirstSlots()
	{
		return firstSlots;
	}

	public void SetFirstSlots(PartitionSlot[] value)
	{
		firstSlots = value;
	}

	public PartitionBucket[] GetSecondSlots()
	{
		return secondSlots;
	}

	public void SetSecondSlots(PartitionBucket[] value)
	{
		secondSlots = value;
	}
}
