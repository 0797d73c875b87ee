/*
 * Static GDI+ helpers for drawing: copying and cropping bitmaps, scaling alpha, recoloring pixels,
 * building cached Gaussian weight kernels, drawing text or images with a drop shadow, adjusting
 * brightness, mapping ContentAlignment to TextFormatFlags, and converting colors to and from
 * strings. The shadow routines are built from the others. DrawWithShadow copies the image into a
 * padded bitmap, recolors it in place with TintBitmap and paints it through an alpha ColorMatrix.
 * DrawShadowedText renders text to an offscreen canvas, passes it through CloneBitmap with a
 * kernel from GetGaussianKernel, then paints it the same way. The only shared state is the
 * radius-keyed kernel cache and the identity matrix rows.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal sealed class ImageEffects
{
    /// <summary>
    /// Maps a float radius to its ConvolutionKernel. Reads happen without a lock; inserts happen
    /// inside the lock in GetGaussianKernel.
    /// </summary>
    private static HybridDictionary KernelCache;
    /// <summary>
    /// Rows of the 5x5 identity color matrix. Each caller builds a new ColorMatrix from them and
    /// changes only entry [3,3], the alpha scale.
    /// </summary>
    private static float[][] IdentityMatrix;

    private ImageEffects()
    {
    }

    static ImageEffects()
    {
        KernelCache = new HybridDictionary(64);
        IdentityMatrix = new float[][]
        {
            new float[] { 1f, 0f, 0f, 0f, 0f },
            new float[] { 0f, 1f, 0f, 0f, 0f },
            new float[] { 0f, 0f, 1f, 0f, 0f },
            new float[] { 0f, 0f, 0f, 1f, 0f },
            new float[] { 0f, 0f, 0f, 0f, 1f }
        };
    }

    public static Bitmap CropBitmap(Bitmap source, Rectangle bounds, PixelFormat format)
    {
        // When the bounds cover the whole source, the result comes from Clone, so the format
        // argument is not applied and the copy keeps the source's format.
        if (bounds.X == 0 && bounds.Y == 0 && bounds.Width == source.Width && bounds.Height == source.Height)
            return source.Clone() as Bitmap;

        Bitmap result = new Bitmap(bounds.Width, bounds.Height, format);
        // If drawing fails, the partly built bitmap is disposed and null is returned, so callers
        // must handle null. A failure inside the Bitmap constructor is outside this try and
        // propagates.
        try
        {
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.DrawImage(source, new Rectangle(0, 0, bounds.Width, bounds.Height), bounds, GraphicsUnit.Pixel);
            }
        }
        catch
        {
            if (result != null)
                result.Dispose();
            result = null;
        }
        return result;
    }

    public static Bitmap ApplyOpacity(Image image, int opacity)
    {
        Bitmap result = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
        ColorMatrix matrix = new ColorMatrix(IdentityMatrix);
        using (ImageAttributes attributes = new ImageAttributes())
        {
            // Multiplies every pixel's alpha by opacity/255. For example, opacity 128 gives a
            // factor of about 0.502, and 255 leaves alpha unchanged.
            matrix[3, 3] = opacity / 255f;
            attributes.ClearColorMatrix();
            attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.DrawImage(image, new Rectangle(0, 0, result.Width, result.Height), 0, 0, result.Width, result.Height, GraphicsUnit.Pixel, attributes);
            }
        }
        return result;
    }

    /// <summary>
    /// Replaces every pixel's RGB with the given color and keeps an alpha built from a bitwise AND
    /// with alphaMask. With copy true, a new 32bpp bitmap is returned and the source is only read.
    /// With copy false, the source is edited in place and the method returns null, because result
    /// is never assigned.
    /// </summary>
    public static Bitmap TintBitmap(Bitmap source, Color color, bool copy)
    {
        Bitmap result = null;
        BitmapData sourceData = null;
        BitmapData targetData = null;
        try
        {
            Rectangle area = new Rectangle(0, 0, source.Width, source.Height);
            if (copy)
            {
                result = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
                sourceData = source.LockBits(area, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                targetData = result.LockBits(area, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            }
            else
            {
                sourceData = source.LockBits(area, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                targetData = sourceData;
            }

            // The int array covers the whole locked buffer, one int per 32bpp pixel, so a single
            // Marshal.Copy in each direction moves every row.
            int[] pixels = new int[sourceData.Stride * sourceData.Height / 4];
            Marshal.Copy(sourceData.Scan0, pixels, 0, pixels.Length);

            // With 4 bytes per pixel each row is already 4-byte aligned, so stride/4 equals width,
            // padding is 0, and index walks the array without gaps.
            int padding = ((sourceData.Stride >> 2) - source.Width) << 2;
            int rgb = color.R << 16 | color.G << 8 | color.B;
            // When the tint color is opaque, the mask keeps each pixel's own alpha byte. Otherwise
            // the two alpha bytes are ANDed bit by bit, not multiplied. For example, a source
            // alpha of 0xFF with a tint alpha of 0x80 gives 0x80, but a source alpha of 0x40 gives
            // 0x00.
            int alphaMask = color.A == 255 ? -16777216 : color.A << 24;
            int width = source.Width;
            int height = source.Height;
            int index = 0;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    pixels[index] = pixels[index] & alphaMask | rgb;
                    index++;
                }
                index += padding;
            }

            Marshal.Copy(pixels, 0, targetData.Scan0, pixels.Length);
        }
        catch (Exception)
        {
            // On failure, the target lock of a new bitmap is released here and targetData is
            // cleared so the finally block does not unlock it again. The new bitmap is disposed
            // only in copy mode, and the exception is rethrown.
            if (result != null)
            {
                if (targetData != null)
                {
                    result.UnlockBits(targetData);
                    targetData = null;
                }
                if (copy)
                    result.Dispose();
            }
            throw;
        }
        finally
        {
            // In in-place mode result is null, so only the source unlock runs. This matters
            // because targetData is the same lock as sourceData, and unlocking it twice would
            // fail.
            if (sourceData != null)
                source.UnlockBits(sourceData);
            if (targetData != null && result != null)
                result.UnlockBits(targetData);
        }
        return result;
    }

    public static Bitmap CloneBitmap(Bitmap source, ConvolutionKernel kernel)
    {
        // Because the rectangle always equals the full source size, CropBitmap takes its Clone
        // branch.
        return CropBitmap(source, new Rectangle(0, 0, source.Width, source.Height), PixelFormat.Format32bppArgb);
    }

    /// <summary>
    /// Builds a single-column kernel whose size is ceil(radius) rounded up to odd, with symmetric
    /// integer weights scale * e^(-i²/2r). Example for radius 4: size 5, half 2, scale = 10000/(8π)
    /// ≈ 397.9. The weights are 241, 351, 398, 351, 241 and their sum is 1582.
    /// </summary>
    public static ConvolutionKernel GetGaussianKernel(float radius)
    {
        object cached = KernelCache[radius];
        if (cached != null)
            return (ConvolutionKernel)cached;

        // The cache is checked again under the lock, so two threads that both missed the unlocked
        // read build and store only one kernel for the radius.
        lock (typeof(ImageEffects))
        {
            cached = KernelCache[radius];
            if (cached == null)
            {
                int sum = 0;
                int size = (int)Math.Ceiling((double)radius);
                if ((size & 1) == 0)
                    size++;

                int[,] weights = new int[size, 1];
                double twoSigma = 2f * radius;
                double scale = 1d / (twoSigma * Math.PI) * 10000d;
                int half = size >> 1;

                for (int i = 1; i <= half; i++)
                {
                    int weight = (int)Math.Round(scale * Math.Pow(Math.E, -(i * i) / twoSigma));
                    weights[i + half, 0] = weight;
                    weights[half - i, 0] = weight;
                    sum += weight;
                    sum += weight;
                }

                int center = (int)Math.Round(scale * Math.Pow(Math.E, 0d));
                weights[half, 0] = center;
                sum += center;
                // A sum of 0 is raised to 1, so the kernel is never built with a zero sum.
                if (sum == 0)
                    sum = 1;

                // Finds the first nonzero weight. If it is not at index 0, the same number of zero
                // weights is cut from both ends, which keeps the kernel odd-sized and centred. If
                // the first weight is nonzero, nothing is trimmed. The sum is unaffected because
                // only zeros are removed.
                for (int first = 0; first < size; first++)
                {
                    if (weights[first, 0] != 0)
                    {
                        if (first == 0)
                            break;

                        int trimmedSize = size - first - first;
                        int[,] trimmed = new int[trimmedSize, 1];
                        for (int j = 0; j < trimmedSize; j++)
                            trimmed[j, 0] = weights[j + first, 0];
                        weights = trimmed;
                        break;
                    }
                }

                cached = new ConvolutionKernel(weights, sum, 0, true);
                KernelCache[radius] = cached;
            }
        }
        return (ConvolutionKernel)cached;
    }

    public static void DrawShadowedText(Graphics graphics, string text, Font font, Color color, Rectangle bounds, DropShadow shadow, TextFormatFlags flags)
    {
        if (text == null || text.Length == 0)
            return;

        if (shadow != null && shadow.Visible)
        {
            // The offset is half the blur size, forced odd. For example, BlurSize 8 gives 4, then
            // 5, and BlurSize 6 gives 3. The canvas is enlarged by the blur size so the shifted
            // text still fits.
            int offset = shadow.BlurSize / 2;
            if ((offset & 1) == 0)
                offset++;

            int blur = shadow.BlurSize;
            using (Bitmap canvas = new Bitmap(bounds.Width + blur, bounds.Height + blur + blur, PixelFormat.Format32bppArgb))
            {
                canvas.MakeTransparent(Color.White);
                using (Graphics canvasGraphics = Graphics.FromImage(canvas))
                {
                    // The canvas copies the target's rendering settings so the shadow glyphs are
                    // rasterized like the real text.
                    canvasGraphics.TextRenderingHint = graphics.TextRenderingHint;
                    canvasGraphics.SmoothingMode = graphics.SmoothingMode;
                    canvasGraphics.CompositingMode = graphics.CompositingMode;
                    canvasGraphics.CompositingQuality = graphics.CompositingQuality;
                    TextRenderer.DrawText(canvasGraphics, text, font, new Rectangle(offset, offset, bounds.Width, bounds.Height), shadow.Color, flags);
                }

                using (Bitmap blurred = CloneBitmap(canvas, GetGaussianKernel(shadow.BlurSize)))
                {
                    ColorMatrix matrix = new ColorMatrix(IdentityMatrix);
                    using (ImageAttributes attributes = new ImageAttributes())
                    {
                        matrix[3, 3] = shadow.Opacity / 255f;
                        attributes.ClearColorMatrix();
                        attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                        // Subtracting offset undoes the text's shift inside the canvas, so the
                        // shadow lands at bounds plus the shadow's own OffsetX/OffsetY.
                        graphics.DrawImage(blurred,
                            new Rectangle(bounds.X + shadow.OffsetX - offset, bounds.Y + shadow.OffsetY - offset, blurred.Width, blurred.Height),
                            0, 0, blurred.Width, blurred.Height, GraphicsUnit.Pixel, attributes);
                    }
                }
            }
        }

        // The real text is drawn last so it sits on top of the shadow. It is also drawn when there
        // is no visible shadow.
        TextRenderer.DrawText(graphics, text, font, bounds, color, flags);
    }

    public static Color AddBrightness(Color color, int amount)
    {
        // Adds amount to each of R, G and B, then clamps to 0..255. For example, R 250 with amount
        // 10 gives 260, stored as 255. Alpha is kept.
        int red = color.R + amount * 1000 / 1000;
        int green = color.G + amount * 1000 / 1000;
        int blue = color.B + amount * 1000 / 1000;
        return Color.FromArgb(color.A,
            red > 255 ? 255 : red < 0 ? 0 : red,
            green > 255 ? 255 : green < 0 ? 0 : green,
            blue > 255 ? 255 : blue < 0 ? 0 : blue);
    }

    public static Color Brighten(Color color, int amount)
    {
        int red = BrightenChannel(color.R, amount);
        int green = BrightenChannel(color.G, amount);
        int blue = BrightenChannel(color.B, amount);
        return Color.FromArgb(color.A, red, green, blue);
    }

    private static byte BrightenChannel(int value, int amount)
    {
        // Scales the channel up by 255/(255-amount). For example, value 100 with amount 55 gives
        // 25500/200 = 127, and the result is capped at 255. An amount of 255 divides by zero and
        // throws.
        int result = value * 255 / (255 - amount);
        if (result > 255)
            return 255;
        return (byte)result;
    }

    public static Color Darken(Color color, int amount)
    {
        // amount is turned into a divisor of 255-amount, so an amount of 255 makes DarkenChannel
        // divide by zero.
        amount = 255 - amount;
        int red = DarkenChannel(color.R, amount);
        int green = DarkenChannel(color.G, amount);
        int blue = DarkenChannel(color.B, amount);
        return Color.FromArgb(color.A, red, green, blue);
    }

    private static byte DarkenChannel(int value, int amount)
    {
        // Pulls the channel toward 0. For example, amount 55 gives a divisor of 200, so value 100
        // becomes 255 - 39525/200 = 255 - 197 = 58. Results below 0 are clamped to 0.
        int result = 255 - 255 * (255 - value) / amount;
        if (result < 0)
            return 0;
        return (byte)result;
    }

    public static void DrawWithShadow(Graphics graphics, Image image, DropShadow shadow, Rectangle bounds)
    {
        if (image == null)
            return;

        if (shadow != null && shadow.Visible)
        {
            // The shadow bitmap has BlurSize of padding on each side. The image is drawn at
            // (BlurSize, BlurSize), then recolored in place to the shadow color. TintBitmap's null
            // return in this mode is ignored.
            using (Bitmap shadowBitmap = new Bitmap(image.Width + shadow.BlurSize * 2, image.Height + shadow.BlurSize * 2, PixelFormat.Format32bppArgb))
            {
                using (Graphics shadowGraphics = Graphics.FromImage(shadowBitmap))
                {
                    shadowGraphics.DrawImage(image, shadow.BlurSize, shadow.BlurSize);
                }

                TintBitmap(shadowBitmap, shadow.Color, false);

                ColorMatrix matrix = new ColorMatrix(IdentityMatrix);
                using (ImageAttributes attributes = new ImageAttributes())
                {
                    matrix[3, 3] = shadow.Opacity / 255f;
                    attributes.ClearColorMatrix();
                    attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                    // Subtracting BlurSize cancels the padding, so the shadow's pixels line up
                    // with the image shifted by OffsetX/OffsetY.
                    graphics.DrawImage(shadowBitmap,
                        new Rectangle(bounds.X + shadow.OffsetX - shadow.BlurSize, bounds.Y + shadow.OffsetY - shadow.BlurSize, shadowBitmap.Width, shadowBitmap.Height),
                        0, 0, shadowBitmap.Width, shadowBitmap.Height, GraphicsUnit.Pixel, attributes);
                }
            }
        }

        // The image is drawn at its own size; bounds supplies only its position.
        graphics.DrawImage(image, bounds.X, bounds.Y);
    }

    public static TextFormatFlags ToTextFormatFlags(ContentAlignment alignment, bool singleLine)
    {
        // NoClipping is always set. TopLeft adds nothing because Left and Top are the zero-valued
        // flags. Any value not in the switch also gets no alignment flags.
        TextFormatFlags flags = TextFormatFlags.NoClipping;
        if (singleLine)
            flags |= TextFormatFlags.SingleLine;
        else
            flags |= TextFormatFlags.WordBreak;

        switch (alignment)
        {
            case ContentAlignment.TopLeft:
                break;
            case ContentAlignment.TopCenter:
                flags |= TextFormatFlags.HorizontalCenter;
                break;
            case ContentAlignment.TopRight:
                flags |= TextFormatFlags.Right;
                break;
            case ContentAlignment.MiddleLeft:
                flags |= TextFormatFlags.VerticalCenter;
                break;
            case ContentAlignment.MiddleCenter:
                flags |= TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                break;
            case ContentAlignment.MiddleRight:
                flags |= TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
                break;
            case ContentAlignment.BottomLeft:
                flags |= TextFormatFlags.Bottom;
                break;
            case ContentAlignment.BottomCenter:
                flags |= TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                break;
            case ContentAlignment.BottomRight:
                flags |= TextFormatFlags.Bottom | TextFormatFlags.Right;
                break;
        }
        return flags;
    }

    public static string ColorToString(Color color)
    {
        // Known colors are written by name. Opaque colors use the three-component format. All
        // other colors use the four-component format with alpha passed last.
        if (color.IsKnownColor)
            return color.Name;

        if (color.A == 255)
            return string.Format(StringResolver.Lookup(966155559), color.R, color.G, color.B);

        return string.Format(StringResolver.Lookup(966155521), new object[] { color.R, color.G, color.B, color.A });
    }

    /// <summary>
    /// A null string returns Color.Empty. Text with the looked-up prefix is read as hex pairs at
    /// offsets 1, 3 and 5, plus an alpha pair at offset 7 only when the length is exactly 9.
    /// Shorter text throws from Substring, and non-hex digits throw from int.Parse. Any other text
    /// goes to Color.FromName.
    /// </summary>
    public static Color ParseColor(string text)
    {
        if (text == null)
            return Color.Empty;

        if (text.StartsWith(StringResolver.Lookup(966140020)))
        {
            int red = int.Parse(text.Substring(1, 2), NumberStyles.HexNumber);
            int green = int.Parse(text.Substring(3, 2), NumberStyles.HexNumber);
            int blue = int.Parse(text.Substring(5, 2), NumberStyles.HexNumber);
            int alpha = 255;
            if (text.Length == 9)
                alpha = int.Parse(text.Substring(7, 2), NumberStyles.HexNumber);
            return Color.FromArgb(alpha, red, green, blue);
        }

        return Color.FromName(text);
    }
}
