/// <summary>
/// Collects view settings through plain getters and setters, none of which validate or convert, and
/// packs them into a ViewSnapshot on Build. Build reads the current values through the getters and
/// groups the six doubles in pairs: left with top, right with bottom, and scale with offset. With
/// left 1 and top 2, the first pair is (1, 2). Fields never set keep their type defaults, such as 0
/// or null. The instance can be changed and built again, with each Build producing a new snapshot
/// from the values at that moment.
/// </summary>
internal sealed class ViewConfig
{
    private int count;

    private double left;

    private double top;

    private double right;

    private double bottom;

    private double scale;

    private double offset;

    private string label;

    private DoublePair2 origin;

    private RotatedRectangle style;

    private TextFormat format;

    public ViewConfig()
    {
    }

    public int GetCount()
    {
        return count;
    }

    public void SetCount(int value)
    {
        count = value;
    }

    public double GetLeft()
    {
        return left;
    }

    public void SetLeft(double value)
    {
        left = value;
    }

    public double GetTop()
    {
        return top;
    }

    public void SetTop(double value)
    {
        top = value;
    }

    public double GetRight()
    {
        return right;
    }

    public void SetRight(double value)
    {
        right = value;
    }

    public double GetBottom()
    {
        return bottom;
    }

    public void SetBottom(double value)
    {
        bottom = value;
    }

    public double GetScale()
    {
        return scale;
    }

    public void SetScale(double value)
    {
        scale = value;
    }

    public double GetOffset()
    {
        return offset;
    }

    public void SetOffset(double value)
    {
        offset = value;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public DoublePair2 GetOrigin()
    {
        return origin;
    }

    public void SetOrigin(DoublePair2 value)
    {
        origin = value;
    }

    public RotatedRectangle GetStyle()
    {
        return style;
    }

    public void SetStyle(RotatedRectangle value)
    {
        style = value;
    }

    public TextFormat GetFormat()
    {
        return format;
    }

    public void SetFormat(TextFormat value)
    {
        format = value;
    }

    public ViewSnapshot Build()
    {
        return new ViewSnapshot(GetCount(), GetLabel(), new DoublePair2(GetLeft(), GetTop()), new DoublePair2(GetRight(), GetBottom()), new DoublePair2(GetScale(), GetOffset()), GetOrigin(), GetStyle(), GetFormat());
    }
}
