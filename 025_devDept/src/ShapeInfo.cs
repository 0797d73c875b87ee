internal sealed class ShapeInfo
{
	/// <summary>
	/// Owner annotation for this marker and style.
	/// </summary>
	private Annotation owner;
	public char marker;
	public Vec3Store style;

	public ShapeInfo()
	{
	}

	public Annotation GetOwner()
	{
		return owner;
	}

	public void SetOwner(Annotation value)
	{
		owner = value;
	}
}
