/// <summary>
/// Supplies a BoundsRect through its single GetResources call.
/// </summary>
internal interface IStyleProvider
{
	BoundsRect GetResources();
}
