/// <summary>
/// Common base of the per-type data records of drawing objects; the records carry all their own
/// fields, so the base adds none.
/// </summary>
internal class MarkerBase
{
}
