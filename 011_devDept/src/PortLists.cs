/*
 * Holds two lists of segment pairs, inputs and outputs, both created empty along with the object.
 */
using System.Collections.Generic;

internal sealed class PortLists
{
    public List<SegmentPair> Inputs = new List<SegmentPair>();

    public List<SegmentPair> Outputs = new List<SegmentPair>();

    public PortLists()
    {
    }
}
