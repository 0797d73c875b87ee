/// <summary>
/// Byte enum in which None is 0 and Adam7 is 1.
/// </summary>
internal enum InterlaceMethod : byte
{
    None = 0,
    Adam7 = 1,
}
