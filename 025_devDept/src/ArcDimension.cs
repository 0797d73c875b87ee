/// <summary>
/// Holds three stored points, a width, a height and a depth, plus an Annotation handler that is
/// read and set through IHandlerSlot.
/// </summary>
internal sealed class ArcDimension : IHandlerSlot
{
	private Annotation handler;

	public Vec3Store FirstPoint;

	public Vec3Store SecondPoint;

	public Vec3Store ThirdPoint;

	public double Width;

	public double Height;

	public double Depth;

	public Annotation GetHandler() => handler;

	public void SetHandler(Annotation value)
	{
		handler = value;
	}
}
