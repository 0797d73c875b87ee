/*
 * Stateless "Q" operator, shared through a single Instance. It pops the drawing context's saved
 * state and writes the symbol followed by a terminator.
 */
using System;
using System.IO;

internal sealed class RestoreStateOperator : IReportExporter
{
    public const String Symbol = "Q";
    private RestoreStateOperator() { }
    public static readonly RestoreStateOperator Instance = new RestoreStateOperator();
    public String GetName()
    {
        return Symbol;
    }
    public void Render(IPdfDrawingContext a)
    {
        // A depth of 1 or less is refused with InvalidOperationException, so the base state is
        // never popped.
        if (a.GetStateDepth() > 1)
            a.RestoreState();
        else
            throw new InvalidOperationException("cannot close figure if no other points");
    }
    public void WriteTo(Stream a)
    {
        StreamWriterExtensions.WriteText(a, Symbol, false);
        StreamWriterExtensions.WriteTerminator(a);
    }
    public override String ToString()
    {
        return Symbol;
    }
}
