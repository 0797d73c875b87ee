using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

internal sealed class TextLineMoveOperator : IBlobSerializer
{
    public const string Symbol = "Td";

    private readonly decimal offsetX;
    private readonly decimal offsetY;

    public TextLineMoveOperator(decimal x, decimal y)
    {
        offsetX = x;
        offsetY = y;
    }

    public string GetText()
    {
        return StringTable.Get(873882386);
    }

    public decimal OffsetX()
    {
        return offsetX;
    }

    public decimal OffsetY()
    {
        return offsetY;
    }

    /// <summary>
    /// The offset is applied as a translation on top of the current line matrix. Both the text
    /// matrix and the line matrix are then set to the result, so the next move starts from the new
    /// line start. For example, with an identity scale, a line origin at (100, 700) and offsets (0,
    /// -14), the result is (100, 686).
    /// </summary>
    public void SaveTo(IDrawingContext context)
    {
        TransformMatrix current = context.GetCurrentState().GetLineMatrix();
        // The decimal offsets are converted to double here. Very large or very precise values can
        // lose digits.
        TransformMatrix translation = TransformMatrix.Create(1d, 0d, 0d, 1d, (double)OffsetX(), (double)OffsetY());
        TransformMatrix combined = translation.Multiply(current);
        context.GetCurrentState().SetTextMatrix(combined);
        context.GetCurrentState().SetLineMatrix(combined);
    }

    /// <summary>
    /// The output is the two offsets separated by spaces, then the operator text, then a line
    /// break.
    /// </summary>
    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteDecimal(stream, OffsetX());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, OffsetY());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteText(stream, StringTable.Get(873882386), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString()
    {
        return string.Format(StringTable.Get(873906380), OffsetX(), OffsetY(), StringTable.Get(873882386));
    }
}
