/*
 * Holds a set of polygons with the lower and upper corners of all their points, and recomputes the
 * corners whenever the polygons are replaced.
 */
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class Bounds2D
{
	private IList<IList<Point2D>> polygons;

	private Point2D lowerBound;

	private Point2D upperBound;

	public Bounds2D(IList<IList<Point2D>> vertices)
	{
		SetPolygons(vertices);
	}

	public IList<IList<Point2D>> GetPolygons()
	{
		return polygons;
	}

	public void SetPolygons(IList<IList<Point2D>> vertices)
	{
		polygons = vertices;
		// Both corners start at the opposite extremes before UpdateMinMax visits each polygon with
		// no transformation. An empty list leaves them at Point2D.MaxValue and Point2D.MinValue.
		lowerBound = Point2D.MaxValue;
		upperBound = Point2D.MinValue;
		foreach (IList<Point2D> item in polygons)
		{
			Utility.UpdateMinMax((Transformation)null, item, item.Count, lowerBound, upperBound);
		}
	}

	public Point2D GetLowerBound()
	{
		return lowerBound;
	}

	public Point2D GetUpperBound()
	{
		return upperBound;
	}
}
