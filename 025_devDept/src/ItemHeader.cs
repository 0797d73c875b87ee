/// <summary>
/// The body of a ModelHeader; the header only holds it.
/// </summary>
internal sealed class ItemHeader
{
}
