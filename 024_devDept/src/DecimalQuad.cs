/*
 * Stores two decimal coordinate pairs as an immutable blob operation. SaveTo passes the four
 * values, start pair first and then end pair, through a call chain on the drawing context.
 * LoadFrom writes them to a stream in the same order, each followed by a separator, and then
 * writes the operation text and a terminator.
 */
using System.IO;

internal sealed class DecimalQuad : IBlobSerializer
{
    public const string Symbol = "K";

    private readonly decimal startX;

    private readonly decimal startY;

    private readonly decimal endX;

    private readonly decimal endY;

    public DecimalQuad(decimal startX, decimal startY, decimal endX, decimal endY)
    {
        this.startX = startX;
        this.startY = startY;
        this.endX = endX;
        this.endY = endY;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string GetText()
    {
        return StringTable.lha(873858610);
    }

    public decimal GetStartX()
    {
        return startX;
    }

    public decimal GetStartY()
    {
        return startY;
    }

    public decimal GetEndX()
    {
        return endX;
    }

    public decimal GetEndY()
    {
        return endY;
    }

    public void SaveTo(IDrawingContext context)
    {
        context.__ne6ba878e92080abeb2e8c1e4().sta().__nd655b2c1bda49199afb37193(GetStartX(), GetStartY(), GetEndX(), GetEndY());
    }

    /// <summary>
    /// For the values (1, 2, 3, 4) the output is 1, separator, 2, separator, 3, separator, 4,
    /// separator, then the text and the terminator. The last number also gets a trailing separator.
    /// </summary>
    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteDecimal(stream, GetStartX());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetStartY());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetEndX());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetEndY());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteText(stream, StringTable.lha(873858610), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString()
    {
        // Uses the same format entry as EndPointCurveOperation, with the text passed as the fifth
        // argument after the four coordinates.
        return string.Format(StringTable.lha(873885075), GetStartX(), GetStartY(), GetEndX(), GetEndY(), this.GetText());
    }
}
