/// <summary>
/// Holds a single MarkerInfo reference that callers read with GetOwner and replace with SetOwner.
/// </summary>
internal sealed class OwnerHolder
{
	private MarkerInfo owner;

	public MarkerInfo GetOwner()
	{
		return owner;
	}

	public void SetOwner(MarkerInfo value)
	{
		owner = value;
	}
}
