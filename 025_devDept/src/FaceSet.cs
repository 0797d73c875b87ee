/// <summary>
/// The second member of a SurfacePair; the pair only holds it.
/// </summary>
internal sealed class FaceSet
{
}
