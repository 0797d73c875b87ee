internal sealed class EdgeEntry
{
	public Edge3 Owner;

	public double Weight;

	public TaggedPlanePoint Left;

	public TaggedPlanePoint Right;

	public TaggedPlanePoint Parent;

	public EdgeEntry Sibling;

	public override string ToString()
	{
		return string.Format(StringResources.GetString(923149048), Owner.Cell.Id);
	}
}
