/*
 * Holds three coordinates read from a parenthesised, comma-separated text, with z set to 0 when
 * only two values are given.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class Vector3Record : Element2
{
    public double[] components;

    internal Vector3Record(int id, string name, string text, Dictionary<int, Element2> elements, ref int position, bool useAlternateMarkers) : base(id, name, text, elements, ref position, useAlternateMarkers)
    {
        this.components = new double[3];
        this.Reset(elements, useAlternateMarkers);
    }

    /// <summary>
    /// Stores the given array directly; its length is not checked.
    /// </summary>
    internal Vector3Record(double[] components)
    {
        this.components = components;
    }

    internal override void Reset(Dictionary<int, Element2> elements, bool useAlternateMarkers)
    {
        this.Visited = false;
        // Only an Unparsed record does any work, going straight to Resolved in one call; any other
        // Kind returns with Visited left false.
        switch (this.Kind)
        {
            case ParseState2.Unparsed:
                break;
            default:
                return;
        }
        // Trimming touches only the ends, e.g. "(1, 2, 3)" becomes "1, 2, 3" before splitting;
        // fewer than two values make the array indexing throw.
        this.Text = this.Text.Trim(new char[]
        {
            '(',
            ' ',
            ')'
        });
        string[] array = this.Text.Split(new char[]
        {
            ','
        });
        double x = Utility.DoubleParse(array[0]);
        double y = Utility.DoubleParse(array[1]);
        double z = 0.0;
        if (array.Length > 2)
        {
            z = Utility.DoubleParse(array[2]);
        }
        this.components = new double[]
        {
            x,
            y,
            z
        };
        this.Visited = true;
        this.Kind = ParseState2.Resolved;
    }
}
