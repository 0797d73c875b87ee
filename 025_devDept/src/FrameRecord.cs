/// <summary>
/// One face record of a MeshData; the mesh data only holds it.
/// </summary>
internal sealed class FrameRecord
{
}
