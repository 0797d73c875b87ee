/*
 * Two distance tables over a shared list of 2D vertex positions: one hands each pair of positions
 * to a supplied provider, the other maps positions onto a surface and measures straight 3D
 * distance between the mapped points.
 */
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

internal sealed partial class DelegatedDistanceTable : DistanceTableBase
{
	public DelegatedDistanceTable(List<TableEntry> vertexNormalTextureList, DistanceProvider provider) : base(vertexNormalTextureList)
	{ 
		this.provider = provider;
	}

	public override double Distance(int index1, int index2)
	{
		// Positions are read from the list on each call, so results follow the list's current
		// contents.
		return provider.Distance(_vertexNormalTextureList[index1].position, _vertexNormalTextureList[index2].position);
	}

	public override double Distance(Point2D point, int index)
	{
		return provider.Distance(point, _vertexNormalTextureList[index].position);
	}

	public void SetPoint(int index, Point2D point)
	{
		MoveVertex(index, point.X, point.Y);
	}

	public override void SetPoint(int index, double x, double y)
	{
		// Do nothing	
	}

}


internal sealed partial class SurfaceDistanceTable : DistanceTableBase
{
	public SurfaceDistanceTable(List<TableEntry> vertexNormalTextureList, Surface surface, double u, double v) : base(vertexNormalTextureList)
	{
		pointsOnSurface = new Point3D[vertexNormalTextureList.Count];
		this.surface = surface;
		uRange = u;
		vRange = v;

		for(int i = 0; i < vertexNormalTextureList.Count; i++)
			MoveVertex(i, vertexNormalTextureList[i].position);
	}
	
	public override double Distance(int index1, int index2)
	{
		return pointsOnSurface[index1].DistanceTo(pointsOnSurface[index2]);
	}

	public override double Distance(Point2D point, int index)
	{
		// Coordinates are divided by the ranges to get surface parameters, e.g. x 5 with uRange 10
		// gives u 0.5.
		return surface.PointAt(point.X / uRange, point.Y / vRange).DistanceTo(pointsOnSurface[index]);
	}

	public override void SetPoint(int index, double x, double y)
	{
		// Distance(int, int) reads only this cached point.
		pointsOnSurface[index] = surface.PointAt(x / uRange, y / vRange);
	}
}
