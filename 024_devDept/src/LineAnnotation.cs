/// <summary>
/// One glyph of text placed on a page: its label, glyph box, baseline ends, advance width, font
/// size, font, paint mode, colors, point size and the order it was drawn in. The direction is
/// worked out from the baseline.
/// </summary>
internal sealed class LineAnnotation
{
    private readonly string label;
    private readonly RotatedRectangle bounds;
    private readonly DoublePoint start;
    private readonly DoublePoint end;
    private readonly double startWidth;
    private readonly double endWidth;
    private readonly FormatSpec decoration;
    private readonly PaintMode kind;
    private readonly IPointSource strokePaint;
    private readonly IPointSource hoverPaint;
    private readonly IPointSource fillPaint;
    private readonly double opacity;
    private readonly int layer;
    private readonly string text;
    private readonly SegmentKind direction;

    /// <summary>
    /// Only the color the paint mode draws with is required: Stroke needs the stroke color, every
    /// other mode the fill color. A missing one is taken as black, and that color is the fill paint.
    /// </summary>
    public LineAnnotation(string label, RotatedRectangle bounds, DoublePoint start, DoublePoint end, double startWidth, double endWidth, FormatSpec decoration, PaintMode kind, IPointSource strokePaint, IPointSource hoverPaint, double opacity, int layer, string text = null)
    {
        this.label = label;
        this.bounds = bounds;
        this.start = start;
        this.end = end;
        this.startWidth = startWidth;
        this.endWidth = endWidth;
        this.decoration = decoration;
        this.kind = kind;
        if (kind == PaintMode.Stroke)
        {
            this.strokePaint = strokePaint ?? RgbColor2.Black;
            this.hoverPaint = hoverPaint;
            fillPaint = this.strokePaint;
        }
        else
        {
            this.strokePaint = strokePaint;
            this.hoverPaint = hoverPaint ?? RgbColor2.Black;
            fillPaint = this.hoverPaint;
        }
        this.opacity = opacity;
        this.layer = layer;
        this.text = text;
        direction = ComputeDirection();
    }

    public string GetLabel() => label;

    public RotatedRectangle GetColor() => bounds;

    public DoublePoint GetStart() => start;

    public DoublePoint GetStartPoint() => start;

    public DoublePoint GetEnd() => end;

    public double GetStartWidth() => startWidth;

    public double GetEndWidth() => endWidth;

    public FormatSpec GetDecoration() => decoration;

    /// <summary>
    /// Null when no font is set.
    /// </summary>
    public string GetDecorationName() => decoration?.GetLabel();

    public PaintMode GetKind() => kind;

    public IPointSource GetStrokePaint() => strokePaint;

    public IPointSource GetHoverPaint() => hoverPaint;

    public IPointSource GetFillPaint() => fillPaint;

    public double GetOpacity() => opacity;

    public int GetLayer() => layer;

    public string GetText() => text;

    public SegmentKind GetDirection() => direction;

    /// <summary>
    /// Within 0.0001 on Y the baseline is horizontal, within it on X vertical; anything else is
    /// Unknown. A zero-length baseline reads as left to right.
    /// </summary>
    private SegmentKind ComputeDirection()
    {
        if (System.Math.Abs(start.GetY() - end.GetY()) < 0.0001)
        {
            return start.GetX() > end.GetX() ? SegmentKind.RightToLeft : SegmentKind.LeftToRight;
        }
        if (System.Math.Abs(start.GetX() - end.GetX()) < 0.0001)
        {
            return start.GetY() > end.GetY() ? SegmentKind.TopToBottom : SegmentKind.BottomToTop;
        }
        return SegmentKind.Unknown;
    }

    public override string ToString()
    {
        return label + " " + start + " " + GetDecorationName() + " " + opacity;
    }
}
