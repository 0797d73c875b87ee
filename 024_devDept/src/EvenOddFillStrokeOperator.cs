using System.IO;

internal sealed class EvenOddFillStrokeOperator : IBlobSerializer
{
    public const string Symbol = "B*";

    private EvenOddFillStrokeOperator()
    {
    }

    public static readonly EvenOddFillStrokeOperator Instance = new EvenOddFillStrokeOperator();

    public string GetText()
    {
        return StringTable.lha(873885156);
    }

    public void SaveTo(IDrawingContext context)
    {
        context.DrawImageScaled(FontDescriptor.Standard, false);
    }

    public void LoadFrom(Stream stream)
    {
        clk.abgw(stream, StringTable.lha(873885156), false);
        clk.abgz(stream);
    }

    public override string ToString()
    {
        return StringTable.lha(873885156);
    }
}
