using devDept.Geometry;

internal sealed class OffsetPoint : Point3D
{
	public readonly double XOffset;

	public readonly double YOffset;

	public OffsetPoint(Point3D vPnt, double x1 = 0, double y1 = 0) : base(vPnt)
	{
		XOffset = x1;
		YOffset = y1;
	}
}
