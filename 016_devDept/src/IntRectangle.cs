/*
 * Stores a rectangle by its four edges and derives width, height, location and size from them. The
 * Left and Top setters move the whole rectangle, while the width and height setters move only
 * Right or Bottom. Implicit conversions to and from System.Drawing.Rectangle let it stand in for
 * that type, and equality and hashing agree with it.
 */
using System.Drawing;
using System.Globalization;

internal struct IntRectangle
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;

    public IntRectangle(int left, int top, int right, int bottom)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }

    public IntRectangle(Rectangle rectangle) : this(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom)
    {
    }

    public int GetLeft()
    {
        return Left;
    }

    public void SetLeft(int value)
    {
        // Right shifts by the same amount as Left, so width is kept: with Left 10 and Right 30,
        // SetLeft(15) gives Right 35 and width stays 20.
        Right -= Left - value;
        Left = value;
    }

    public int GetTop()
    {
        return Top;
    }

    public void SetTop(int value)
    {
        // As in SetLeft, Bottom moves with Top so the height is kept.
        Bottom -= Top - value;
        Top = value;
    }

    public int GetHeight()
    {
        return Bottom - Top;
    }

    public void SetHeight(int value)
    {
        // Top stays fixed and Bottom is placed relative to it.
        Bottom = value + Top;
    }

    public int GetWidth()
    {
        return Right - Left;
    }

    public void SetWidth(int value)
    {
        Right = value + Left;
    }

    public Point GetLocation()
    {
        return new Point(Left, Top);
    }

    public void SetLocation(Point value)
    {
        // Both setters keep their extents, so this moves the rectangle without resizing it.
        SetLeft(value.X);
        SetTop(value.Y);
    }

    public Size GetSize()
    {
        return new Size(GetWidth(), GetHeight());
    }

    public void SetSize(Size value)
    {
        SetWidth(value.Width);
        SetHeight(value.Height);
    }

    public static implicit operator Rectangle(IntRectangle rectangle)
    {
        // Rectangle holds width and height rather than far edges, so converting back rebuilds
        // Right and Bottom as Left plus width and Top plus height.
        return new Rectangle(rectangle.Left, rectangle.Top, rectangle.GetWidth(), rectangle.GetHeight());
    }

    public static implicit operator IntRectangle(Rectangle rectangle)
    {
        return new IntRectangle(rectangle);
    }

    public static bool operator ==(IntRectangle first, IntRectangle second)
    {
        return first.IsEqualTo(second);
    }

    public static bool operator !=(IntRectangle first, IntRectangle second)
    {
        return !first.IsEqualTo(second);
    }

    public bool IsEqualTo(IntRectangle other)
    {
        return other.Left == Left && other.Top == Top && other.Right == Right && other.Bottom == Bottom;
    }

    public override bool Equals(object obj)
    {
        if (obj is IntRectangle)
        {
            return IsEqualTo((IntRectangle)obj);
        }
        // A Rectangle with the same four edges also counts as equal.
        return obj is Rectangle && IsEqualTo(new IntRectangle((Rectangle)obj));
    }

    public override int GetHashCode()
    {
        // Goes through the Rectangle conversion, so values with equal edges get equal hashes, in
        // line with Equals.
        return ((Rectangle)this).GetHashCode();
    }

    public override string ToString()
    {
        // Formats Left, Top, Right and Bottom in that order, using the current culture.
        return string.Format(CultureInfo.CurrentCulture, ResourceStrings.GetString(-585780), new object[] { Left, Top, Right, Bottom });
    }
}
