/// <summary>
/// A mesh slot of a drawing page record (PageRecord.Slots, and the Mesh of a glyph record); the
/// records only hold it.
/// </summary>
internal sealed class Mesh2
{
}
