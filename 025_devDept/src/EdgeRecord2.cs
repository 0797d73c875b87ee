/// <summary>
/// Holds an edge's header, its start and end points, and a length.
/// </summary>
internal sealed class EdgeRecord2
{
  public buj Header;

  public Vec3Store Start;

  public Vec3Store End;

  public double Length;
}
