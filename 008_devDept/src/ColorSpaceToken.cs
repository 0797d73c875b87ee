/*
 * Content operator that sets the fill color space. Draw applies the stored name to the visitor's
 * fill color with a null second argument. Serialize writes the name, then the operator text, then
 * a closing byte.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class ColorSpaceToken : ExportBase
{
    public const string Symbol = "cs";

    private readonly ComponentTypes _space;

    public ColorSpaceToken(ComponentTypes space)
    {
        // A null space is rejected at construction, so every accessor and Draw can use it without
        // checks.
        _space = space ?? throw new ArgumentNullException(ResourceStrings.GetString(984699495));
    }

    private static readonly BinarySerializer _serializer = new BinarySerializer();

    [SpecialName]
    public string GetDisplayName()
    {
        return ResourceStrings.GetString(984715155);
    }

    public ComponentTypes GetSpace()
    {
        return _space;
    }

    public void Draw(Visitor visitor)
    {
        visitor.GetGraphicsState().GetFillColor().SetColorSpace(GetSpace(), null);
    }

    public void Serialize(System.IO.Stream stream)
    {
        _serializer.Write(GetSpace(), stream);
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984715155), false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984722613), GetSpace(), ResourceStrings.GetString(984715155));
    }
}
