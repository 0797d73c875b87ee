/// <summary>
/// Groups a ShapeHandler source with left, right and center Vec3Store values.
/// </summary>
internal sealed class ShapeState
{
	public ShapeHandler Source;

	public Vec3Store Left;

	public Vec3Store Right;

	public Vec3Store Center;
}
