/// <summary>
/// Mutable builder for a Binding that collects an index, a name, three coordinate pairs, a ready
/// ViewBounds2, a PdfRectangle and a QualifiedName. Build turns each coordinate pair into a new
/// ViewBounds2 and passes everything to the Binding constructor in its parameter order. Values
/// never set stay at their defaults: 0 for the numbers and null for the rest.
/// </summary>
internal sealed class FrameBuilder
{
    private int index;
    private double firstX;
    private double firstY;
    private double secondX;
    private double secondY;
    private double thirdX;
    private double thirdY;
    private string name;
    private ViewBounds2 fourth;
    private PdfRectangle owner;
    private QualifiedName context;

    public int GetIndex()
    {
        return index;
    }

    public void SetIndex(int value)
    {
        index = value;
    }

    public double GetFirstX()
    {
        return firstX;
    }

    public void SetFirstX(double value)
    {
        firstX = value;
    }

    public double GetFirstY()
    {
        return firstY;
    }

    public void SetFirstY(double value)
    {
        firstY = value;
    }

    public double GetSecondX()
    {
        return secondX;
    }

    public void SetSecondX(double value)
    {
        secondX = value;
    }

    public double GetSecondY()
    {
        return secondY;
    }

    public void SetSecondY(double value)
    {
        secondY = value;
    }

    public double GetThirdX()
    {
        return thirdX;
    }

    public void SetThirdX(double value)
    {
        thirdX = value;
    }

    public double GetThirdY()
    {
        return thirdY;
    }

    public void SetThirdY(double value)
    {
        thirdY = value;
    }

    public string GetName()
    {
        return name;
    }

    public void SetName(string value)
    {
        name = value;
    }

    public ViewBounds2 GetFourth()
    {
        return fourth;
    }

    public void SetFourth(ViewBounds2 value)
    {
        fourth = value;
    }

    public PdfRectangle GetOwner()
    {
        return owner;
    }

    public void SetOwner(PdfRectangle value)
    {
        owner = value;
    }

    public QualifiedName GetContext()
    {
        return context;
    }

    public void SetContext(QualifiedName value)
    {
        context = value;
    }

    /// <summary>
    /// Each call makes new ViewBounds2 values from the current coordinates, so the builder can be
    /// changed and built again. For example, after SetFirstX(1) and SetFirstY(2), the Binding's
    /// first value is new ViewBounds2(1, 2). The fourth value, owner and context are passed as
    /// stored.
    /// </summary>
    public Binding Build()
    {
        return new Binding(
            GetIndex(),
            GetName(),
            new ViewBounds2(GetFirstX(), GetFirstY()),
            new ViewBounds2(GetSecondX(), GetSecondY()),
            new ViewBounds2(GetThirdX(), GetThirdY()),
            GetFourth(),
            GetOwner(),
            GetContext());
    }
}
