/// <summary>
/// Holds just one ChannelData, read with GetKey and replaced with SetKey.
/// </summary>
internal sealed class KeyHolder : ICurveKeyAccessor
{
	private ChannelData key;

	public ChannelData GetKey()
	{
		return key;
	}

	public void SetKey(ChannelData value)
	{
		key = value;
	}
}
