/// <summary>
/// Source that hands out an IValueHolder for walking its contents.
/// </summary>
internal interface IGeometrySource
{
	IValueHolder GetIterator();
}
