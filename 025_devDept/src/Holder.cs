/// <summary>
/// Pairs an Annotation owner, reached through accessors, with a public marker character and
/// metadata.
/// </summary>
internal sealed class Holder
{
	private Annotation owner;

	public char marker;

	public Vec3Store metadata;

	public Annotation GetOwner()
	{
		return owner;
	}

	public void SetOwner(Annotation owner)
	{
		this.owner = owner;
	}
}
