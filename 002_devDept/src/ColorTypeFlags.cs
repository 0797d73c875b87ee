/*
 * Bit flags in one byte, so PaletteUsed, ColorUsed and AlphaChannelUsed combine; ColorUsed |
 * AlphaChannelUsed gives 6.
 */
using System;

[Flags]
internal enum ColorTypeFlags : byte
{
    None = 0,
    PaletteUsed = 1,
    ColorUsed = 2,
    AlphaChannelUsed = 4,
}
