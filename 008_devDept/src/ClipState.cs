/// <summary>
/// The resources of the page being read, as far as the operations look them up by name.
/// </summary>
internal interface ClipState
{
    /// <summary>
    /// The colour space the page's resources name so, when they have one.
    /// </summary>
    bool TryGetColorSpace(ComponentTypes name, out ComponentRecord record);
}
