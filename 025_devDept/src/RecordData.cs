/// <summary>
/// Mutable field bag grouping a validation context, title, vertex, point store, sizes and
/// single-character settings.
/// </summary>
internal sealed class RecordData
{
    public ValidationContext Context;

    public string Title;

    public Vertex3 Vertex;

    public char Grade;

    public char Mark;

    public double Value;

    public char Prefix;

    public char Suffix;

    public ushort Height;

    public char Alignment;

    public ushort Width;

    public char Style;

    public char Mode;

    public char Option;

    public char Status;

    public Vec3Store Points;
}
