/// <summary>
/// Holds weight, mass, four Point2D3 values and a position, with its ChannelData handle reached
/// only through GetHandle and SetHandle.
/// </summary>
internal sealed class SkeletonJoint
{
	private ChannelData handle;

	public double Weight;

	public double Mass;

	public Point2D3 Head;

	public Point2D3 Tail;

	public Point2D3 Bend;

	public Point2D3 Twist;

	public Vector33 Position;

	public ChannelData GetHandle()
	{
		return handle;
	}

	public void SetHandle(ChannelData value)
	{
		handle = value;
	}

	public SkeletonJoint()
	{
	}
}
