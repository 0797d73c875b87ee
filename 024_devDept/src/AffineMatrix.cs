/*
 * Holds six decimal values and treats them as one blob operation. SaveTo builds a single
 * TransformMatrix from the values and installs that same matrix as both the text matrix and the
 * line matrix of the context's current state. LoadFrom writes the six values to a stream, each
 * followed by a separator, and then writes the operation text and a terminator. The constructor
 * requires exactly six values, which every index from 0 to 5 below relies on.
 */
using System;
using System.IO;

internal sealed class AffineMatrix : IBlobSerializer
{
    public const string Symbol = "Tm";

    private readonly decimal[] values;

    /// <summary>
    /// The caller's array is stored without copying, and GetValues returns that same array, so a
    /// change made through either reference alters this instance. A null array fails on the Length
    /// check.
    /// </summary>
    public AffineMatrix(decimal[] values)
    {
        if (values.Length != 6)
        {
            throw new ArgumentException(StringTable.lha(873882368) + values);
        }
        this.values = values;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string GetText()
    {
        return StringTable.lha(873882459);
    }

    public decimal[] GetValues()
    {
        return values;
    }

    public void SaveTo(IDrawingContext context)
    {
        TransformMatrix matrix = TransformMatrix.iwh(GetValues());
        context.GetCurrentState().SetTextMatrix(matrix);
        context.GetCurrentState().SetLineMatrix(matrix);
    }

    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteDecimal(stream, GetValues()[0]);
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetValues()[1]);
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetValues()[2]);
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetValues()[3]);
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetValues()[4]);
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetValues()[5]);
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteText(stream, StringTable.lha(873882459), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString()
    {
        return string.Format(StringTable.lha(873885005), GetValues()[0], GetValues()[1], GetValues()[2], GetValues()[3], GetValues()[4], GetValues()[5], this.GetText());
    }
}
