/// <summary>
/// An immutable pair of a jb value, which must not be null, and an optional tolerance. A null
/// tolerance is accepted and GetTolerance returns it unchanged.
/// </summary>
internal sealed class ValueWithTolerance
{
    private readonly jb value;

    private readonly double? tolerance;

    public ValueWithTolerance(jb value, double? tolerance)
    {
        this.value = value ?? throw new System.ArgumentNullException(StringTable.plg(-908916885));
        this.tolerance = tolerance;
    }

    public jb GetValue()
    {
        return this.value;
    }

    public double? GetTolerance()
    {
        return this.tolerance;
    }
}
