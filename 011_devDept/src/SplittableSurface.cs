/*
 * Surface subtype with display flags, a tolerance, 2D placement values, four neighbour links and a
 * 3D bounding box. Clone goes through the copy constructor, so a copy keeps every extra field.
 * TrySplit asks the mesh builder whether the patch is acceptable within the u and v tolerances. If
 * it is not, the surface is split into two surfaces at its knots.
 */
using System.Diagnostics;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class SplittableSurface : Surface
{
	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsClosed;

	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsSelected;

	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsHidden;

	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsLocked;

	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsFlipped;

	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsReversed;

	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Tolerance;

	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Point2D Origin2D;

	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SplittableSurface Neighbor1;

	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SplittableSurface Neighbor2;

	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SplittableSurface Neighbor3;

	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SplittableSurface Neighbor4;

	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector2D Offset2D;

	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Size2D Extent2D;

	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Point3D MinCorner;

	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Point3D MaxCorner;

	public SplittableSurface()
		: base()
	{
	}

	public SplittableSurface(SplittableSurface other)
		: this()
	{
		adkc = other.adkc;
		// The two double arrays are cloned rather than shared, so changing one in the copy does
		// not change the source's array.
		adkd = (double[])other.adkd.Clone();
		aejd = other.aejd;
		aejb = (double[])other.aejb.Clone();
		// The 2D point grid is rebuilt with the same dimensions and filled with a Clone of each
		// source point.
		aejc = new Point4D[other.aejc.GetLength(0), other.aejc.GetLength(1)];
		for (int i = 0; i < aejc.GetLength(0); i++)
		{
			for (int j = 0; j < aejc.GetLength(1); j++)
			{
				aejc[i, j] = (Point4D)other.aejc[i, j].Clone();
			}
		}
		aejq = other.aejq;
		aejr = other.aejr;
		adki = other.adki;
		aejs = other.aejs;
		IsClosed = other.IsClosed;
		IsSelected = other.IsSelected;
		IsHidden = other.IsHidden;
		IsLocked = other.IsLocked;
		IsFlipped = other.IsFlipped;
		IsReversed = other.IsReversed;
		Tolerance = other.Tolerance;
		Origin2D = other.Origin2D;
		// Neighbour links are copied as references, so the copy and the source point at the same
		// neighbouring surfaces.
		Neighbor1 = other.Neighbor1;
		Neighbor2 = other.Neighbor2;
		Neighbor3 = other.Neighbor3;
		Neighbor4 = other.Neighbor4;
		Offset2D = other.Offset2D;
		Extent2D = other.Extent2D;
		MinCorner = other.MinCorner;
		MaxCorner = other.MaxCorner;
	}

	public override object Clone()
	{
		// Returns a SplittableSurface rather than a plain Surface, so fields such as Tolerance and
		// the neighbour links are kept.
		return new SplittableSurface(this);
	}

	/// <summary>
	/// Returns false with both outputs null when no split is needed, and true with two new surfaces
	/// otherwise. Callers must check the result before using the outputs.
	/// </summary>
	public bool TrySplit(double uTolerance, double vTolerance, out SplittableSurface first, out SplittableSurface second)
	{
		if (SurfaceMeshBuilder2.IsPatchAcceptable(this, uTolerance, vTolerance))
		{
			first = null;
			second = null;
			return false;
		}
		// The split is passed the inverse of IsReversed.
		bool flag = !IsReversed;
		SurfaceMeshBuilder2.SplitNurbsByKnots(this, out first, out second, flag);
		return true;
	}
}
