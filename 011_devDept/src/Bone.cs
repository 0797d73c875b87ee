/// <summary>
/// Same fields as SkeletonJoint; the ChannelData here is named socket and reached through GetSocket and
/// SetSocket.
/// </summary>
internal sealed class Bone
{
	private ChannelData socket;

	public double Weight;

	public double Mass;

	public Point2D3 Head;

	public Point2D3 Tail;

	public Point2D3 Bend;

	public Point2D3 Twist;

	public Vector33 Position;

	public ChannelData GetSocket()
	{
		return socket;
	}

	public void SetSocket(ChannelData value)
	{
		socket = value;
	}

	public Bone()
	{
	}
}
