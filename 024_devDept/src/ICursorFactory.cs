/// <summary>
/// Builds a data cursor from a property map.
/// </summary>
internal interface ICursorFactory
{
    IDataCursor CreateCursor(PropertyMap properties);
}
