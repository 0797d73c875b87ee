/// <summary>
/// JPEG marker codes: the byte that follows 0xFF in the stream.
/// </summary>
internal enum JpegMarker : byte
{
    /// <summary>Baseline DCT frame header (SOF0).</summary>
    StartOfFrame0 = 0xC0,
    /// <summary>Progressive DCT frame header (SOF2).</summary>
    StartOfFrame2 = 0xC2,
    /// <summary>Restart markers RST0 to RST7; they carry no length.</summary>
    Restart0 = 0xD0,
    Restart1 = 0xD1,
    Restart2 = 0xD2,
    Restart3 = 0xD3,
    Restart4 = 0xD4,
    Restart5 = 0xD5,
    Restart6 = 0xD6,
    Restart7 = 0xD7,
    /// <summary>Start of image (SOI).</summary>
    StartOfImage = 0xD8,
    /// <summary>End of image (EOI).</summary>
    EndOfImage = 0xD9
}
