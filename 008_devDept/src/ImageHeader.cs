/*
 * Holds an immutable image header. The constructor rejects a zero width or height, and any bit
 * depth not listed for the given color type. It then stores all seven values, which the accessor
 * methods and ToString read back. A separate class wraps a native SharpDX object pointer and reads
 * a single value from it.
 */
#pragma warning disable





/// <summary>
/// Readonly struct, so every field is fixed once the constructor finishes and no accessor can
/// change it.
/// </summary>
internal readonly struct ImageHeader
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int width;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int height;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly byte bitDepth;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly ImageFlags colorType;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly CompressionMethod compression;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly ScalingMode filter;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly InterlaceMethod interlace;
    public ImageHeader(int width, int height, byte bitDepth, ImageFlags colorType, CompressionMethod compression, ScalingMode filter, InterlaceMethod interlace)
    {
        if (width == 0)
        {
            throw new System.ArgumentOutOfRangeException(ResourceStrings.GetString(984657005), ResourceStrings.GetString(984656998));
        }
        if (height == 0)
        {
            throw new System.ArgumentOutOfRangeException(ResourceStrings.GetString(984656899), ResourceStrings.GetString(984656948));
        }
        // The color type must match a dictionary key exactly. For example, ColorUsed with bitDepth
        // 4 finds the set {8, 16}, which lacks 4, so ArgumentException is thrown. A flag
        // combination missing from the dictionary fails the lookup and throws the same way.
        System.Collections.Generic.HashSet<byte> allowed;
        if (!AllowedBitDepths.TryGetValue(colorType, out allowed) || !allowed.Contains(bitDepth))
        {
            throw new System.ArgumentException(string.Format(ResourceStrings.GetString(984657104), bitDepth, colorType));
        }
        this.width = width;
        this.height = height;
        this.bitDepth = bitDepth;
        this.colorType = colorType;
        // Compression, filter and interlace are stored as given, with no check against allowed
        // values.
        this.compression = compression;
        this.filter = filter;
        this.interlace = interlace;
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly byte[] HeaderBytes = new byte[] { 73, 72, 68, 82 };
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private static readonly System.Collections.Generic.IReadOnlyDictionary<ImageFlags, System.Collections.Generic.HashSet<byte>> AllowedBitDepths = new System.Collections.Generic.Dictionary<ImageFlags, System.Collections.Generic.HashSet<byte>>{ { ImageFlags.None, new System.Collections.Generic.HashSet<byte> { (byte)1, (byte)2, (byte)4, (byte)8, (byte)16 } }, { ImageFlags.ColorUsed, new System.Collections.Generic.HashSet<byte> { (byte)8, (byte)16 } }, { ImageFlags.PaletteUsed | ImageFlags.ColorUsed, new System.Collections.Generic.HashSet<byte> { (byte)1, (byte)2, (byte)4, (byte)8 } }, { ImageFlags.AlphaChannelUsed, new System.Collections.Generic.HashSet<byte> { (byte)8, (byte)16 } }, { ImageFlags.ColorUsed | ImageFlags.AlphaChannelUsed, new System.Collections.Generic.HashSet<byte> { (byte)8, (byte)16 } } };
    public int Width()
    {
        return width;
    }
    public int Height()
    {
        return height;
    }
    public byte BitDepth()
    {
        return bitDepth;
    }
    public ImageFlags ColorType()
    {
        return colorType;
    }
    public CompressionMethod Compression()
    {
        return compression;
    }
    public ScalingMode Filter()
    {
        return filter;
    }
    public InterlaceMethod Interlace()
    {
        return interlace;
    }
    public override string ToString()
    {
        // Builds the text from two format strings joined with no separator. The first holds size,
        // depth and color type, and the second holds compression, filter and interlace.
        return string.Format(ResourceStrings.GetString(984657047), new object[] { Width(), Height(), BitDepth(), ColorType() }) + string.Format(ResourceStrings.GetString(984657245), Compression(), Filter(), Interlace());
    }
}










[System.Runtime.InteropServices.Guid("EB62D63D-93DD-4318-8AE8-C6F83AD371B8")]
internal sealed partial class ComObjectHandle3 : SharpDX.CppObject
{
    /// <summary>
    /// Wraps an existing native pointer through the SharpDX base class.
    /// </summary>
    public ComObjectHandle3(System.IntPtr pointer) 
        : base(pointer)
    {
    }
    /// <summary>
    /// A zero pointer converts to null rather than to a wrapper, so callers can test the result
    /// against null.
    /// </summary>
    public static explicit operator ComObjectHandle3(System.IntPtr pointer)
    {
        if (!(pointer == System.IntPtr.Zero))
        {
            return new ComObjectHandle3(pointer);
        }
        return null;
    }
    /// <summary>
    /// Fills a bgt through ReadValue and returns it.
    /// </summary>
    public bgt GetValue()
    {
        bgt value;
        this.ReadValue(out value);
        return value;
    }
}
