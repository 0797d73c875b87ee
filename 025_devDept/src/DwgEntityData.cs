/// <summary>
/// Raw values read for a drawing entity.
/// </summary>
internal sealed class DwgEntityData
{
    /// <summary>
    /// Extension, Reactors and Attributes start as new records, so they are non-null from
    /// construction. The other reference fields, such as the Vec3Store and BlockInfo values and the
    /// Knots and Weights arrays, stay null until the reader assigns them.
    /// </summary>
    public string Name;
    public Vec3Store Layer;
    public BlockInfo Style;
    public Vec3Store Linetype;
    public Vec3Store Material;
    public double ScaleX;
    public double ScaleY;
    public double ScaleZ;
    public double Thickness;
    public ushort Flags;
    public EntryRecord Extension = new EntryRecord();
    public ushort Version;
    public ushort Revision;
    public EntryRecord Reactors = new EntryRecord();
    public double Elevation;
    public uint Handle;
    public char Kind;
    public char Mode;
    public ushort Weight;
    public char Justify;
    public double Width;
    public double Height;
    public char Rotation;
    public uint Flagset;
    public double[] Knots;
    public char Align;
    public char Spacing;
    public BlockInfo Owner;
    public char Tag;
    public Vec3Store Start;
    public Vec3Store End;
    public Vec3Store Center;
    public double Radius;
    public EntryRecord Attributes = new EntryRecord();
    public double[] Weights;

    public DwgEntityData()
    {
    }
}
