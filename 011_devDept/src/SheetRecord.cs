/// <summary>
/// Collects a sheet's counts, scaling and placement values, char settings, and arrays of items,
/// layers, markers, segments and points. It is keyed by a ChannelData value that ICurveKeyAccessor
/// callers read and replace through GetKey and SetKey.
/// </summary>
internal sealed class SheetRecord : ICurveKeyAccessor
{
    private ChannelData key;

    public uint Revision;

    public uint Generation;

    public double Zoom;

    public double Rotation;

    public uint PageCount;

    public double Opacity;

    public uint Copies;

    public ValueRecord[] Items;

    public string Title;

    public double Scale;

    public Vector33 Bounds;

    public string Author;

    public char Locale;

    public char Locked;

    public char Printable;

    public char Mode;

    public uint Flags;

    public HatchData[] Layers;

    public ushort Width;

    public ushort Height;

    public double Left;

    public double Top;

    public char Separator;

    public ushort Dpi;

    public ElementRecord2[] Markers;

    public char Tag;

    public double Factor;

    public uint Version;

    public Point2D3[] Segments;

    public uint Checksum;

    /// <summary>
    /// Every array field here starts null until assigned, so readers must handle a missing Items,
    /// Layers, Markers, Segments or Points array.
    /// </summary>
    public Frame2[] Points;

    [System.Runtime.CompilerServices.SpecialName]
    public ChannelData GetKey()
    {
        return key;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetKey(ChannelData value)
    {
        key = value;
    }
}
