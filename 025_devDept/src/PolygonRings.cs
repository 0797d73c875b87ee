/*
 * Extends bsb with Rings, a jagged array of 2D point arrays.
 */
using devDept.Geometry;

internal sealed class PolygonRings : bsb
{
	public Point2D[][] Rings;
}
