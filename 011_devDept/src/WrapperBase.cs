/// <summary>
/// Returns Target cast to ICurveKeyAccessor as this provider's geometry.
/// </summary>
internal abstract class WrapperBase : IGeometryProvider
{
    public PackedCell Target;

    protected WrapperBase() { }

    public ICurveKeyAccessor GetGeometry()
    {
        return (ICurveKeyAccessor)Target;
    }
}
