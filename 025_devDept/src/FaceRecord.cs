/// <summary>
/// Plain record pairing a vertex with 16-bit flags and a color.
/// </summary>
internal sealed class FaceRecord
{
  public btl Vertex;
  public ushort Flags;
  public Vec3Store Color;
}
