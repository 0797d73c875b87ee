/// <summary>
/// PNG per-scanline filter types, numbered 0 to 4 as PNG defines them.
/// </summary>
internal enum PngFilterType
{
    None = 0,
    Sub = 1,
    Up = 2,
    Average = 3,
    Paeth = 4,
}
