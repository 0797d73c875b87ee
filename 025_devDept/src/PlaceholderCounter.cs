/// <summary>
/// Empty MeasureBase subclass; it adds no members, so it behaves exactly as its base.
/// </summary>
internal class PlaceholderCounter : MeasureBase
{
}
