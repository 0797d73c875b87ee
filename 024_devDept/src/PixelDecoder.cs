/*
 * Reads single pixels from decoded image bytes stored row by row, each row optionally led by a
 * filter byte. The constructor takes width, flags, interlace and bit depth from CodecOptions.
 * ReadPixel either unpacks a palette index at the stored bit depth or reads bytesPerPixel raw
 * bytes into a Color2. Along the way it reduces 16-bit samples to 8 bits through Combine16.
 */
using System;


internal sealed class PixelDecoder
{
    private readonly byte[] data;

    private readonly int bytesPerPixel;

    private readonly int width;

    private readonly PixelBuffer2 palette;

    private readonly PaletteFlags flags;

    /// <summary>
    /// 1 for non-interlaced data, where each row starts with one filter byte, and 0 for Adam7,
    /// whose rows are read with no such byte.
    /// </summary>
    private readonly int filterByteCount;

    private readonly int bitDepth;

    public PixelDecoder(byte[] data, int bytesPerPixel, PixelBuffer2 palette, CodecOptions options)
    {
        if (width < 0)
        {
            throw new ArgumentOutOfRangeException(string.Format(StringTable.GetString(873962602), width));
        }
        this.data = data ?? throw new ArgumentNullException(StringTable.GetString(873962659));
        this.bytesPerPixel = bytesPerPixel;
        this.palette = palette;
        width = options.ipe();
        flags = options.iph();
        filterByteCount = ((options.ipk() != InterlaceMethod.Adam7) ? 1 : 0);
        bitDepth = options.ipg();
    }

    public Color2 ReadPixel(int x, int y)
    {
        if (palette != null)
        {
            // Palette pixels are packed several per byte: depth 2 gives 4 per byte. A width of 10
            // then makes each row 1 filter byte plus ceil(10/4) = 3 data bytes, 4 in all. This
            // path always counts the filter byte.
            int pixelsPerByte = 8 / bitDepth;
            int rowLength = 1 + (width + pixelsPerByte - 1) / pixelsPerByte;
            int byteColumn = x / pixelsPerByte;
            int offset = 1 + y * rowLength + byteColumn;
            byte packed = data[offset];
            if (bitDepth == 8)
            {
                return palette.GetColor(packed);
            }
            // Pixels fill each byte from the high bits down: at depth 2, x = 5 sits at position 1,
            // shift 8 - 2*2 = 4, so the index is (packed >> 4) & 3.
            int position = x % pixelsPerByte;
            int shift = 8 - (position + 1) * bitDepth;
            int paletteIndex = packed >> shift & (1 << bitDepth) - 1;
            return palette.GetColor(paletteIndex);
        }
        // Every earlier row adds its filter byte plus width*bytesPerPixel data bytes. At 3 bytes
        // per pixel and width 10, pixel (2, 1) starts at 1 + 1 + 30 + 6 = 38 when filterByteCount
        // is 1.
        int start = filterByteCount + filterByteCount * y + bytesPerPixel * width * y + bytesPerPixel * x;
        byte first = data[start];
        switch (bytesPerPixel)
        {
            case 1:
                return new Color2(first, first, first, byte.MaxValue, true);
            case 2:
                // Two bytes form one 16-bit gray sample when flags are None, otherwise 8-bit gray
                // followed by 8-bit alpha.
                if (flags == PaletteFlags.None)
                {
                    byte second = data[start + 1];
                    byte gray = Combine16(first, second);
                    return new Color2(gray, gray, gray, byte.MaxValue, true);
                }
                return new Color2(first, first, first, data[start + 1], true);
            case 3:
                return new Color2(first, data[start + 1], data[start + 2], byte.MaxValue, false);
            case 4:
                // Four bytes form 16-bit gray plus 16-bit alpha when the alpha flag is set,
                // otherwise 8-bit red, green, blue and alpha.
                if (flags == PaletteFlags.AlphaChannelUsed)
                {
                    byte grayLow = data[start + 1];
                    byte alphaHigh = data[start + 2];
                    byte alphaLow = data[start + 3];
                    byte gray = Combine16(first, grayLow);
                    byte alpha = Combine16(alphaHigh, alphaLow);
                    return new Color2(gray, gray, gray, alpha, true);
                }
                return new Color2(first, data[start + 1], data[start + 2], data[start + 3], false);
            case 6:
                // Six bytes are 16-bit red, green and blue; only each sample's high byte is used.
                return new Color2(first, data[start + 2], data[start + 4], byte.MaxValue, false);
            case 8:
                {
                    // Eight bytes are 16-bit red, green, blue and alpha, each scaled down through
                    // Combine16.
                    int index = start;
                    byte r = Combine16(data[index++], data[index++]);
                    byte g = Combine16(data[index++], data[index++]);
                    byte b = Combine16(data[index++], data[index++]);
                    byte a = Combine16(data[index++], data[index++]);
                    return new Color2(r, g, b, a, false);
                }
            default:
                throw new InvalidOperationException(string.Format(StringTable.GetString(873962670), bytesPerPixel));
        }
    }

    /// <summary>
    /// Scales a big-endian 16-bit sample to 0–255 with rounding: 0x12, 0x34 is 4660, and
    /// 4660*255/65535 ≈ 18.13 rounds to 18, while 0xFF, 0xFF gives 255.
    /// </summary>
    private static byte Combine16(byte high, byte low)
    {
        int value = (high << 8) + low;
        return (byte)Math.Round((double)(255 * value) / 65535.0);
    }
}
