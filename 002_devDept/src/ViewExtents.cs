/// <exclude/>
internal sealed class ViewExtents
{
	public double OriginX, OriginY, OriginZ;
	public Point3[] StartPoints, EndPoints;
	public int ItemCount;

	public ViewExtents()
	{
		// Each point array gets two slots; the origin and ItemCount start at zero.
		StartPoints = new Point3[2];
		EndPoints = new Point3[2];
	}
}
