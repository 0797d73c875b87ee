/// <summary>
/// Saved state of a viewport's origin symbol, each value kept as the string it was written as;
/// a label colour is left null when it matches the default symbol's.
/// </summary>
internal class OriginSymbolSettings
{
    private string defaultVisible;
    private string visible;
    private string labelColorName;
    private string labelColorX;
    private string labelColorY;
    private string labelColorZ;
    private string lighting;

    public string DefaultVisible
    {
        get { return defaultVisible; }
        set { defaultVisible = value; }
    }

    public string Visible
    {
        get { return visible; }
        set { visible = value; }
    }

    public string LabelColorName
    {
        get { return labelColorName; }
        set { labelColorName = value; }
    }

    public string LabelColorX
    {
        get { return labelColorX; }
        set { labelColorX = value; }
    }

    public string LabelColorY
    {
        get { return labelColorY; }
        set { labelColorY = value; }
    }

    public string LabelColorZ
    {
        get { return labelColorZ; }
        set { labelColorZ = value; }
    }

    public string Lighting
    {
        get { return lighting; }
        set { lighting = value; }
    }
}
