/// <summary>
/// Plain holder with public fields and no logic; Start and End are unsigned.
/// </summary>
internal sealed class SectionData
{
    public ChartData Body;
    public ArcData Material;
    public uint Start;
    public uint End;
    public string Label;

    public SectionData()
    {
    }
}
