/*
 * Stores a rectangle by its four edges rather than by origin and size, and converts implicitly to
 * and from System.Drawing.Rectangle. Size and location are derived from the edges. Moving the left
 * or top edge shifts the opposite edge by the same amount, while setting the width or height moves
 * only the right or bottom edge. Equality compares all four edges, and the hash comes from the
 * equivalent Rectangle, so equal values hash alike.
 */
using System.Drawing;

internal struct BoundsRect
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;

    public BoundsRect(int x, int y, int right, int bottom)
    {
        this.Left = x;
        this.Top = y;
        this.Right = right;
        this.Bottom = bottom;
    }

    public BoundsRect(Rectangle theRect)
        : this(theRect.Left, theRect.Top, theRect.Right, theRect.Bottom)
    {
    }

    public int GetLeft()
    {
        return this.Left;
    }

    /// <summary>
    /// Shifts the whole rectangle horizontally and keeps its width: with Left 10 and Right 30,
    /// SetLeft(15) gives Right = 30 - (10 - 15) = 35, so the width stays 20.
    /// </summary>
    public void SetLeft(int value)
    {
        this.Right -= (this.Left - value);
        this.Left = value;
    }

    public int GetTop()
    {
        return this.Top;
    }

    /// <summary>
    /// Same as SetLeft on the vertical axis: Bottom moves by the same delta as Top, so the height
    /// is kept.
    /// </summary>
    public void SetTop(int value)
    {
        this.Bottom -= (this.Top - value);
        this.Top = value;
    }

    public int GetHeight()
    {
        return (this.Bottom - this.Top);
    }

    /// <summary>
    /// Top stays fixed and only Bottom moves.
    /// </summary>
    public void SetHeight(int value)
    {
        this.Bottom = (value + this.Top);
    }
    public int GetWidth()
    {
        return (this.Right - this.Left);
    }

    public void SetWidth(int value)
    {
        this.Right = (value + this.Left);
    }

    public Point GetLocation()
    {
        return new Point(this.Left, this.Top);
    }

    /// <summary>
    /// Moves the rectangle without resizing it, because SetLeft and SetTop each carry the opposite
    /// edge along.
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

    public void SetSize(Size value)
    {
        this.SetWidth(value.Width);
        this.SetHeight(value.Height);
    }

    public static implicit operator Rectangle(BoundsRect rect)
    {
        return new Rectangle(rect.Left, rect.Top, rect.GetWidth(), rect.GetHeight());
    }

    public static implicit operator BoundsRect(Rectangle rect)
    {
        return new BoundsRect(rect);
    }

    public static bool operator ==(BoundsRect first, BoundsRect second)
    {
        return first.IsEqualTo(second);
    }

    public static bool operator !=(BoundsRect first, BoundsRect second)
    {
        return !first.IsEqualTo(second);
    }

    public bool IsEqualTo(BoundsRect other)
    {
        return ((((other.Left == this.Left) && (other.Top == this.Top)) && (other.Right == this.Right)) && (other.Bottom == this.Bottom));
    }

    /// <summary>
    /// Also accepts a boxed Rectangle, which is converted and then compared edge by edge.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is BoundsRect)
        {
            return this.IsEqualTo((BoundsRect)obj);
        }
        return ((obj is Rectangle) && this.IsEqualTo(new BoundsRect((Rectangle)obj)));
    }

    public override int GetHashCode()
    {
        return ((Rectangle)this).GetHashCode();
    }

    public override string ToString()
    {
        return string.Format(System.Globalization.CultureInfo.CurrentCulture, StringTable.cyu(1541971377), new object[] { this.Left, this.Top, this.Right, this.Bottom });
    }
}
