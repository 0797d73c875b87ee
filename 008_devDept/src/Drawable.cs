/// <summary>
/// Immutable holder of a single PdfRectangle.
/// </summary>
internal sealed class Drawable
{
    private readonly PdfRectangle value;

    public Drawable(PdfRectangle value)
    {
        this.value = value;
    }

    public PdfRectangle GetValue()
    {
        return value;
    }

    public override string ToString()
    {
        return GetValue().ToString();
    }
}
