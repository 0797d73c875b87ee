/// <summary>
/// The optional coordinates that go with a destination's fit mode.
/// </summary>
internal sealed class DestinationArgs
{
    /// <summary>
    /// Each coordinate is nullable; null means the value was not given and leaves that edge
    /// unspecified.
    /// </summary>
    private readonly decimal? left;
    private readonly decimal? top;
    private readonly decimal? right;
    private readonly decimal? bottom;

    /// <summary>
    /// Only left is set; top, right and bottom stay null.
    /// </summary>
    public DestinationArgs(decimal? left)
    {
        this.left = left;
    }

    /// <summary>
    /// Right and bottom stay null; a null left with a given top describes a top-only position.
    /// </summary>
    public DestinationArgs(decimal? left, decimal? top)
    {
        this.left = left;
        this.top = top;
    }

    public DestinationArgs(decimal? left, decimal? top, decimal? right, decimal? bottom)
    {
        this.left = left;
        this.top = top;
        this.right = right;
        this.bottom = bottom;
    }

    /// <summary>
    /// One shared all-null instance is handed out by Empty; the fields are readonly, so no caller
    /// can change it for the others.
    /// </summary>
    private static readonly DestinationArgs theEmptyArgs = new DestinationArgs(null, null, null, null);

    /// <summary>
    /// Gets an instance without any coordinates.
    /// </summary>
    public static DestinationArgs Empty()
    {
        return theEmptyArgs;
    }

    public decimal? Left()
    {
        return this.left;
    }

    public decimal? Top()
    {
        return this.top;
    }

    public decimal? Right()
    {
        return this.right;
    }

    public decimal? Bottom()
    {
        return this.bottom;
    }
}
