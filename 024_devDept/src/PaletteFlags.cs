/*
 * Byte-sized palette usage flags that combine by OR, and a fill style enum.
 */
using System;

[Flags]
internal enum PaletteFlags : byte
{
      /// <summary>
      /// Each value is a distinct bit, so PaletteUsed | AlphaChannelUsed is 5.
      /// </summary>
      None = 0,
      PaletteUsed = 1,
      ColorUsed = 2,
      AlphaChannelUsed = 4
}

/// <summary>
/// No member is zero, so default(FillStyle) matches neither Tiling nor Shading.
/// </summary>
internal enum FillStyle : byte
{
      Tiling = 1,
      Shading = 2
}
