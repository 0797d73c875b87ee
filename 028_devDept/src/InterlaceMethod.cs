/// <summary>
/// Byte-sized PNG interlace method: none, or Adam7.
/// </summary>
internal enum InterlaceMethod : byte
{
    None = 0,
    Adam7 = 1,
}
