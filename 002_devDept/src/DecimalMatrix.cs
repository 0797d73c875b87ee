/*
 * Holds six decimal values as an exporter entry that writes itself to a stream. WriteTo emits the
 * values in order A to F with a separator between each, and writes the last one together with the
 * same table text that GetName returns. ToString formats the same six values and that text. The
 * fields are readonly, so the values stay as the constructor set them.
 */
using System.IO;

internal sealed class DecimalMatrix : IReportExporter
{
    public const string Symbol = "d1";

    public string GetName()
    {
        return StringTable.plg(-909073047);
    }

    public DecimalMatrix(decimal a, decimal b, decimal c, decimal d, decimal e, decimal f)
    {
        this.elementA = a;
        this.elementB = b;
        this.elementC = c;
        this.elementD = d;
        this.elementE = e;
        this.elementF = f;
    }

    public decimal GetElementA()
    {
        return this.elementA;
    }

    public decimal GetElementB()
    {
        return this.elementB;
    }

    public decimal GetElementC()
    {
        return this.elementC;
    }

    public decimal GetElementD()
    {
        return this.elementD;
    }

    public decimal GetElementE()
    {
        return this.elementE;
    }

    public decimal GetElementF()
    {
        return this.elementF;
    }

    public void Render(IPdfDrawingContext a)
    {
    }

    public void WriteTo(Stream a)
    {
        // The order is part of the output: A, B, C, D, E, then F paired with the name, with
        // separators only between values, so any reader of this stream must expect that sequence.
        StreamWriterExtensions.WriteDecimal(a, this.GetElementA());
        StreamWriterExtensions.WriteSeparator(a);
        StreamWriterExtensions.WriteDecimal(a, this.GetElementB());
        StreamWriterExtensions.WriteSeparator(a);
        StreamWriterExtensions.WriteDecimal(a, this.GetElementC());
        StreamWriterExtensions.WriteSeparator(a);
        StreamWriterExtensions.WriteDecimal(a, this.GetElementD());
        StreamWriterExtensions.WriteSeparator(a);
        StreamWriterExtensions.WriteDecimal(a, this.GetElementE());
        StreamWriterExtensions.WriteSeparator(a);
        StreamWriterExtensions.WriteNamedDecimal(a, this.GetElementF(), StringTable.plg(-909073047));
    }

    public override string ToString()
    {
        // Passes the six values followed by the name text as the seventh format argument.
        return string.Format(StringTable.plg(-909074255), new object[]
        {
            this.GetElementA(),
            this.GetElementB(),
            this.GetElementC(),
            this.GetElementD(),
            this.GetElementE(),
            this.GetElementF(),
            StringTable.plg(-909073047)
        });
    }

    private readonly decimal elementA;

    private readonly decimal elementB;

    private readonly decimal elementC;

    private readonly decimal elementD;

    private readonly decimal elementE;

    private readonly decimal elementF;
}
