using System.IO;

internal sealed class Marker : IBlobSerializer
{
    public const string Symbol = "B*";

    private Marker()
    {
    }

    public static readonly Marker Instance = new Marker();

    public string GetText()
    {
        return StringTable.lha(873885156);
    }

    public void SaveTo(IDrawingContext context)
    {
        context.DrawImageScaled(BooleanFormat.EvenOdd, false);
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
