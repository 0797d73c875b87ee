/// <summary>
/// Immutable description of one drawn element: two endpoints, paint mode, colour sources, font,
/// text, angle and layer. The constructor picks colour defaults from the paint mode and, as its
/// last step, derives a direction from the endpoints.
/// </summary>
internal sealed class ShapeElement
{
    readonly string label;
    readonly ShapeDirection orientation;
    readonly Point2D2 startPoint;
    readonly Point2D2 endPoint;
    readonly double weight;
    readonly PdfRectangle brush;
    readonly double scale;
    readonly FormatSpec font;
    readonly PaintMode kind;
    readonly IColorSource primaryFill;
    readonly IColorSource strokeFill;
    readonly IColorSource secondaryFill;
    readonly string text;
    readonly double angle;
    readonly int layer;

    public ShapeElement(string a, PdfRectangle b, Point2D2 c, Point2D2 d, double e, double f, FormatSpec g, PaintMode i, IColorSource j, IColorSource l, double m, int n, string p = null)
    {
        label = a;
        brush = b;
        startPoint = c;
        endPoint = d;
        weight = e;
        scale = f;
        font = g;
        kind = i;
        IColorSource q;
        // For Stroke, the stroke source (Black when null) also becomes the primary, and the
        // secondary is kept as given. For any other mode, the secondary source (Black when null)
        // becomes the primary, and the stroke is kept as given, possibly null.
        if (i == PaintMode.Stroke)
        {
            IColorSource t = j ?? ConstantFunction.Black;
            q = t;
            strokeFill = t;
            primaryFill = q;
            secondaryFill = l;
        }
        else
        {
            IColorSource w = l ?? ConstantFunction.Black;
            q = w;
            secondaryFill = w;
            primaryFill = q;
            strokeFill = j;
        }

        angle = m;
        layer = n;
        text = p;
        // Runs after both endpoints are assigned, because it reads them.
        orientation = ComputeOrientation();
    }

    public string GetLabel()
    {
        return label;
    }

    public ShapeDirection GetOrientation()
    {
        return orientation;
    }

    /// <summary>
    /// The anchor is always the start point.
    /// </summary>
    public Point2D2 GetAnchorPoint()
    {
        return GetStartPoint();
    }

    public Point2D2 GetStartPoint()
    {
        return startPoint;
    }

    public Point2D2 GetEndPoint()
    {
        return endPoint;
    }

    public double GetWeight()
    {
        return weight;
    }

    public PdfRectangle GetBrush()
    {
        return brush;
    }

    public double GetScale()
    {
        return scale;
    }

    /// <summary>
    /// Null when no font is set.
    /// </summary>
    public string GetFontName()
    {
        return GetFont()?.GetLabel();
    }

    public FormatSpec GetFont()
    {
        return font;
    }

    public PaintMode GetKind()
    {
        return kind;
    }

    public IColorSource GetPrimaryFill()
    {
        return primaryFill;
    }

    public IColorSource GetStrokeFill()
    {
        return strokeFill;
    }

    public IColorSource GetSecondaryFill()
    {
        return secondaryFill;
    }

    public string GetText()
    {
        return text;
    }

    public double GetAngle()
    {
        return angle;
    }

    public int GetLayer()
    {
        return layer;
    }

    /// <summary>
    /// Horizontal is tested first with a 0.0001 tolerance, so a zero-length segment counts as
    /// horizontal and gives Right. Start (0, 5) to end (10, 5.00005) gives Right, and (3, 0) to (3,
    /// -8) gives Up because the start Y is larger. Anything off both axes gives Unknown.
    /// </summary>
    ShapeDirection ComputeOrientation()
    {
        if (System.Math.Abs(GetStartPoint().GetY() - GetEndPoint().GetY()) < 0.0001)
        {
            // horizontal line
            return GetStartPoint().GetX() > GetEndPoint().GetX() ? ShapeDirection.Left : ShapeDirection.Right;
        }
        else if (System.Math.Abs(GetStartPoint().GetX() - GetEndPoint().GetX()) < 0.0001)
        {
            // vertical line
            return GetStartPoint().GetY() > GetEndPoint().GetY() ? ShapeDirection.Up : ShapeDirection.Down;
        }

        return ShapeDirection.Unknown;
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984741761), GetLabel(), GetAnchorPoint(), GetFontName(), GetAngle());
    }
}
