/// <summary>
/// Immutable cubic curve step holding two control points and an end point as decimals. Apply
/// replays it on a Visitor by converting all six values to double for CurveTo. WriteTo serialises
/// it as six decimals, each followed by the trueByte marker, then the segment's resource-string
/// name and a closing falseByte.
/// </summary>
internal sealed class CubicCurveSegment : ExportBase
{
    public const string Symbol = "c";

    readonly decimal x1;
    readonly decimal y1;
    readonly decimal x2;
    readonly decimal y2;
    readonly decimal x;
    readonly decimal y;

    public CubicCurveSegment(decimal a, decimal b, decimal c, decimal d, decimal e, decimal f)
    {
        x1 = a;
        y1 = b;
        x2 = c;
        y2 = d;
        x = e;
        y = f;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string GetName()
    {
        return ResourceStrings.GetString(984735539);
    }

    public decimal GetX1()
    {
        return x1;
    }

    public decimal GetY1()
    {
        return y1;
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
        // The argument order is first control point, second control point, end point; the
        // decimal-to-double casts can drop digits beyond double precision.
        a.CurveTo((double)GetX1(), (double)GetY1(), (double)GetX2(), (double)GetY2(), (double)GetX(), (double)GetY());
    }

    public void WriteTo(System.IO.Stream a)
    {
        // Each value is written as the number and then trueByte, so 1, 2, 3, 4, 5, 6 gives six
        // number-marker pairs before the name; SmoothCurveSegment uses the same layout with four
        // values.
        StreamWriterExtensions.WriteDecimal(a, GetX1());
        StreamWriterExtensions.WriteTrueByte(a);
        StreamWriterExtensions.WriteDecimal(a, GetY1());
        StreamWriterExtensions.WriteTrueByte(a);
        StreamWriterExtensions.WriteDecimal(a, GetX2());
        StreamWriterExtensions.WriteTrueByte(a);
        StreamWriterExtensions.WriteDecimal(a, GetY2());
        StreamWriterExtensions.WriteTrueByte(a);
        StreamWriterExtensions.WriteDecimal(a, GetX());
        StreamWriterExtensions.WriteTrueByte(a);
        StreamWriterExtensions.WriteDecimal(a, GetY());
        StreamWriterExtensions.WriteTrueByte(a);
        StreamWriterExtensions.WriteText(a, ResourceStrings.GetString(984735539), false);
        StreamWriterExtensions.WriteFalseByte(a);
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984699380), GetX1(), GetY1(), GetX2(), GetY2(), GetX(), GetY(), ResourceStrings.GetString(984735539));
    }
}
