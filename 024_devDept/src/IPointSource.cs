/// <summary>
/// Contract that reports a color space kind and a coordinate tuple of three doubles.
/// </summary>
internal interface IPointSource
{
    ColorSpaceKind GetColorSpace();
    (double, double, double) GetCoordinates();
}
