/// <summary>
/// Holds one page entry's style, glyph, index, point, geometry and mesh data as public fields,
/// linked to another record through Next. The handler slot keeps one Annotation that SetHandler
/// replaces without checks and GetHandler returns as stored.
/// </summary>
sealed class PageRecord : IHandlerSlot {
    Annotation annotation;
    public ElementDataBlock Style;
    public char Marker;
    public char Separator;
    public ushort Stride;
    public uint Flags;
    public uint[] Indices;
    public string Caption;
    public string Tooltip;
    public char Prefix;
    public char Suffix;
    public Vec3Store Points;
    public uint Level;
    public char Glyph;
    public uint Offset;
    public GlyphOutlineRecord[] Geometries;
    public uint Extent;
    public Mesh2[] Slots;
    public char Tag;
    public PageRecord Next;
    public uint Revision;
    public BlockInfo Settings;
    public char Mark;
    public PageRecord() { }

    public Annotation GetHandler() {
        return annotation;
    }

    public void SetHandler(Annotation a) {
        annotation = a;
    }
}
