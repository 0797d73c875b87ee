/*
 * Holds an origin pair and an extent pair as an immutable blob operation. The operation becomes a
 * six-argument CurveTo call on the drawing context and is serialized as four numbers plus its
 * text. The extent pair is supplied twice to CurveTo, so only four values need to be stored.
 */
using System.IO;

internal sealed class EndPointCurveOperation : IBlobSerializer
{
    public const string Symbol = "y";

    private readonly decimal originX;

    private readonly decimal originY;

    private readonly decimal extentX;

    private readonly decimal extentY;

    public EndPointCurveOperation(decimal originX, decimal originY, decimal extentX, decimal extentY)
    {
        this.originX = originX;
        this.originY = originY;
        this.extentX = extentX;
        this.extentY = extentY;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string GetText()
    {
        return StringTable.lha(873858906);
    }

    public decimal GetOriginX()
    {
        return originX;
    }

    public decimal GetOriginY()
    {
        return originY;
    }

    public decimal GetExtentX()
    {
        return extentX;
    }

    public decimal GetExtentY()
    {
        return extentY;
    }

    /// <summary>
    /// Each decimal is converted to double, which can round a value that has more significant
    /// digits than a double holds. For origin (1, 2) and extent (3, 4) the call is CurveTo(1, 2, 3,
    /// 4, 3, 4).
    /// </summary>
    public void SaveTo(IDrawingContext context)
    {
        context.CurveTo((double)GetOriginX(), (double)GetOriginY(), (double)GetExtentX(), (double)GetExtentY(), (double)GetExtentX(), (double)GetExtentY());
    }

    /// <summary>
    /// Writes only the four stored numbers, without the duplicated pair, each followed by a
    /// separator.
    /// </summary>
    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteDecimal(stream, GetOriginX());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetOriginY());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetExtentX());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetExtentY());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteText(stream, StringTable.lha(873858906), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString()
    {
        return string.Format(StringTable.lha(873885075), GetOriginX(), GetOriginY(), GetExtentX(), GetExtentY(), this.GetText());
    }
}
