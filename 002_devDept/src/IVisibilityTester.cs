/// <summary>
/// Combines an edit check with a Try lookup keyed by a byte kind and a reader.
/// </summary>
internal interface IVisibilityTester
{
    bool CanEdit();
    bool TryGetEntry(byte kind, IStreamReader reader, out Expression2 entry);
}
