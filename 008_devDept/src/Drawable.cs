/// <summary>
/// Immutable holder of a single BoundingBox.
/// </summary>
internal sealed class Drawable
{
    private readonly BoundingBox value;

    public Drawable(BoundingBox value)
    {
        this.value = value;
    }

    public BoundingBox GetValue()
    {
        return value;
    }

    public override string ToString()
    {
        return GetValue().ToString();
    }
}
