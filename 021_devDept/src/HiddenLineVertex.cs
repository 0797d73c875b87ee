/*
 * Holds one point in two forms: a world Position and integer ScreenX/ScreenY. It also carries a
 * SourceIndex tag and an IsMarked flag, which every constructor leaves false. The constructors
 * derive either form from the other. The static helpers compare vertices by screen coordinates
 * alone and ignore Position.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class HiddenLineVertex : IVertex
{
	public bool IsMarked;

	/// <summary>
	/// Set to -1 by each constructor that receives no tag.
	/// </summary>
	public int SourceIndex;

	public long ScreenX;

	public long ScreenY;

	public Point2D Position;

	public Point3D Position3D;

	public LinkedList<Point3D> PointChain;

	public HiddenLineVertex(Point2D InterestingPixel)
	{
		this.Position = InterestingPixel;
		this.IsMarked = false;
		this.SourceIndex = -1;
	}

	public HiddenLineVertex(int Tag, Point2D InterestingPixel)
	{
		this.Position = InterestingPixel;
		this.SourceIndex = Tag;
		this.IsMarked = false;
	}

	public HiddenLineVertex(int Tag, Point2D InterestingPixel, long X, long Y)
	{
		this.Position = InterestingPixel;
		this.ScreenX = X;
		this.ScreenY = Y;
		this.SourceIndex = Tag;
		this.IsMarked = false;
	}

	/// <summary>
	/// The screen coordinates are kept as given, and Position comes from ViewX.ScaleToWorld applied
	/// to them.
	/// </summary>
	public HiddenLineVertex(int Tag, long X, long Y, IntegerGrid ViewX)
	{
		double X2;
		double Y2;
		ViewX.ScaleToWorld(X, Y, out X2, out Y2);
		this.ScreenX = X;
		this.ScreenY = Y;
		this.Position = new Point2D(X2, Y2);
		this.SourceIndex = Tag;
		this.IsMarked = false;
	}

	/// <summary>
	/// Maps a world point to screen pixels: the offset from Point, divided by Size.Max, times
	/// ImageSize, rounded by Math.Round's default half-to-even rule. Example: X 5, Point.X 1,
	/// Size.Max 8 and ImageSize 256 give (4 / 8) * 256 = 128.
	/// </summary>
	public HiddenLineVertex(Point3D PointForSize, Point3D Point, Size2D Size, int ImageSize)
	{
		double scaledX = (PointForSize.X - Point.X) / Size.Max * (double)ImageSize;
		this.ScreenX = (long)Math.Round(scaledX);
		double scaledY = (PointForSize.Y - Point.Y) / Size.Max * (double)ImageSize;
		this.ScreenY = (long)Math.Round(scaledY);
		this.Position = PointForSize;
		this.SourceIndex = -1;
	}

	/// <summary>
	/// Inverse of the mapping above, without rounding: with Origin.X 1, Max 8 and ImageSize 256,
	/// CenterX 128 gives 1 + 128 * 8 / 256 = 5.
	/// </summary>
	public HiddenLineVertex(int CenterX, int CenterY, Point3D Origin, Size2D MaxPFSideSize, int ImageSize)
	{
		this.ScreenX = CenterX;
		this.ScreenY = CenterY;
		this.Position = new Point3D(Origin.X + (double)CenterX * MaxPFSideSize.Max / (double)ImageSize, Origin.Y + (double)CenterY * MaxPFSideSize.Max / (double)ImageSize);
		this.SourceIndex = -1;
	}

	/// <summary>
	/// Copies Position and the screen coordinates under a new tag; the chained constructor resets
	/// IsMarked to false.
	/// </summary>
	public HiddenLineVertex(int New_Tag, HiddenLineVertex OtherPoint) : this(New_Tag, OtherPoint.Position)
	{
		this.ScreenX = OtherPoint.ScreenX;
		this.ScreenY = OtherPoint.ScreenY;
	}

	public override string ToString()
	{
		return string.Format(StringResolver.Lookup(965901413), base.ToString(), this.IsMarked, this.SourceIndex);
	}

	public static bool HasSameScreenPosition(HiddenLineVertex FirstPixel, HiddenLineVertex SecondPixel)
	{
		return FirstPixel.ScreenX == SecondPixel.ScreenX && FirstPixel.ScreenY == SecondPixel.ScreenY;
	}

	/// <summary>
	/// Euclidean distance in screen units; (0,0) to (3,4) gives 5.
	/// </summary>
	public static double ScreenDistance(HiddenLineVertex FirstPixel, HiddenLineVertex SecondPixel)
	{
		double dx = (double)(SecondPixel.ScreenX - FirstPixel.ScreenX);
		double dy = (double)(SecondPixel.ScreenY - FirstPixel.ScreenY);
		return Math.Sqrt(dx * dx + dy * dy);
	}

	public double[] ToArray()
	{
		return this.Position.ToArray();
	}
}
