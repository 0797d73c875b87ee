internal sealed class Keyframe
{
	public MaterialDesc Transform;
	public Vector33 Position;
	public double Time;

	public Keyframe()
	{
	}
}
