/// <summary>
/// Holds a char code and a position, with its ChannelData handle reached only through GetHandle and
/// SetHandle.
/// </summary>
internal sealed class Cursor2
{
	private ChannelData handle;

	public char Code;

	public Vector33 Position;

	public ChannelData GetHandle()
	{
		return handle;
	}

	public void SetHandle(ChannelData value)
	{
		handle = value;
	}
}
