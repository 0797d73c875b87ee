/// <summary>
/// Maps a key and value pair to a replacement Expression2 value.
/// </summary>
internal interface IValueMapper
{
    Expression2 Map(CompositeKey key, Expression2 value);
}
