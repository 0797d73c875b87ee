/*
 * Holds an index that starts at zero and four corner points, each allocated up front so callers
 * can fill them in place.
 */
using devDept.Geometry;

internal sealed class QuadPoints
{
	public int index;

	public Point3D[] corners;

	public QuadPoints()
	{
		index = 0;
		corners = new Point3D[4];
		for (int i = 0; i < 4; i++)
		{
			corners[i] = new Point3D();
		}
	}
}
