/// <summary>
/// Holds width, height and color as unparsed strings, each a plain get/set property over its own
/// field and null until set.
/// </summary>
internal sealed class StyleSettings {
    private string width;

    public string Width
    {
        get { return width; }
        set { width = value; }
    }

    private string height;

    public string Height
    {
        get { return height; }
        set { height = value; }
    }

    private string color;

    public string Color
    {
        get { return color; }
        set { color = value; }
    }
}
