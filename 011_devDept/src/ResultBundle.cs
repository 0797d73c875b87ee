/// <summary>
/// Pairs a numeric identifier with a Contour and a BoundaryPath, which the constructor replaces
/// with the passed instances.
/// </summary>
internal sealed class ResultBundle
{
    public uint Identifier;

    public Contour PrimaryData = new Contour();

    public BoundaryPath SecondaryOptions = new BoundaryPath();

    public ResultBundle(uint identifier, Contour primaryData, BoundaryPath secondaryOptions)
    {
        Identifier = identifier;
        PrimaryData = primaryData;
        SecondaryOptions = secondaryOptions;
    }
}
