/// <summary>
/// Curve step that stores one control point and an end point as decimals. Apply uses the end point
/// as the second control point as well, so values 1, 2, 3, 4 call CurveTo(1, 2, 3, 4, 3, 4).
/// WriteTo writes four decimals, each followed by trueByte, then the segment's resource-string name
/// and falseByte.
/// </summary>
internal sealed class SmoothCurveSegment : ExportBase
{
    public const string Symbol = "y";

    readonly decimal x2;
    readonly decimal y2;
    readonly decimal x;
    readonly decimal y;

    public SmoothCurveSegment(decimal a, decimal b, decimal c, decimal d)
    {
        x2 = a;
        y2 = b;
        x = c;
        y = d;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string GetName()
    {
        return ResourceStrings.GetString(984692695);
    }

    public decimal GetX2()
    {
        return x2;
    }

    public decimal GetY2()
    {
        return y2;
    }

    public decimal GetX()
    {
        return x;
    }

    public decimal GetY()
    {
        return y;
    }

    public void Apply(Visitor a)
    {
        a.CurveTo((double)GetX2(), (double)GetY2(), (double)GetX(), (double)GetY(), (double)GetX(), (double)GetY());
    }

    public void WriteTo(System.IO.Stream a)
    {
        // Same per-value layout as CubicCurveSegment.WriteTo, with four values instead of six.
        StreamWriterExtensions.WriteDecimal(a, GetX2());
        StreamWriterExtensions.WriteTrueByte(a);
        StreamWriterExtensions.WriteDecimal(a, GetY2());
        StreamWriterExtensions.WriteTrueByte(a);
        StreamWriterExtensions.WriteDecimal(a, GetX());
        StreamWriterExtensions.WriteTrueByte(a);
        StreamWriterExtensions.WriteDecimal(a, GetY());
        StreamWriterExtensions.WriteTrueByte(a);
        StreamWriterExtensions.WriteText(a, ResourceStrings.GetString(984692695), false);
        StreamWriterExtensions.WriteFalseByte(a);
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984699286), GetX2(), GetY2(), GetX(), GetY(), ResourceStrings.GetString(984692695));
    }
}
