/*
 * Represents the even-odd fill-and-stroke path operator, whose symbol is b*. A single shared
 * instance replays the operator on a visitor or writes its name to a stream.
 */
using System.IO;

internal sealed class EvenOddFillStrokeOperator : ExportBase
{
    public const string Symbol = "b*";

    /// <summary>
    /// The constructor is private, so Instance is the only object of this class created outside the
    /// class itself.
    /// </summary>
    private EvenOddFillStrokeOperator()
    {
    }

    public static readonly EvenOddFillStrokeOperator Instance = new EvenOddFillStrokeOperator();

    public string OperatorName()
    {
        return ResourceStrings.GetString(984699315);
    }

    public void Emit(Visitor visitor)
    {
        visitor.FillAndStrokePath(PathKind.EvenOddFillStroke, true);
    }

    public void WriteToStream(Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984699315), false);
        // The operator name is written first, followed by WriteFalseByte.
        StreamWriterExtensions.WriteFalseByte(stream);
    }

    public override string ToString()
    {
        return ResourceStrings.GetString(984699315);
    }
}
