/// <summary>
/// Implements IMeshBuilder by wrapping its arguments in new VertexFan, Body and NodeCursor objects;
/// Resize and Reset do nothing.
/// </summary>
internal sealed class GeometryFactory : IMeshBuilder
{
	public void Resize(int first, int second, int third)
	{
	}

	public void Reset()
	{
	}

	public VertexFan CreateFan(double x, double y)
	{
		return new VertexFan(x, y);
	}

	public Body BuildPath(VertexFan fan, NodeCursor cursor)
	{
		return new Body(fan, cursor);
	}

	public NodeCursor GetTransform(TaggedPlanePoint point)
	{
		return new NodeCursor((PlanePoint)point);
	}
}
