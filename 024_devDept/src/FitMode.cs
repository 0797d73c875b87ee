/// <summary>
/// How a destination shows its page: at a point with a zoom, the whole page, the page width or
/// height, a rectangle, or the page's bounding box (whole, width or height).
/// </summary>
internal enum FitMode
{
    XyzCoordinates,
    FitPage,
    FitHorizontally,
    FitVertically,
    FitRectangle,
    FitBoundingBox,
    FitBoundingBoxHorizontally,
    FitBoundingBoxVertically
}
