/*
 * Maps world coordinates inside a bounding box onto an integer grid centred on zero, and back
 * again. The longest box axis spans -bits to +bits and the other axes shrink in proportion.
 * ConvertSolidToGrid and ConvertSolidToWorld apply the mapping to every vertex of a Solid in
 * place.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Linq;

internal sealed class GridTransform
{
	private int bits;

	private Point3D gridMin;

	private Point3D gridMax;

	private double originX;

	private double originY;

	private double originZ;

	private double scaleX;

	private double scaleY;

	private double scaleZ;

	private double maxScale;

	public GridTransform(int bits, Point3D minExtremeRange, Point3D maxExtremeRange)
	{
		Initialize(bits, minExtremeRange, maxExtremeRange);
	}

	private void Initialize(int bitCount, Point3D minPoint, Point3D maxPoint)
	{
		this.bits = bitCount;
		double dx = maxPoint.X - minPoint.X;
		double dy = maxPoint.Y - minPoint.Y;
		double dz = maxPoint.Z - minPoint.Z;
		double maxRange = Math.Max(dx, Math.Max(dy, dz));
		double rx = dx / maxRange;
		double ry = dy / maxRange;
		double rz = dz / maxRange;
		// Example: bits 1000 and a box 10 by 5 by 0 give ratios 1, 0.5 and 0, so gridMin is
		// (-1000, -500, 0) and gridMax is (1000, 500, 0).
		this.gridMin = new Point3D((int)Math.Floor((double)(-(double)this.bits) * rx), (int)Math.Floor((double)(-(double)this.bits) * ry), (int)Math.Floor((double)(-(double)this.bits) * rz));
		this.gridMax = new Point3D(-this.gridMin.X, -this.gridMin.Y, -this.gridMin.Z);
		Point3D extent = this.gridMax - this.gridMin;
		// A flat axis keeps scale 1 instead of dividing by zero. In the example, scaleX = 2000 /
		// 10 and scaleY = 1000 / 5, both 200.
		if (dx == 0.0)
		{
			this.scaleX = 1.0;
		}
		else
		{
			this.scaleX = extent.X / dx;
		}
		if (dy == 0.0)
		{
			this.scaleY = 1.0;
		}
		else
		{
			this.scaleY = extent.Y / dy;
		}
		if (dz == 0.0)
		{
			this.scaleZ = 1.0;
		}
		else
		{
			this.scaleZ = extent.Z / dz;
		}
		this.maxScale = Math.Max(Math.Max(this.scaleX, this.scaleY), this.scaleZ);
		this.originX = minPoint.X;
		this.originY = minPoint.Y;
		this.originZ = minPoint.Z;
	}

	public void ReinitializeScaled(Point3D minExtremeRange, Point3D maxExtremeRange)
	{
		// bits is overwritten, so each call doubles the resolution again.
		Initialize(this.bits * 2, minExtremeRange, maxExtremeRange);
	}

	public void WorldToGrid(double x, double y, double z, out int xc, out int yc, out int zc)
	{
		// Math.Round on decimal rounds halves to even, so a scaled 2.5 lands on 2. minPoint maps
		// to gridMin and maxPoint to gridMax.
		decimal scaledX = (decimal)((x - this.originX) * this.scaleX);
		xc = (int)this.gridMin.X + (int)Math.Round(scaledX);
		decimal scaledY = (decimal)((y - this.originY) * this.scaleY);
		yc = (int)this.gridMin.Y + (int)Math.Round(scaledY);
		decimal scaledZ = (decimal)((z - this.originZ) * this.scaleZ);
		zc = (int)this.gridMin.Z + (int)Math.Round(scaledZ);
	}

	public void GridToWorld(int xc, int yc, int zc, out double x, out double y, out double z)
	{
		// Inverse of WorldToGrid, exact only up to the rounding done there.
		x = (xc - this.gridMin.X) / this.scaleX + this.originX;
		y = (yc - this.gridMin.Y) / this.scaleY + this.originY;
		z = (zc - this.gridMin.Z) / this.scaleZ + this.originZ;
	}

	public void ConvertSolidToGrid(Solid solidNew)
	{
		Solid.Portion[] portions = solidNew.Portions.ToArray();
		foreach (Solid.Portion portion in portions)
		{
			Point3D[] vertices = portion.Vertices;
			foreach (Point3D vertex in vertices)
			{
				WorldToGrid(vertex.X, vertex.Y, vertex.Z, out var xc, out var yc, out var zc);
				vertex.X = xc;
				vertex.Y = yc;
				vertex.Z = zc;
			}
		}
		// Vertices are changed in place, so the bounding box is recomputed afterwards.
		solidNew.UpdateBoundingBox(null);
	}

	public void ConvertSolidToWorld(Solid solidNew)
	{
		Solid.Portion[] portions = solidNew.Portions.ToArray();
		foreach (Solid.Portion portion in portions)
		{
			Point3D[] vertices = portion.Vertices;
			foreach (Point3D vertex in vertices)
			{
				// Coordinates are truncated to int, so vertices are expected to already sit on
				// grid points.
				GridToWorld((int)vertex.X, (int)vertex.Y, (int)vertex.Z, out var x, out var y, out var z);
				vertex.X = x;
				vertex.Y = y;
				vertex.Z = z;
			}
		}
		solidNew.UpdateBoundingBox(null);
	}
}
