/*
 * Holds a tag together with either a property name or a property dictionary, and passes them to a
 * visitor or serializes them to a stream. Each constructor sets exactly one of the two, and the
 * other stays null. WriteBody writes the tag, a true byte, the name or dictionary, another true
 * byte, the operator text and a false byte, in that order.
 */
using System.IO;

internal sealed class MarkedContentBlock : ExportBase
{
    public const string Symbol = "BDC";

    private readonly ComponentTypes tag;
    private readonly ComponentTypes propertyName;
    private readonly ValueDictionary propertyList;

    public MarkedContentBlock(ComponentTypes tag, ComponentTypes propertyName)
    {
        this.tag = tag;
        this.propertyName = propertyName;
    }

    public MarkedContentBlock(ComponentTypes tag, ValueDictionary propertyList)
    {
        this.tag = tag;
        this.propertyList = propertyList;
    }

    /// <summary>
    /// One serializer shared by every instance through the static field.
    /// </summary>
    static readonly BinarySerializer serializer = new BinarySerializer();

    /// <summary>
    /// Returns the same resource string that WriteBody writes after the operands.
    /// </summary>
    public string Operator()
    {
        return ResourceStrings.GetString(984699194);
    }

    public ComponentTypes GetTag()
    {
        return tag;
    }

    [Display]
    public ComponentTypes PropertyName
    {
        get { return propertyName; }
    }

    [Display]
    public ValueDictionary PropertyList
    {
        get { return propertyList; }
    }

    public void Emit(Visitor visitor)
    {
        visitor.VisitMarkedContent(GetTag(), PropertyName, PropertyList);
    }

    public void WriteBody(Stream stream)
    {
        serializer.Serialize(GetTag(), stream);
        StreamWriterExtensions.WriteTrueByte(stream);
        // The name takes precedence; only when it is null is the dictionary serialized instead.
        if (PropertyName != null)
        {
            serializer.Serialize(PropertyName, stream);
        }
        else
        {
            serializer.Serialize(PropertyList, stream);
        }
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984699194), false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }
}
