/// <summary>
/// Colour data a record cursor and a sample carry along (Cursor.Data, Sample2.Tint, ValueSample.Tint); no reader or writer looks inside it yet.
/// </summary>
internal sealed class Palette
{
}
