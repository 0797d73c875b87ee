/// <summary>
/// Holds display settings as plain strings. Nothing here parses or validates them, so callers have
/// to supply values in the format their consumers expect.
/// </summary>
internal sealed class DisplaySettings : LayerProperties
{
    /// <summary>
    /// All fields start as null until they are assigned.
    /// </summary>
    private string backgroundColor1;
    private string backgroundColor2;
    private string textColor;
    private string formatString;
    private string styleMode;

    /// <summary>Initializes a new instance of the <see cref="DisplaySettings" /> class. </summary>
    public DisplaySettings ()
    {
    }

    /// <summary>
    /// Gets or sets the first background color.
    /// </summary>
    /// <value>The first background color.</value>
    public string BackgroundColor1
    {
        get => this.backgroundColor1;
        set => this.backgroundColor1 = value;
    }

    /// <summary>
    /// Gets or sets the second background color.
    /// </summary>
    /// <value>The second background color.</value>
    public string BackgroundColor2
    {
        get => this.backgroundColor2;
        set => this.backgroundColor2 = value;
    }

    /// <summary>
    /// Gets or sets the color of the text.
    /// </summary>
    /// <value>The color of the text.</value>
    public string TextColor
    {
        get => this.textColor;
        set => this.textColor = value;
    }

    /// <summary>
    /// Gets or sets the format string.
    /// </summary>
    /// <value>The format string.</value>
    public string FormatString { get => this.formatString; set => this.formatString = value; }

    /// <summary>
    /// Gets or sets the style mode.
    /// </summary>
    /// <value>The style mode.</value>
    public string StyleMode
    {
        get => this.styleMode;
        set => this.styleMode = value;
    }
}
