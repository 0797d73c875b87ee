internal sealed partial class EmptyDescriptor
{
    /// <summary>
    /// Each mode, category and level value is fixed at construction, and no setters exist.
    /// </summary>
    private readonly EmptyDescriptor.LineCapStyle mode;

    private readonly EmptyDescriptor.LineJoinStyle category;

    private readonly int level;

    /// <summary>
    /// This is true only for the object built by the private constructor; the public constructor
    /// always sets it false, so IsEmpty tells that object apart from real descriptors.
    /// </summary>
    private readonly bool empty;

    public EmptyDescriptor(EmptyDescriptor.LineCapStyle mode, EmptyDescriptor.LineJoinStyle category, int level)
    {
        this.mode = mode;
        this.category = category;
        this.level = level;
        this.empty = false;
    }

    /// <summary>
    /// This builds the sentinel: mode is set to its default, and category and level keep their
    /// field defaults.
    /// </summary>
    private EmptyDescriptor()
    {
        this.mode = default(EmptyDescriptor.LineCapStyle);
        this.empty = true;
    }

    private static readonly EmptyDescriptor emptyInstance = new EmptyDescriptor();

    /// <summary>
    /// Each call returns the same object that was built once when the type was initialised.
    /// </summary>
    public static EmptyDescriptor GetEmpty()
    {
        return emptyInstance;
    }

    public EmptyDescriptor.LineCapStyle GetMode()
    {
        return this.mode;
    }

    public EmptyDescriptor.LineJoinStyle GetCategory()
    {
        return this.category;
    }

    public int GetLevel()
    {
        return this.level;
    }

    public bool IsEmpty()
    {
        return this.empty;
    }
}
