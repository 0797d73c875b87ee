/*
 * Holds exactly six decimal components together with a unit. Their values can be exported as
 * doubles to a Visitor, written to a stream with a byte after each value, or formatted as text.
 */
using System;
using System.IO;
internal sealed class ComponentVector : ExportBase
{
    public const string Symbol = "cm";

    private readonly decimal[] components;

    public ComponentVector(decimal[] components)
    {
        if (components == null)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984699607));
        }

        // Any length other than six is rejected, and every method below indexes 0 to 5 without
        // further checks.
        if (components.Length != 6)
        {
            throw new System.ArgumentException(ResourceStrings.GetString(984699592) + components);
        }

        // The caller's array is kept without a copy, and GetComponents returns that same array, so
        // changes the caller makes later show through this object.
        this.components = components;
    }

    public string GetUnitName()
    {
        return ResourceStrings.GetString(984699539);
    }

    public decimal[] GetComponents()
    {
        return components;
    }

    public void WriteComponentsTo(Visitor visitor)
    {
        // Converting decimal to double can drop digits, because decimal keeps 28 to 29 significant
        // digits and double about 15 to 17.
        visitor.VisitArray(System.Array.ConvertAll(GetComponents(),
            (decimal value) => { return (double)value; }));
    }

    public void SerializeComponents(Stream stream)
    {
        // The layout is each of the six decimals followed by a true byte, then the unit text
        // followed by a false byte.
        StreamWriterExtensions.WriteDecimal(stream, GetComponents()[0]);
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetComponents()[1]);
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetComponents()[2]);
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetComponents()[3]);
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetComponents()[4]);
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetComponents()[5]);
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984699539), false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984699380), GetComponents()[0], GetComponents()[1], GetComponents()[2], GetComponents()[3], GetComponents()[4], GetComponents()[5],
            ResourceStrings.GetString(984699539));
    }
}
