/// <summary>
/// Implements the kernel factory by wrapping constructors for positions, edges and faces; the first
/// method and Reset do nothing.
/// </summary>
internal sealed class GeometryFactory : IGeometryKernel
{
  public void __n30e85f2ad0cede6d638a031b(int a, int b, int c)
  {
  }

  public void Reset()
  {
  }

  public Point2D3 CreatePosition(double a, double b) => new Point2D3(a, b);

  public Edge3 CreateEdge(Point2D3 a, Face2 b) => new Edge3(a, b);

  public Face2 GetFace(Element3 a) => new Face2((NodeBase) a);
}
