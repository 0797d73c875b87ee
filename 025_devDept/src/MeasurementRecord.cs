/// <summary>
/// Plain holder grouping a point store, a value, a counter and header variables.
/// </summary>
internal sealed class MeasurementRecord
{
    public Vec3Store Points;

    public double Value;

    public uint Counter;

    public HeaderVariables Header = null;
}
