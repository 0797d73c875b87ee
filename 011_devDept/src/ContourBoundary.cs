/*
 * Wraps a closed vertex path as a toolpath that rejects segments with intersection points on the
 * wrong side of the contour, then defers to the base check.
 */
using System;
using System.Collections.Generic;

using devDept.Geometry;
using devDept.Serialization;
using devDept.Graphics;
using devDept.Eyeshot.Milling;


internal sealed class ContourBoundary : ToolpathBase
{
	/// <summary>
	/// Open vertex sets throw here.
	/// </summary>
	public ContourBoundary(Point3D[] vertices) : base(vertices)
	{
		// checks if curve is closed
		if(!Machining.IsClosed(vertices))
			throw new Exception(StringResources.Resolve(923209631));
	}

	public ContourBoundary(ToolpathBase curve) : base(curve)
	{
	}

	internal override bool IntersectWorkpiece(PathSegment segment, cutDirectionType direction, double tol = 0.000001)
	{
		// Clockwise vertices and conventional cutting each flip the expected side, so together
		// they cancel out.
		bool needInvert = Utility.IsOrientedClockwise<Point3D>(Vertices);
		if (direction == cutDirectionType.Conventional)
			needInvert = !needInvert;

		foreach (Point3D v in segment.interPoints)
		{
			if (Point2D.DistanceSquared(v, segment.origin) < tol * tol)
			{
				// skips points at the segment origin because of floating point rounding
				continue;
			}

			// Each remaining point's inside test must equal needInvert, or the segment is
			// rejected.
			if (Utility.PointInPolygon((Point2D)v, (IList<Point2D>)Vertices) != needInvert)
			{
				return false;
			}
		}
		return base.IntersectWorkpiece(segment, direction, tol);
	}

	public override object Clone()
	{
		return new ContourBoundary(this);
	}


}
