/*
 * Builds a StepTessellation record and runs Reset once, with the elements and marker flag given to
 * the base constructor.
 */
using System.Collections.Generic;

internal sealed class PlainRecord : StepTessellation
{
    internal PlainRecord(int id, string kindName, string text, Dictionary<int, Element2> elements, ref int position, bool useAlternateMarkers) : base(id, kindName, text, elements, ref position, useAlternateMarkers)
    {
        this.Reset(elements, useAlternateMarkers);
    }
}
