/// <summary>
/// Maps a value under a composite key and returns the mapped element.
/// </summary>
internal interface IValueMapper
{
    Element2 Map(CompositeKey key, Element2 value);
}
