/*
 * Defines two small value types. The first is an immutable double-precision point whose offset
 * methods return new points. The second is a mutable integer rectangle stored as four edges that
 * converts both ways with System.Drawing.Rectangle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;








internal struct DoublePoint
{

	/// <summary>
	/// Decimal arguments are narrowed to double, so digits beyond double precision are lost.
	/// </summary>
	[DebuggerStepThrough]
	public DoublePoint(decimal _Width, decimal _Height) : this((double)_Width, (double)_Height)
	{
	}


	[DebuggerStepThrough]
	public DoublePoint(int _Width, int _Height) : this((double)_Width, (double)_Height)
	{
	}


	[DebuggerStepThrough]
	public DoublePoint(double _Width, double _Height)
	{
		this.x = _Width;
		this.y = _Height;
	}


	/// <summary>
	/// Being a struct, the shared zero point reaches each caller as its own copy at 0, 0.
	/// </summary>
	public static DoublePoint GetZero()
	{
		return DoublePoint.zero;
	}


	public readonly double GetX()
	{
		return this.x;
	}


	public readonly double GetY()
	{
		return this.y;
	}


	/// <summary>
	/// The fields are readonly, so offsets always build a new point and leave this one unchanged.
	/// </summary>
	public DoublePoint OffsetX(double amount)
	{
		return new DoublePoint(this.GetX() + amount, this.GetY());
	}


	public DoublePoint OffsetY(double amount)
	{
		return new DoublePoint(this.GetX(), this.GetY() + amount);
	}


	public DoublePoint Offset(double __widthAdjustment, double __heightAdjustment)
	{
		return new DoublePoint(this.GetX() + __widthAdjustment, this.GetY() + __heightAdjustment);
	}


	/// <summary>
	/// Coordinates are compared exactly, so points that differ only by rounding are unequal, and a
	/// point holding NaN is not equal even to itself. Any other type, or null, gives false.
	/// </summary>
	public override bool Equals(object value)
	{
		if (value is DoublePoint)
		{
			DoublePoint other = (DoublePoint)value;
			return other.GetX() == this.GetX() && other.GetY() == this.GetY();
		}
		return false;
	}


	/// <summary>
	/// Hashes the coordinate pair through a value tuple, so points that compare equal hash alike.
	/// </summary>
	public override int GetHashCode()
	{
		return (this.GetX(), this.GetY()).GetHashCode();
	}


	/// <summary>
	/// Coordinates are formatted with the invariant culture, so the decimal separator does not
	/// follow the current locale, and are placed between fixed table strings.
	/// </summary>
	public override string ToString()
	{
		return string.Concat(new string[]
		{
			StringTable.lha(873921943),
			this.GetX().ToString(CultureInfo.InvariantCulture),
			StringTable.lha(873921949),
			this.GetY().ToString(CultureInfo.InvariantCulture),
			StringTable.lha(873896033)
		});
	}



	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly double x;


	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly double y;


	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly DoublePoint zero = new DoublePoint(decimal.Zero, decimal.Zero);
}




/// <summary>
/// Width and height are not stored; they are derived as Right minus Left and Bottom minus Top.
/// </summary>
internal struct IntRectangle2
{

	public IntRectangle2(int left, int top, int right, int bottom)
	{
		this.Left = left;
		this.Top = top;
		this.Right = right;
		this.Bottom = bottom;
	}


	/// <summary>
	/// Rectangle's Right and Bottom are X plus Width and Y plus Height, so the edges carry over
	/// directly.
	/// </summary>
	public IntRectangle2(Rectangle bounds) : this(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom)
	{
	}


	public int GetLeft()
	{
		return this.Left;
	}



	/// <summary>
	/// Moving the left edge shifts the right edge by the same amount and keeps the width. For
	/// example, Left 10 and Right 50 set to 20 give Left 20 and Right 60.
	/// </summary>
	public void SetLeft(int value)
	{
		// Right must be adjusted first because the shift is computed from the old Left.
		this.Right -= this.Left - value;
		this.Left = value;
	}


	public int GetTop()
	{
		return this.Top;
	}



	/// <summary>
	/// Mirrors SetLeft vertically: Bottom moves with Top, so the height is kept.
	/// </summary>
	public void SetTop(int value)
	{
		this.Bottom -= this.Top - value;
		this.Top = value;
	}


	public int GetHeight()
	{
		return this.Bottom - this.Top;
	}



	/// <summary>
	/// Only the bottom edge moves: height 30 with Top 5 gives Bottom 35.
	/// </summary>
	public void SetHeight(int value)
	{
		this.Bottom = value + this.Top;
	}


	public int GetWidth()
	{
		return this.Right - this.Left;
	}



	/// <summary>
	/// Only the right edge moves, so Left stays fixed.
	/// </summary>
	public void SetWidth(int value)
	{
		this.Right = value + this.Left;
	}


	public Point GetLocation()
	{
		return new Point(this.Left, this.Top);
	}



	/// <summary>
	/// Moves the rectangle without resizing, because SetLeft and SetTop each keep their extent.
	/// </summary>
	public void SetLocation(Point value)
	{
		this.SetLeft(value.X);
		this.SetTop(value.Y);
	}


	public Size GetSize()
	{
		return new Size(this.GetWidth(), this.GetHeight());
	}



	/// <summary>
	/// Resizes from the fixed top-left corner.
	/// </summary>
	public void SetSize(Size value)
	{
		this.SetWidth(value.Width);
		this.SetHeight(value.Height);
	}


	/// <summary>
	/// Uses the current culture, unlike DoublePoint, and formats the four edges rather than width
	/// and height.
	/// </summary>
	public override string ToString()
	{
		return string.Format(CultureInfo.CurrentCulture, StringTable.lha(873817894), new object[]
		{
			this.Left,
			this.Top,
			this.Right,
			this.Bottom
		});
	}

	/// <summary>
	/// Converts edges back to Rectangle's position plus width and height.
	/// </summary>
	public static implicit operator Rectangle(IntRectangle2 r)
	{
		return new Rectangle(r.Left, r.Top, r.GetWidth(), r.GetHeight());
	}

	public static bool operator ==(IntRectangle2 left, IntRectangle2 right)
	{
		return left.IsEqualTo(right);
	}

	public static bool operator !=(IntRectangle2 left, IntRectangle2 right)
	{
		return !left.IsEqualTo(right);
	}

	public bool IsEqualTo(IntRectangle2 value)
	{
		return value.Left == this.Left && value.Top == this.Top && value.Right == this.Right && value.Bottom == this.Bottom;
	}

	/// <summary>
	/// A boxed Rectangle also counts, compared after being converted to edges.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj is IntRectangle2)
		{
			return this.IsEqualTo((IntRectangle2)obj);
		}
		return obj is Rectangle && this.IsEqualTo(new IntRectangle2((Rectangle)obj));
	}

	/// <summary>
	/// Hashing goes through the Rectangle conversion, so an IntRectangle2 and a Rectangle that
	/// Equals treats as equal produce the same hash.
	/// </summary>
	public override int GetHashCode()
	{
		return ((Rectangle)this).GetHashCode();
	}

	public static implicit operator IntRectangle2(Rectangle r)
	{
		return new IntRectangle2(r);
	}



	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Left;


	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Top;


	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Right;


	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Bottom;
}
