/// <summary>
/// Turns a resource's raw samples into an RGB pixel buffer. It returns false for a missing, indexed
/// or pattern color view, or for unreadable bytes. The bytes are first filtered. Their count must
/// equal width × height × components, though a trailing LF, CR or CRLF is allowed. Each pixel is
/// then converted as CMYK, copied as RGB, or replicated as gray. Any exception yields false with
/// pixels left null.
/// </summary>
internal static class ImageDecoder
{
    public static bool TryDecodeImage(IResourceSource source, out byte[] pixels)
    {
        pixels = null;
        if (source.GetView() == null || source.GetView() is IndexedColorSpace2 || source.GetView().wjk() == ColorSpaceKind.Pattern || !source.TryGetBytes(out var collection))
        {
            return false;
        }

        try
        {
            collection = ImageFilters.vhj(source.GetView(), collection, source.GetMipLevels(), source.GetWidth(), source.GetHeight());
            var num = source.GetView().Precision();
            var flag = num == 3;
            var writer = PixelBuffer.zlk(source.GetWidth(), source.GetHeight(), false);
            // For a 2×2 image with 3 components this is 12; 13 bytes pass only if the last is 10
            // or 13, and 14 only if they end with 13, 10.
            var num2 = source.GetWidth() * source.GetHeight() * num;
            var count = collection.Count;
            if ((collection.Count != num2 && (count != num2 + 1 || collection[count - 1] != 10) && (count != num2 + 1 || collection[count - 1] != 13) && (count != num2 + 2 || collection[count - 2] != 13 || collection[count - 1] != 10)))
            {
                return false;
            }

            int num3;
            int num4;
            int num5;
            int num6;
            int num7;
            int num8;
            int num9;
            int num10;
            int num11;
            // The CMYK path runs for the CMYK color kind or any 4-component view. For example
            // C=255, M=Y=K=0 gives r=0, g=255, b=255.
            if (source.GetView().wjk() == ColorSpaceKind.DeviceCMYK || num == 4)
            {
                num3 = 0;
                for (num4 = 0; num4 < source.GetHeight(); num4++)
                {
                    for (num5 = 0; num5 < source.GetWidth(); num5++)
                    {
                        var num12 = (double)collection[num3++] / 255.0;
                        var num13 = (double)collection[num3++] / 255.0;
                        var num14 = (double)collection[num3++] / 255.0;
                        var num15 = (double)collection[num3++] / 255.0;
                        var r = (byte)(255.0 * (1.0 - num12) * (1.0 - num15));
                        var g = (byte)(255.0 * (1.0 - num13) * (1.0 - num15));
                        var b2 = (byte)(255.0 * (1.0 - num14) * (1.0 - num15));
                        writer.zll(r, g, b2, num5, num4);
                    }
                }
            }
            else if (flag)
            {
                num6 = 0;
                for (num7 = 0; num7 < source.GetHeight(); num7++)
                {
                    for (num8 = 0; num8 < source.GetWidth(); num8++)
                    {
                        writer.zll(collection[num6++], collection[num6++], collection[num6++], num8, num7);
                    }
                }
            }
            else
            {
                // Any other component count is read as one gray byte per pixel, copied into r, g
                // and b.
                num9 = 0;
                for (num10 = 0; num10 < source.GetHeight(); num10++)
                {
                    for (num11 = 0; num11 < source.GetWidth(); num11++)
                    {
                        var num16 = collection[num9++];
                        writer.zll(num16, num16, num16, num11, num10);
                    }
                }
            }

            pixels = writer.zlm();
            return true;
        }
        catch
        {
        }

        return false;
    }
}
