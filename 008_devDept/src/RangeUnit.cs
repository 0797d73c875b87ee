/*
 * Move-to operator that holds a decimal point. Draw moves the visitor's current point to (dx, dy).
 * Serialize writes dx and dy, each followed by a separator byte, then the operator text and a
 * closing byte.
 */
using System.Runtime.CompilerServices;

#nullable enable

internal sealed class RangeUnit : ExportBase
{
    #region Fields

    public const string Symbol = "m";

    private readonly decimal _dx;

    private readonly decimal _dy;

    #endregion

    #region Construction

    public RangeUnit(decimal dx, decimal dy)
    {
        _dx = dx;
        _dy = dy;
    }

    #endregion

    [SpecialName]
    public string GetDisplayName()
    {
        return ResourceStrings.GetString(984692511);
    }

    #region Properties

    public decimal GetWidth()
    {
        return _dx;
    }

    public decimal GetHeight()
    {
        return _dy;
    }

    #endregion

    #region Methods

    public void Draw(Visitor graphicsPath)
    {
        // The decimal coordinates are converted to double for the visitor.
        graphicsPath.MoveTo((double)GetWidth(), (double)GetHeight());
    }

    public void Serialize(System.IO.Stream stream)
    {
        StreamWriterExtensions.WriteDecimal(stream, GetWidth());
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetHeight());
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984692511), false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }

    public override string ToString()
    {
        // Formats x, y and the operator text in the same order Serialize writes them.
        return string.Format(ResourceStrings.GetString(984741187), GetWidth(), GetHeight(), ResourceStrings.GetString(984692511));
    }

    #endregion
}
