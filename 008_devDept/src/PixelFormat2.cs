/*
 * Extensible pixel format descriptor that adds bits per pixel, a channel mask and a format GUID to
 * the base header. It copies these to and from a packed interop struct.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

internal sealed class PixelFormat2 : PixelFormatBase
{
    private short bitsPerPixel;

    public Guid FormatId;

    public ChannelMask Channels;

    internal PixelFormat2() { }

    public PixelFormat2(int rate, int bits, int channelCount)
        : base(rate, bits, channelCount)
    {
        Extension = ExtensionType.Extensible;
        ExtraSize = 22;
        bitsPerPixel = (short)bits;
        int mask = 0;
        // Sets the lowest channelCount bits; for 3 channels the loop yields 1 | 2 | 4 = 7.
        for (int i = 0; i < channelCount; i++)
        {
            mask |= 1 << i;
        }
        Channels = (ChannelMask)mask;
        // A depth of 32 bits selects one format GUID, and every other depth selects the second.
        FormatId = bits == 32 ? new Guid("17ca21e3842741d7811e57a14b2052fc") : new Guid("2abcef83aa084944aee489e44c724c3f");
    }

    /// <summary>
    /// LoadFrom and SaveTo mirror each other, copying the header and the three extra fields.
    /// </summary>
    internal void LoadFrom(ref PixelFormatData data)
    {
        ReadHeader(ref data.Header);
        bitsPerPixel = data.BitsPerPixel;
        Channels = data.Channels;
        FormatId = data.FormatId;
    }

    internal void SaveTo(ref PixelFormatData data)
    {
        WriteHeader(ref data.Header);
        data.BitsPerPixel = bitsPerPixel;
        data.Channels = Channels;
        data.FormatId = FormatId;
    }

    /// <summary>
    /// Everything except ExtraSize is left at zero.
    /// </summary>
    internal static PixelFormatData CreateDefault()
    {
        PixelFormatData data = default(PixelFormatData);
        data.Header.ExtraSize = 22;
        return data;
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "SizeCopied = {0}, SyncEdgesInitialValue = {1}, BlurYX = {2}, EditObject = {3}, Zero = {4}", base.ToString(), bitsPerPixel, Channels, FormatId, ExtraSize);
    }

    /// <summary>
    /// Laid out sequentially with 2-byte packing, so no field is padded to a 4- or 8-byte boundary.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct PixelFormatData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PixelFormatBase.BaseHeader Header;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public short BitsPerPixel;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ChannelMask Channels;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Guid FormatId;

        internal void Commit()
        {
            Header.Commit();
        }
    }
}
