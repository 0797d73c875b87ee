/*
 * Holds a magnitude and a reference to a direction record, read from record text in two Reset
 * passes. The first pass parses the reference id and the magnitude (Unparsed to Parsed). The
 * second looks the id up as a Vector3Record and becomes Resolved only if it is found. The Export
 * methods write two lines through a StepExporter: first a vector line with a new id and three
 * components, then an entity line that refers to that id and carries a magnitude. The id returned
 * by WriteEntity goes back to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using devDept.Geometry;
using StepTranslator;

internal sealed class DirectionStepEntity : Element2
{
    private int directionId;
    internal double Magnitude;
    public Vector3Record Direction;

    internal DirectionStepEntity(int id, string keyword, string text, Dictionary<int, Element2> entities, ref int position, bool resolve)
        : base(id, keyword, text, entities, ref position, resolve)
    {
        directionId = -1;
        Magnitude = 0;
        Direction = null;
        Reset(entities, resolve);
    }

    /// <summary>
    /// Builds the entity directly from the given values; no text is parsed.
    /// </summary>
    internal DirectionStepEntity(ref double magnitude, ref double[] components)
    {
        Magnitude = magnitude;
        Direction = new Vector3Record(components);
    }

    internal override void Reset(Dictionary<int, Element2> entities, bool resolve)
    {
        Visited = false;

        switch (Kind)
        {
            default:
                return;

            case ParseState2.Unparsed:
            {
                string text = Text;
                string token = string.Empty;

                StepValueHelper.SplitTopLevelComma(ref text, ref token);
                token = token.Trim();
                // Removes the first character of the reference token before parsing; a failed
                // parse stores −1.
                token = token.Remove(0, 1);
                if (!int.TryParse(token, out directionId))
                    directionId = -1;

                StepValueHelper.SplitTopLevelComma(ref text, ref token);
                token = token.Trim();
                Magnitude = Utility.DoubleParse(token);

                Visited = false;
                Kind = ParseState2.Parsed;
                return;
            }

            case ParseState2.Parsed:
                Direction = Element2.Find(directionId, entities) as Vector3Record;
                if (Direction != null)
                {
                    Visited = true;
                    Kind = ParseState2.Resolved;
                    return;
                }
                break;

            case ParseState2.Resolved:
                Visited = true;
                break;
        }
    }

    /// <summary>
    /// Splits the vector into a unit direction and a length: (3,4,0) is written as (0.6,0.8,0) with
    /// magnitude 5. A vector of length 1e−9 or less is written unchanged with that length. Null
    /// components write nothing and leave id as it was.
    /// </summary>
    internal static void Export(double[] components, ref int id, StepExporter exporter)
    {
        if (components == null)
            return;

        double x = components[0];
        double y = components[1];
        double z = components[2];
        double length = Length(components);
        if (length > 1e-09)
        {
            x /= length;
            y /= length;
            z /= length;
        }

        // The vector line has to be written first, because the entity line that follows refers to
        // vectorId.
        int vectorId = exporter.NextId();
        string line = string.Format(StringResources.GetString(923146206), vectorId, x.ToStringStep(), y.ToStringStep(), z.ToStringStep());
        StreamWriter writer = exporter.GetWriter();
        writer.WriteLine(line);

        string entity = string.Empty;
        id = exporter.WriteEntity(StringResources.GetString(923143574), ref entity);
        entity += string.Format(StringResources.GetString(923145686), vectorId, length.ToStringStep());
        writer.WriteLine(entity);
    }

    /// <summary>
    /// Writes the components as given, without normalizing, next to the caller's magnitude.
    /// </summary>
    internal static void Export(double[] components, double magnitude, ref int id, StepExporter exporter)
    {
        if (components == null)
            return;

        double x = components[0];
        double y = components[1];
        double z = components[2];

        int vectorId = exporter.NextId();
        string line = string.Format(StringResources.GetString(923146206), vectorId, x.ToStringStep(), y.ToStringStep(), z.ToStringStep());
        StreamWriter writer = exporter.GetWriter();
        writer.WriteLine(line);

        string entity = string.Empty;
        id = exporter.WriteEntity(StringResources.GetString(923143574), ref entity);
        entity += string.Format(StringResources.GetString(923145686), vectorId, magnitude.ToStringStep());
        writer.WriteLine(entity);
    }

    private static double Length(double[] components)
    {
        double x = components[0];
        double y = components[1];
        double z = components[2];
        return Math.Sqrt(x * x + y * y + z * z);
    }

    /// <summary>
    /// Reads the resolved Direction's components and Magnitude, so Direction must already be set by
    /// a resolving Reset or the value constructor. Returns the id of the entity line.
    /// </summary>
    internal int Export(StepExporter exporter)
    {
        double x = Direction.components[0];
        double y = Direction.components[1];
        double z = Direction.components[2];

        int vectorId = exporter.NextId();
        string line = string.Format(StringResources.GetString(923146206), vectorId, x.ToStringStep(), y.ToStringStep(), z.ToStringStep());
        StreamWriter writer = exporter.GetWriter();
        writer.WriteLine(line);

        string entity = string.Empty;
        int id = exporter.WriteEntity(StringResources.GetString(923143574), ref entity);
        entity += string.Format(StringResources.GetString(923145686), vectorId, Magnitude.ToStringStep());
        writer.WriteLine(entity);
        return id;
    }
}
