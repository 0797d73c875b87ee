/*
 * Task that projects each of its points onto nearby surfaces of a comparison geometry. Configure
 * must run before Run, because it stores the setup, the geometry and the optional rough-stock box
 * that Intersect reads. Run then handles Points one at a time.
 */
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot.Milling;
using devDept.Geometry;

internal sealed class ToolpathIntersector : ToolpathTask
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Setup setup;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Geometry3D geometry;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private BoundingBox roughStock;

	public void Configure(Setup setup, Geometry3D geomToCompare, BoundingBox roughStock)
	{
		this.setup = setup;
		geometry = geomToCompare;
		this.roughStock = roughStock;
	}

	public override void Run()
	{
		foreach (IncumbentPoint item in Points)
		{
			Intersect(setup, item);
		}
	}

	private void Intersect(Setup currentSetup, IncumbentPoint point, List<SurfaceMapper> visited = null)
	{
		// The search window is a square around the point's X and Y with a half-width 1e-12 under
		// the radius. When a stock box is set, the window is intersected with the box's X and Y
		// extents.
		double radius = TimeSource.GetRadius() - 1E-12;
		Interval xRange = new Interval(point.X - radius, point.X + radius);
		Interval yRange = new Interval(point.Y - radius, point.Y + radius);
		ParameterRange range = new ParameterRange
		{
			XMin = xRange.Low,
			XMax = xRange.High,
			YMin = yRange.Low,
			YMax = yRange.High
		};
		if (roughStock != null)
		{
			Interval interval = new Interval(roughStock.Min.X, roughStock.Max.X);
			Interval interval2 = new Interval(roughStock.Min.Y, roughStock.Max.Y);
			Interval interval3 = Interval.Intersection(xRange, interval);
			Interval interval4 = Interval.Intersection(yRange, interval2);
			range = new ParameterRange
			{
				XMin = interval3.Low,
				XMax = interval3.High,
				YMin = interval4.Low,
				YMax = interval4.High
			};
		}
		IEnumerable<SurfaceMapper> mappers = geometry.GetSurfaces(currentSetup, range);
		Point3D[] vertices = geometry.GetVertices(currentSetup);
		foreach (SurfaceMapper item in mappers)
		{
			if (point.CanImprove(item.Source))
			{
				// Surfaces are collected only when the caller passes a list, and each surface is
				// added once; Run passes no list.
				if (visited != null && !visited.Contains(item))
				{
					visited.Add(item);
				}
				TimeSource.Project(point, item.Source, vertices);
			}
		}
	}
}
