/*
 * Wraps a decoded image header, a factory that produces image regions, and an extra transparency
 * flag. Every Load overload ends in PngReader.opf. The byte array and path forms open a stream,
 * read from it, and dispose it when the call returns.
 */
using System;
using System.IO;

/// <summary>
/// Decoded image with its header
/// </summary>
internal sealed class LoadedImage
{
    private readonly ImageFactory _factory;
    private readonly bool _hasTransparency;
    private readonly ImageHeader _header;

    internal LoadedImage(ImageHeader header, ImageFactory factory, bool hasTransparency)
    {
        _header = header;
        _factory = factory ?? throw new ArgumentNullException(ResourceStrings.GetString(984657165));
        _hasTransparency = hasTransparency;
    }

    public ImageHeader GetImageSource()
    {
        return _header;
    }

    public int GetWidth()
    {
        return GetImageSource().Width();
    }

    public int GetHeight()
    {
        return GetImageSource().Height();
    }

    public bool HasAlpha()
    {
        // Alpha is reported when the header's color type has the AlphaChannelUsed bit set, or when
        // the loader passed hasTransparency as true.
        return (GetImageSource().ColorType() & ImageFlags.AlphaChannelUsed) != 0 || _hasTransparency;
    }

    public ImageRegion GetRegion(int x, int y)
    {
        // Regions come straight from the factory for the given coordinates.
        return _factory.slv(x, y);
    }

    public static LoadedImage Load(Stream stream, ImageLoadOptions options)
    {
        return PngReader.opf(stream, options);
    }

    public static LoadedImage Load(byte[] data, ImageLoadOptions options)
    {
        using (MemoryStream stream = new MemoryStream(data))
        {
            return PngReader.opf(stream, options);
        }
    }

    public static LoadedImage Load(string path, ImageLoadOptions options)
    {
        using (FileStream stream = File.OpenRead(path))
        {
            return Load(stream, options);
        }
    }
}
