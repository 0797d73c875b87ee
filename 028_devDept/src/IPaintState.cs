/// <summary>
/// Paint state holding fill and stroke paints and their color spaces. Its setters take line width,
/// gray, RGB and CMYK components as decimals; RGB and CMYK come in separate fill and stroke
/// versions.
/// </summary>
internal interface IPaintState
{
    ColorSpaceKind GetColorSpace();
    ColorSpaceKind GetAlternateColorSpace();
    Binding GetFillPaint();
    Binding GetStrokePaint();
    void SetFillPaint(Binding paint);
    void SetStrokePaint(Binding paint);
    void SetLineWidth(decimal width);
    void SetFillRgb(decimal red, decimal green, decimal blue);
    void SetFillCmyk(decimal cyan, decimal magenta, decimal yellow, decimal black);
    void SetGray(decimal gray);
    void SetStrokeRgb(decimal red, decimal green, decimal blue);
    void SetStrokeCmyk(decimal cyan, decimal magenta, decimal yellow, decimal black);
}
