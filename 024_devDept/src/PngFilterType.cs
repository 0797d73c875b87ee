/// <summary>
/// The five PNG scanline filter types, numbered 0 to 4 as the PNG standard defines them.
/// </summary>
internal enum PngFilterType
{
    None = 0,
    Sub = 1,
    Up = 2,
    Average = 3,
    Paeth = 4
}
