/// <summary>
/// A colour space named in a page's resources: the name of the colour space it stands for.
/// </summary>
internal struct ComponentRecord
{
    private readonly ComponentTypes name;

    public ComponentRecord(ComponentTypes name)
    {
        this.name = name;
    }

    /// <summary>The name of the colour space.</summary>
    public ComponentTypes GetName()
    {
        return name;
    }
}
