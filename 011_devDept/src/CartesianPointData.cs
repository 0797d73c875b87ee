using System.Collections.Generic;
using System.IO;
using StepTranslator;
using devDept.Geometry;

/// <summary>
/// A point record of an exchange file: two or three coordinates in parentheses (a missing z is 0).
/// </summary>
internal sealed class CartesianPointData : Element2
{
    private double[] coordinates;

    internal CartesianPointData(int id, string name, string text, Dictionary<int, Element2> elements, ref int position, bool useAlternateMarkers) : base(id, name, text, elements, ref position, useAlternateMarkers)
    {
        this.coordinates = new double[3];
        this.Reset(elements, useAlternateMarkers);
    }

    internal CartesianPointData(double[] coordinates)
    {
        this.coordinates = coordinates;
    }

    /// <summary>
    /// Only unparsed records are read; any other state returns without touching the values.
    /// </summary>
    internal override void Reset(Dictionary<int, Element2> elements, bool useAlternateMarkers)
    {
        this.Visited = false;
        if (this.Kind != ParseState2.Unparsed)
        {
            return;
        }
        string[] values = this.Text.Trim('(', ' ', ')').Split(',');
        double x = Utility.DoubleParse(values[0]);
        double y = Utility.DoubleParse(values[1]);
        double z = values.Length > 2 ? Utility.DoubleParse(values[2]) : 0.0;
        this.coordinates = new double[] { x, y, z };
        this.Visited = true;
        this.Kind = ParseState2.Resolved;
    }

    internal double[] GetPoint()
    {
        return this.coordinates;
    }

    /// <summary>
    /// Writes a point record with the first three coordinates and returns its id.
    /// </summary>
    internal static int Write(double[] point, StepExporter exporter)
    {
        string line = string.Empty;
        int id = exporter.WriteEntity("CARTESIAN_POINT('',(", ref line);
        line += point[0].ToStringStep() + "," + point[1].ToStringStep() + "," + point[2].ToStringStep() + "));";
        StreamWriter writer = exporter.GetWriter();
        writer.WriteLine(line);
        return id;
    }
}
