using devDept.Geometry;

/// <summary>
/// A reference from an exchange-file part to a sub-part, kept by the sub-part's name, with the
/// length units the sub-part is written in.
/// </summary>
internal sealed class LinkRef
{
	private string name;

	public linearUnitsType Units;

	public void SetName(string value)
	{
		name = value;
	}
}
