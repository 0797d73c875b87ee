/*
 * A Surface with extra flags, a tolerance, tree links (Left, Right, Parent, Next) and 2D and 3D
 * extents. It adds deep-copy cloning and a split into two SplitSurfaces through aar. The copy
 * constructor clones agva, V and each Pw point, so those do not share storage with the source.
 */
using System.Diagnostics;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class SplitSurface : Surface
{
	public SplitSurface()
	{
	}

	public SplitSurface(SplitSurface other) : this()
	{
		// Only these inherited fields are copied; IsTrimmed through MaxCorner start at their
		// defaults in the copy.
		this.aguz = other.aguz;
		this.agva = (double[])other.agva.Clone();
		this.q = other.q;
		this.V = (double[])other.V.Clone();
		// Pw keeps the source's two dimensions, and each Point4D is cloned rather than shared.
		this.Pw = new Point4D[other.Pw.GetLength(0), other.Pw.GetLength(1)];
		for (int i = 0; i < this.Pw.GetLength(0); i++)
		{
			for (int j = 0; j < this.Pw.GetLength(1); j++)
			{
				this.Pw[i, j] = (Point4D)other.Pw[i, j].Clone();
			}
		}
		this.ahnx = other.ahnx;
		this.ahny = other.ahny;
		this.agvf = other.agvf;
		this.ahnz = other.ahnz;
	}

	public override object Clone()
	{
		return new SplitSurface(this);
	}

	public bool TrySplit(double parameter, out SplitSurface first, out SplitSurface second)
	{
		// When aar.kpc reports true for this parameter, nothing is split and both outputs are
		// null.
		if (aar.kpc(this, parameter, 0.0))
		{
			first = null;
			second = null;
			return false;
		}
		// The flag passed to the split is the inverse of IsPlanar.
		bool xInc = !this.IsPlanar;
		aar.koy(this, out first, out second, xInc);
		return true;
	}

	/// <summary>
	/// Hides the field from debugger variable windows; every field below carries the same
	/// attribute.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsTrimmed;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsCapped;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsBoundary;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsSplitPending;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsCached;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsPlanar;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Tolerance;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Point2D Anchor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SplitSurface Left;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SplitSurface Right;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SplitSurface Parent;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SplitSurface Next;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector2D Offset;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Size2D Extent;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Point3D MinCorner;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Point3D MaxCorner;
}
