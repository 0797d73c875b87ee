/*
 * An immutable operator with six decimal operands and symbol c. Render converts the operands to
 * double and passes them to CurveTo in field order. WriteTo writes them in postfix form, each
 * followed by a separator, and then the operator name and a terminator. ToString formats the same
 * seven values with one format string.
 */
using System.IO;

sealed class SixArgOp : IReportExporter
{
    public const string Symbol = "c";

    public SixArgOp(decimal a, decimal b, decimal c, decimal d, decimal e, decimal f)
    {
        matrixA = a;
        matrixB = b;
        matrixC = c;
        matrixD = d;
        matrixE = e;
        matrixF = f;
    }

    readonly decimal matrixA;
    readonly decimal matrixB;
    readonly decimal matrixC;
    readonly decimal matrixD;
    readonly decimal matrixE;
    readonly decimal matrixF;

    public string GetName() => StringTable.plg(-908924173);

    public decimal GetMatrixA() => matrixA;

    public decimal GetMatrixB() => matrixB;

    public decimal GetMatrixC() => matrixC;

    public decimal GetMatrixD() => matrixD;

    public decimal GetMatrixE() => matrixE;

    public decimal GetMatrixF() => matrixF;

    /// <summary>
    /// Converting decimal to double can lose precision; for example, 0.1 becomes the nearest double
    /// rather than exactly one tenth.
    /// </summary>
    public void Render(IPdfDrawingContext a) => a.CurveTo((double) GetMatrixA(), (double) GetMatrixB(), (double) GetMatrixC(), (double) GetMatrixD(), (double) GetMatrixE(), (double) GetMatrixF());

    public void WriteTo(Stream a)
    {
        // Operands must come before the operator name, so A through F are written in order and the
        // name follows only after the sixth separator.
        StreamWriterExtensions.WriteDecimal(a, GetMatrixA());
        StreamWriterExtensions.WriteSeparator(a);
        StreamWriterExtensions.WriteDecimal(a, GetMatrixB());
        StreamWriterExtensions.WriteSeparator(a);
        StreamWriterExtensions.WriteDecimal(a, GetMatrixC());
        StreamWriterExtensions.WriteSeparator(a);
        StreamWriterExtensions.WriteDecimal(a, GetMatrixD());
        StreamWriterExtensions.WriteSeparator(a);
        StreamWriterExtensions.WriteDecimal(a, GetMatrixE());
        StreamWriterExtensions.WriteSeparator(a);
        StreamWriterExtensions.WriteDecimal(a, GetMatrixF());
        StreamWriterExtensions.WriteSeparator(a);

        StreamWriterExtensions.WriteText(a, StringTable.plg(-908924173), false);
        StreamWriterExtensions.WriteTerminator(a);
    }

    /// <summary>
    /// The format string receives seven arguments: the six operands in order, then the operator
    /// name at index 6.
    /// </summary>
    public override string ToString() => string.Format(StringTable.plg(-909074255), new object[] {GetMatrixA(), GetMatrixB(), GetMatrixC(), GetMatrixD(), GetMatrixE(), GetMatrixF(), StringTable.plg(-908924173)});
}
