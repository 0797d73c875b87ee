/// <summary>
/// Its constructor discards the count, so instances hold no state.
/// </summary>
internal sealed class ItemCounter
{
	public ItemCounter(int count)
	{
	}

	public static ItemCounter FromSource(DataSource source)
	{
		return new ItemCounter(source.__nf763dc8f4f2d6ebe4c0b7b34().wxm());
	}
}
