/*
 * Integer rectangle stored as four edges, convertible both ways to System.Drawing.Rectangle.
 * SetLeft, SetTop and SetLocation move the rectangle and keep its size, while SetWidth, SetHeight
 * and SetSize move only the right or bottom edge. Equality compares all four edges and also
 * accepts a boxed Rectangle.
 */
using System.Drawing;
using System.Globalization;

internal struct IntRect
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Left;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Top;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Right;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Bottom;

    public IntRect(int left, int top, int right, int bottom)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }

    public IntRect(Rectangle rectangle)
        : this(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom)
    {
    }

    public int GetLeft()
    {
        return Left;
    }

    public void SetLeft(int value)
    {
        // Shifts Right by the same amount as Left, e.g. Left 10, Right 30, SetLeft(15): Right
        // becomes 30 - (10 - 15) = 35, so the width stays 20.
        Right -= Left - value;
        Left = value;
    }

    public int GetTop()
    {
        return Top;
    }

    public void SetTop(int value)
    {
        Bottom -= Top - value;
        Top = value;
    }

    public int GetHeight()
    {
        return Bottom - Top;
    }

    public void SetHeight(int value)
    {
        // Top stays fixed; only Bottom moves.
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
        // Width and height are kept because each of these setters moves the opposite edge too.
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

    public static implicit operator Rectangle(IntRect rect)
    {
        // Rectangle takes width and height, so they are derived from the edges here.
        return new Rectangle(rect.Left, rect.Top, rect.GetWidth(), rect.GetHeight());
    }

    public static implicit operator IntRect(Rectangle rect)
    {
        return new IntRect(rect);
    }

    public static bool operator ==(IntRect a, IntRect b)
    {
        return a.Equals4(b);
    }

    public static bool operator !=(IntRect a, IntRect b)
    {
        return !a.Equals4(b);
    }

    public bool Equals4(IntRect other)
    {
        return other.Left == Left && other.Top == Top && other.Right == Right && other.Bottom == Bottom;
    }

    public override bool Equals(object obj)
    {
        if (obj is IntRect)
        {
            return Equals4((IntRect)obj);
        }

        // A Rectangle with the same edges also counts as equal.
        return obj is Rectangle && Equals4(new IntRect((Rectangle)obj));
    }

    public override int GetHashCode()
    {
        // Hashing through Rectangle gives equal rectangles equal hashes, consistent with Equals4.
        return ((Rectangle)this).GetHashCode();
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.CurrentCulture, StringResolver.Lookup(965891013), new object[] { Left, Top, Right, Bottom });
    }
}
