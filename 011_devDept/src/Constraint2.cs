/*
 * Reads a comma-separated list of integer indices from the element's text once, during
 * construction through Reset, and exposes it through GetIndices and SetIndices.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal sealed class Constraint2 : Element2
{
    private int[] indices;

    internal Constraint2(int id, string layerName, string transformationsXML, Dictionary<int, Element2> transformationsDictionary, ref int transformationMatrixId, bool hidden)
        : base(id, layerName, transformationsXML, transformationsDictionary, ref transformationMatrixId, hidden)
    {
        Reset(transformationsDictionary, hidden);
    }

    /// <summary>
    /// Returns the stored array itself, not a copy, so changes by the caller show up here.
    /// </summary>
    public int[] GetIndices()
    {
        return indices;
    }

    public void SetIndices(int[] values)
    {
        indices = values;
    }

    /// <summary>
    /// The Visited check makes parsing happen only once, so later calls keep indices parsed or set
    /// earlier; the element is then marked Resolved.
    /// </summary>
    internal override void Reset(Dictionary<int, Element2> elements, bool hidden)
    {
        if (!Visited)
        {
            indices = ParseIndices(elements);
            Visited = true;
            Kind = ParseState2.Resolved;
        }
    }

    /// <summary>
    /// Each comma-separated part has '#' trimmed from its ends and is parsed as an
    /// invariant-culture integer, so the group text #12,#7 yields 12 and 7; a part that is not an
    /// integer makes int.Parse throw.
    /// </summary>
    public int[] ParseIndices(Dictionary<int, Element2> elements)
    {
        string[] parts = PointListLoader.ReadGroup(ref Text).Split(',');
        int[] values = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            string text = parts[i];
            values[i] = int.Parse(text.Trim('#'), CultureInfo.InvariantCulture);
        }
        return values;
    }
}
