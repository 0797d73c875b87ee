/// <summary>
/// holds bounds, two sides and a kind of a shape.
/// </summary>
internal sealed class ShapeRecord4
{
    /// <summary>
    /// Fields are set by callers; references start null and Kind starts as the zero character.
    /// </summary>
    public buj Bounds;
    public Vec3Store Left;
    public Vec3Store Right;
    public char Kind;

    public ShapeRecord4()
    {
    }
}
