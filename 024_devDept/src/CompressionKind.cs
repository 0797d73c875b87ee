using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
/// <summary>
/// The only member is 0, so a default or zero-initialised CompressionKind already means this kind.
/// The byte base type keeps it one byte wide in records.
/// </summary>
internal enum CompressionKind : byte
{
    DeflateWithSlidingWindow = 0,
}
