/// <summary>
/// Typed geometry source that also yields an IGenericAccessor over T0 items.
/// </summary>
internal interface IIterable<T0> : IGeometrySource
{
	IGenericAccessor<T0> GetEnumerator();
}
