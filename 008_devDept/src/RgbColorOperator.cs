using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

internal sealed class RgbColorOperator : ExportBase
{
    public const string Symbol = "rg";

    private readonly decimal red;

    private readonly decimal green;

    private readonly decimal blue;

    public RgbColorOperator(decimal red, decimal green, decimal blue)
    {
        this.red = red;
        this.green = green;
        this.blue = blue;
    }

    public string OperatorName()
    {
        return ResourceStrings.GetString(984699500);
    }

    public decimal Red()
    {
        return red;
    }

    public decimal Green()
    {
        return green;
    }

    public decimal Blue()
    {
        return blue;
    }

    /// <summary>
    /// Changes only the fill colour of the graphics state.
    /// </summary>
    public void Render(Visitor renderContext)
    {
        renderContext.GetGraphicsState().GetFillColor().SetRgb(Red(), Green(), Blue());
    }

    /// <summary>
    /// Writes red, green and blue in that order, each followed by WriteTrueByte, then the operator
    /// text and WriteFalseByte.
    /// </summary>
    public void Serialize(Stream stream)
    {
        StreamWriterExtensions.WriteDecimal(stream, Red());
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteDecimal(stream, Green());
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteDecimal(stream, Blue());
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984699500), false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984741761), Red(), Green(), Blue(), ResourceStrings.GetString(984699500));
    }
}
