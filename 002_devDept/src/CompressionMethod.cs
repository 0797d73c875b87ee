/// <summary>
/// Byte-sized enum with a single member, DeflateWithSlidingWindow, whose value is zero.
/// </summary>
internal enum CompressionMethod : byte
{
    DeflateWithSlidingWindow = 0,
}
