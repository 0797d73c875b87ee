/// <summary>
/// Kind of a diagnostic note: one text, a pair of texts, or a marker with two texts.
/// </summary>
internal enum NodeKind
{
    Text,
    Pair,
    Marker,
}
