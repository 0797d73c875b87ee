/// <summary>
/// Defines a width and height in whole units.
/// </summary>
internal sealed class TileSize
{
    private readonly int width;
    private readonly int height;

    /// <summary>
    /// Defines a full instance with a width and height.
    /// </summary>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    public TileSize(int width, int height)
    {
        this.width = width;
        this.height = height;
    }

    /// <summary>
    /// One shared instance; it is immutable, so sharing it is harmless.
    /// </summary>
    private static readonly TileSize theDefaultSize = new TileSize(16, 16);

    /// <summary>
    /// Gets the width.
    /// </summary>
    /// <returns>Returns the width.</returns>
    public int Width()
    {
        return this.width;
    }

    /// <summary>
    /// Gets the height.
    /// </summary>
    /// <returns>Returns the height.</returns>
    public int Height()
    {
        return this.height;
    }

    /// <summary>
    /// The default size, 16 by 16.
    /// </summary>
    public static TileSize GetDefault()
    {
        return theDefaultSize;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        // The output text carries the label "Theme", not the class name.
        return string.Format("Theme [ Width = {0}, Height = {1} ]", this.Width(), this.Height());
    }
}
