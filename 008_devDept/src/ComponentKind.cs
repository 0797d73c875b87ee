/// <summary>
/// Looks up the objects of a document by their indirect reference, and replaces them.
/// </summary>
internal interface ComponentKind
{
    /// <summary>
    /// The object the reference points at.
    /// </summary>
    Resolution Resolve(NodeKey key);

    /// <summary>
    /// The object the reference points at, for reading it before it is replaced.
    /// </summary>
    Resolution __nb1c7ba3cabe58b2c3dc94e54(NodeKey key);

    /// <summary>
    /// Replaces the object the reference points at with a new value.
    /// </summary>
    void Replace(NodeKey key, Expression2 value);
}
