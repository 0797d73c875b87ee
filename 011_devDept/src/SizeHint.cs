/// <summary>
/// Mutable pair of unsigned width and height hints.
/// </summary>
internal sealed class SizeHint
{
    public uint WidthHint;
    public uint HeightHint;

    public SizeHint() { }
}
