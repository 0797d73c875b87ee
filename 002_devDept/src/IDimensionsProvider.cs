/// <summary>
/// Returns a ColorSpaceKind, and a three-decimal tuple from GetBounds.
/// </summary>
internal interface IDimensionsProvider
{
    ColorSpaceKind GetDimensions();
    (decimal, decimal, decimal) GetBounds();
}
