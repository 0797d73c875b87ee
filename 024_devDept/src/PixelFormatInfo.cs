/*
 * Answers per-format questions about ColorValue3 values: bits and bytes per pixel, block
 * compression, sRGB, typeless, packed 4:2:2, video formats and row counts. The static constructor
 * fills four 256-entry lookup tables once, before any extension method runs, by passing lists of
 * formats to SetBitsPerElement and SetFormat. GetBitsPerPixel, IsBlockCompressed, IsSrgb and
 * IsTypeless read those tables by the format's integer value. IsValid, IsPacked422, IsVideoFormat
 * and GetRowCount decide by comparison or switch instead and never touch the tables. Formats that
 * no list names keep the array defaults of 0 bits and false.
 */
using System;
using System.Collections.Generic;
using devDept.Graphics;

internal static class PixelFormatInfo
{
    /// <summary>
    /// Bits per pixel, indexed by (int)format. For the BC formats it holds the per-element value
    /// set near the end of the static constructor, 4 or 8. An enum value outside 0 to 255 makes any
    /// lookup in these tables throw IndexOutOfRangeException.
    /// </summary>
    private static readonly int[] bitsPerPixel = new int[256];
    /// <summary>
    /// Read by IsBlockCompressed. It must list the same formats as the BC cases in GetRowCount,
    /// which switches on the format itself and does not consult this table.
    /// </summary>
    private static readonly bool[] blockCompressed = new bool[256];
    /// <summary>
    /// Only the seven _SRgb formats listed in the constructor are set to true here.
    /// </summary>
    private static readonly bool[] srgbFormats = new bool[256];
    private static readonly bool[] typelessFormats = new bool[256];

    #region Constructors

    /// <summary>
    /// Runs once, before the first use of any member. A later SetBitsPerElement call overwrites an
    /// earlier value for the same format, so if a format were listed twice, the later list would
    /// win.
    /// </summary>
    static PixelFormatInfo()
    {
        // https://msdn.microsoft.com/en-us/library/windows/desktop/bb694531(v=vs.85).aspx

        // 1 bit per pixel
        SetBitsPerElement(new[]
        {
            ColorValue3.R1_UNorm,
        }, 1);

        // 8 bit per pixel
        SetBitsPerElement(new[]
        {
            ColorValue3.A8_UNorm,
            ColorValue3.R8_SInt,
            ColorValue3.R8_SNorm,
            ColorValue3.R8_Typeless,
            ColorValue3.R8_UInt,
            ColorValue3.R8_UNorm
        }, 8);

        // 16-bit per pixel
        SetBitsPerElement(new[]
        {
            ColorValue3.B5G5R5A1_UNorm,
            ColorValue3.B5G6R5_UNorm,
            ColorValue3.D16_UNorm,
            ColorValue3.R16_Float,
            ColorValue3.R16_SInt,
            ColorValue3.R16_SNorm,
            ColorValue3.R16_Typeless,
            ColorValue3.R16_UInt,
            ColorValue3.R16_UNorm,
            ColorValue3.R8G8_SInt,
            ColorValue3.R8G8_SNorm,
            ColorValue3.R8G8_Typeless,
            ColorValue3.R8G8_UInt,
            ColorValue3.R8G8_UNorm,
            ColorValue3.B4G4R4A4_UNorm
        }, 16);

        // 32-bit per pixel
        SetBitsPerElement(new[]
        {
            ColorValue3.B8G8R8X8_Typeless,
            ColorValue3.B8G8R8X8_UNorm,
            ColorValue3.B8G8R8X8_UNorm_SRgb,
            ColorValue3.D24_UNorm_S8_UInt,
            ColorValue3.D32_Float,
            ColorValue3.G8R8_G8B8_UNorm,
            ColorValue3.R10G10B10_Xr_Bias_A2_UNorm,
            ColorValue3.R10G10B10A2_Typeless,
            ColorValue3.R10G10B10A2_UInt,
            ColorValue3.R10G10B10A2_UNorm,
            ColorValue3.R11G11B10_Float,
            ColorValue3.R16G16_Float,
            ColorValue3.R16G16_SInt,
            ColorValue3.R16G16_SNorm,
            ColorValue3.R16G16_Typeless,
            ColorValue3.R16G16_UInt,
            ColorValue3.R16G16_UNorm,
            ColorValue3.R24_UNorm_X8_Typeless,
            ColorValue3.R24G8_Typeless,
            ColorValue3.R32_Float,
            ColorValue3.R32_SInt,
            ColorValue3.R32_Typeless,
            ColorValue3.R32_UInt,
            ColorValue3.R8G8_B8G8_UNorm,
            ColorValue3.R8G8B8A8_SInt,
            ColorValue3.R8G8B8A8_SNorm,
            ColorValue3.R8G8B8A8_Typeless,
            ColorValue3.R8G8B8A8_UInt,
            ColorValue3.R8G8B8A8_UNorm,
            ColorValue3.R8G8B8A8_UNorm_SRgb,
            ColorValue3.B8G8R8A8_Typeless,
            ColorValue3.B8G8R8A8_UNorm,
            ColorValue3.B8G8R8A8_UNorm_SRgb,
            ColorValue3.R9G9B9E5_Sharedexp,
            ColorValue3.X24_Typeless_G8_UInt
        }, 32);

        // 64-bit per pixel
        SetBitsPerElement(new[]
        {
            ColorValue3.R16G16B16A16_Float,
            ColorValue3.R16G16B16A16_SInt,
            ColorValue3.R16G16B16A16_SNorm,
            ColorValue3.R16G16B16A16_Typeless,
            ColorValue3.R16G16B16A16_UInt,
            ColorValue3.R16G16B16A16_UNorm,
            ColorValue3.R32G32_Float,
            ColorValue3.R32G32_SInt,
            ColorValue3.R32G32_Typeless,
            ColorValue3.R32G32_UInt,
            ColorValue3.R32G8X24_Typeless,
            ColorValue3.D32_Float_S8X24_UInt,
            ColorValue3.R32_Float_X8X24_Typeless,
            ColorValue3.X32_Typeless_G8X24_UInt
        }, 64);

        // 96-bit per pixel
        SetBitsPerElement(new[]
        {
            ColorValue3.R32G32B32_Float,
            ColorValue3.R32G32B32_SInt,
            ColorValue3.R32G32B32_Typeless,
            ColorValue3.R32G32B32_UInt
        }, 96);

        // 128-bit per pixel
        SetBitsPerElement(new[]
        {
            ColorValue3.R32G32B32A32_Float,
            ColorValue3.R32G32B32A32_SInt,
            ColorValue3.R32G32B32A32_Typeless,
            ColorValue3.R32G32B32A32_UInt
        }, 128);

        // Block-compressed format
        SetBitsPerElement(new[]
        {
            ColorValue3.BC1_Typeless,
            ColorValue3.BC1_UNorm,
            ColorValue3.BC1_UNorm_SRgb,
            ColorValue3.BC4_SNorm,
            ColorValue3.BC4_Typeless,
            ColorValue3.BC4_UNorm,
        }, 4);
        // BC2, BC3, BC5, BC6H and BC7 get 8 bits per element, twice the 4 given to BC1 and BC4.
        // GetBytesPerPixel therefore yields 1 for these formats and 0 for BC1 and BC4.
        SetBitsPerElement(new[]
        {
            ColorValue3.BC2_Typeless,
            ColorValue3.BC2_UNorm,
            ColorValue3.BC2_UNorm_SRgb,
            ColorValue3.BC3_Typeless,
            ColorValue3.BC3_UNorm,
            ColorValue3.BC3_UNorm_SRgb,
            ColorValue3.BC5_SNorm,
            ColorValue3.BC5_Typeless,
            ColorValue3.BC5_UNorm,
            ColorValue3.BC6H_Sf16,
            ColorValue3.BC6H_Typeless,
            ColorValue3.BC6H_Uf16,
            ColorValue3.BC7_Typeless,
            ColorValue3.BC7_UNorm,
            ColorValue3.BC7_UNorm_SRgb,
        }, 8);

        // Block-compression format
        SetFormat(new[]
        {
            ColorValue3.BC1_Typeless,
            ColorValue3.BC1_UNorm,
            ColorValue3.BC1_UNorm_SRgb,
            ColorValue3.BC2_Typeless,
            ColorValue3.BC2_UNorm,
            ColorValue3.BC2_UNorm_SRgb,
            ColorValue3.BC3_Typeless,
            ColorValue3.BC3_UNorm,
            ColorValue3.BC3_UNorm_SRgb,
            ColorValue3.BC4_Typeless,
            ColorValue3.BC4_UNorm,
            ColorValue3.BC4_SNorm,
            ColorValue3.BC5_Typeless,
            ColorValue3.BC5_UNorm,
            ColorValue3.BC5_SNorm,
            ColorValue3.BC6H_Typeless,
            ColorValue3.BC6H_Uf16,
            ColorValue3.BC6H_Sf16,
            ColorValue3.BC7_Typeless,
            ColorValue3.BC7_UNorm,
            ColorValue3.BC7_UNorm_SRgb
        }, blockCompressed);

        // sRGB formats
        SetFormat(new[]
        {
            ColorValue3.R8G8B8A8_UNorm_SRgb,
            ColorValue3.BC1_UNorm_SRgb,
            ColorValue3.BC2_UNorm_SRgb,
            ColorValue3.BC3_UNorm_SRgb,
            ColorValue3.B8G8R8A8_UNorm_SRgb,
            ColorValue3.B8G8R8X8_UNorm_SRgb,
            ColorValue3.BC7_UNorm_SRgb
        }, srgbFormats);

        // Typeless formats
        SetFormat(new[]
        {
            ColorValue3.R32G32B32A32_Typeless,
            ColorValue3.R32G32B32_Typeless,
            ColorValue3.R16G16B16A16_Typeless,
            ColorValue3.R32G32_Typeless,
            ColorValue3.R32G8X24_Typeless,
            ColorValue3.R10G10B10A2_Typeless,
            ColorValue3.R8G8B8A8_Typeless,
            ColorValue3.R16G16_Typeless,
            ColorValue3.R32_Typeless,
            ColorValue3.R24G8_Typeless,
            ColorValue3.R8G8_Typeless,
            ColorValue3.R16_Typeless,
            ColorValue3.R8_Typeless,
            ColorValue3.BC1_Typeless,
            ColorValue3.BC2_Typeless,
            ColorValue3.BC3_Typeless,
            ColorValue3.BC4_Typeless,
            ColorValue3.BC5_Typeless,
            ColorValue3.B8G8R8A8_Typeless,
            ColorValue3.B8G8R8X8_Typeless,
            ColorValue3.BC6H_Typeless,
            ColorValue3.BC7_Typeless
        }, typelessFormats);
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Integer division truncates. 32 bits gives 4 bytes and 128 gives 16, but R1_UNorm (1 bit),
    /// the 4-bit BC formats and every unlisted format all give 0.
    /// </summary>
    public static int GetBytesPerPixel(this ColorValue3 a)
    {
        return a.GetBitsPerPixel() / 8;
    }

    /// <summary>
    /// Plain table read with no fallback, so formats missing from every list return 0 rather than
    /// failing.
    /// </summary>
    public static int GetBitsPerPixel(this ColorValue3 a)
    {
        return bitsPerPixel[(int)a];
    }

    /// <summary>
    /// Depends on the enum's declared numeric order. Any format whose value lies between these two
    /// members counts as valid, including formats the tables leave at 0 bits and false.
    /// </summary>
    public static bool IsValid(this ColorValue3 a)
    {
        return a >= ColorValue3.R32G32B32A32_Typeless && a <= ColorValue3.B4G4R4A4_UNorm;
    }

    /// <summary>
    /// True only for the 21 BC formats passed to SetFormat with this table.
    /// </summary>
    public static bool IsBlockCompressed(this ColorValue3 a)
    {
        return blockCompressed[(int)a];
    }

    /// <summary>
    /// Only these two formats count as packed; both sit in the 32-bit list of the bits table.
    /// </summary>
    public static bool IsPacked422(this ColorValue3 a)
    {
        return a == ColorValue3.R8G8_B8G8_UNorm || a == ColorValue3.G8R8_G8B8_UNorm;
    }

    /// <summary>
    /// Both case groups return true, so splitting them changes nothing in the result. Every other
    /// format returns false, including those that have bit counts.
    /// </summary>
    public static bool IsVideoFormat(this ColorValue3 a)
    {
        switch (a)
        {
            case ColorValue3.AYUV:
            case ColorValue3.Y410:
            case ColorValue3.Y416:
            case ColorValue3.NV12:
            case ColorValue3.P010:
            case ColorValue3.P016:
            case ColorValue3.YUY2:
            case ColorValue3.Y210:
            case ColorValue3.Y216:
            case ColorValue3.NV11:
                return true;

            case ColorValue3.Opaque420:
            case ColorValue3.AI44:
            case ColorValue3.IA44:
            case ColorValue3.P8:
            case ColorValue3.A8P8:
                return true;

            default:
                return false;
        }
    }

    public static bool IsSrgb(this ColorValue3 a)
    {
        return srgbFormats[(int)a];
    }

    /// <summary>
    /// Covers both plain and BC typeless formats. The table is independent of the bits table, so a
    /// typeless format still reports its bit count.
    /// </summary>
    public static bool IsTypeless(this ColorValue3 a)
    {
        return typelessFormats[(int)a];
    }

    /// <summary>
    /// For block-compressed formats the count is in rows of 4-pixel-tall blocks, not pixel rows.
    /// Every other format, packed and video formats included, returns height unchanged.
    /// </summary>
    public static int GetRowCount(this ColorValue3 a, int height)
    {
        switch (a)
        {
            case ColorValue3.BC1_Typeless:
            case ColorValue3.BC1_UNorm:
            case ColorValue3.BC1_UNorm_SRgb:
            case ColorValue3.BC4_SNorm:
            case ColorValue3.BC4_Typeless:
            case ColorValue3.BC4_UNorm:
            case ColorValue3.BC2_Typeless:
            case ColorValue3.BC2_UNorm:
            case ColorValue3.BC2_UNorm_SRgb:
            case ColorValue3.BC3_Typeless:
            case ColorValue3.BC3_UNorm:
            case ColorValue3.BC3_UNorm_SRgb:
            case ColorValue3.BC5_SNorm:
            case ColorValue3.BC5_Typeless:
            case ColorValue3.BC5_UNorm:
            case ColorValue3.BC6H_Sf16:
            case ColorValue3.BC6H_Typeless:
            case ColorValue3.BC6H_Uf16:
            case ColorValue3.BC7_Typeless:
            case ColorValue3.BC7_UNorm:
            case ColorValue3.BC7_UNorm_SRgb:
                // Rounds up to whole blocks: height 10 gives (10 + 3) / 4 = 3, and height 4 gives
                // 1. Height 0 or 1 still gives 1 because of Math.Max.
                return Math.Max(1, (height + 3) / 4);
        }

        // Unlisted formats, including the unknown value, fall through here with no validation of
        // height.
        return height;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Assigns one bit count to each listed format by its integer value. A value of 256 or more
    /// would throw here inside the static constructor, which surfaces as a
    /// TypeInitializationException on any later use of the type.
    /// </summary>
    private static void SetBitsPerElement(IEnumerable<ColorValue3> formats, int bitsPerElement)
    {
        foreach (var format in formats)
        {
            bitsPerPixel[(int)format] = bitsPerElement;
        }
    }

    /// <summary>
    /// Only ever writes true, so a listed format stays marked. The caller chooses which table is
    /// written, which lets one helper fill all three flag tables.
    /// </summary>
    private static void SetFormat(IEnumerable<ColorValue3> formats, bool[] holder)
    {
        foreach (var format in formats)
        {
            holder[(int)format] = true;
        }
    }

    #endregion
}
