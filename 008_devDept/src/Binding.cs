/// <summary>
/// Immutable holder of an index, a name, four ViewBounds2 values, a PdfRectangle and a
/// QualifiedName, all set in the constructor and read through getters. FrameBuilder.Build produces
/// one: it makes the first three ViewBounds2 from coordinate pairs and passes the fourth through as
/// stored. ToString shows only the index, the name and the first value, through a resource format
/// string.
/// </summary>
internal sealed class Binding
{
    private readonly int index;
    private readonly string name;
    private readonly ViewBounds2 first;
    private readonly ViewBounds2 second;
    private readonly ViewBounds2 third;
    private readonly ViewBounds2 fourth;
    private readonly PdfRectangle owner;
    private readonly QualifiedName context;

    /// <summary>
    /// No argument is checked, so a null name, owner or context is stored as given.
    /// </summary>
    public Binding(int index, string name, ViewBounds2 first, ViewBounds2 second, ViewBounds2 third, ViewBounds2 fourth, PdfRectangle owner, QualifiedName context)
    {
        this.index = index;
        this.name = name;
        this.first = first;
        this.second = second;
        this.third = third;
        this.fourth = fourth;
        this.owner = owner;
        this.context = context;
    }

    public int GetIndex()
    {
        return index;
    }

    public string GetName()
    {
        return name;
    }

    public ViewBounds2 GetFirst()
    {
        return first;
    }

    public ViewBounds2 GetSecond()
    {
        return second;
    }

    public ViewBounds2 GetThird()
    {
        return third;
    }

    public ViewBounds2 GetFourth()
    {
        return fourth;
    }

    public PdfRectangle GetOwner()
    {
        return owner;
    }

    public QualifiedName GetContext()
    {
        return context;
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984686824), GetIndex(), GetName(), GetFirst());
    }
}
