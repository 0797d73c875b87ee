/*
 * Two cached nodes parse their text body into ids of other nodes, look those ids up in a registry,
 * and then write export lines through GeometryExporter. Each Resolve call moves the node at most
 * one stage: Unparsed reads the ids and numbers from the body, Parsed looks the ids up, and
 * Resolved only marks the node active. Resolve must therefore be called repeatedly until Kind
 * reaches Resolved. The print methods expect their referenced nodes to be set, either by resolving
 * or by the direct constructors. BlockStackEntity only forwards its arguments to PathEntity.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using devDept.Velsadex.Entities;

/// <summary>
/// Holds a reference to another node plus a scale value, and writes them as one INSLINE record.
/// </summary>
internal sealed class SampleProbe : CachedNode
{
    /// <summary>
    /// Node found in the registry by its id.
    /// </summary>
    internal CachedNode Source;
    /// <summary>
    /// Id of the source node.
    /// </summary>
    int sourceId;
    /// <summary>
    /// Scale value.
    /// </summary>
    internal double Scale;

    public SampleProbe(Int32 stID, string text, string nText, System.Collections.Hashtable texts)
        : base(stID, text, nText, texts)
    {
        // Initializations.
        this.sourceId = -1;
        this.Scale = 0.0;

        // All three coordinates start at -1, and the constructor then runs one Resolve step at
        // once.
        this.Coordinates = new double[3];
        this.Coordinates[0] = -1;
        this.Coordinates[1] = -1;
        this.Coordinates[2] = -1;
        this.Resolve();
    } // End SampleProbe

    /// <summary>
    /// Takes the source node and scale directly, without parsing a body or looking anything up in
    /// the registry.
    /// </summary>
    public SampleProbe(BodyItem insert, double lineScaleValue)
    {
        this.Source = insert.Target;
        this.Scale = lineScaleValue;
    }

    internal override void Resolve()
    {
        // Clearing IsActive first means only the Parsed success path and the Resolved stage leave
        // the node active.
        this.IsActive = false;
        ParseState2 state = this.Kind;

        switch (state)
        {
            case ParseState2.Unparsed: // Get DEPENDENCIES
                {
                    string script = this.Body;
                    string words = string.Empty;
                    int i = -1;
                    ArgumentText.SplitFirstField(ref script, ref words);
                    words = words.Trim();
                    // The first character of the first field is dropped before parsing, so a field
                    // such as "#12" yields sourceId 12; if the rest is not an integer, sourceId
                    // becomes -1.
                    words = words.Remove(0, 1);
                    if (!int.TryParse(words, out i))
                    {
                        this.sourceId = -1;
                    }
                    else
                    {
                        this.sourceId = i;
                    }
                    // The second field is read as the scale value.
                    ArgumentText.SplitFirstField(ref script, ref words);
                    words = words.Trim();
                    this.Scale = devDept.Geometry.Utility.DoubleParse(words);
                    this.IsActive = false;
                    this.Kind = ParseState2.Parsed;
                }
                break;
            case ParseState2.Parsed: // Verified
                {
                    // If the id is not found, Kind stays Parsed, so a later Resolve call retries
                    // the lookup.
                    this.Source = this.FindById(this.sourceId, this.Registry);
                    if (this.Source != null)
                    {
                        this.IsActive = true;
                        this.Kind = ParseState2.Resolved;
                    }
                }
                break;
            case ParseState2.Resolved: // Ready
                this.IsActive = true;
                break;
            default:
                break;
        }
    } // End Resolve

    internal int PrintValue()
    {
        // Stays -1 when Source matches none of the listed types.
        int layerNumber = -1;

        #region we only support these references.
        // Each supported source writes its own record first and returns the number that this line
        // then references. The type checks run in order, so the first match wins.
        if (this.Source is CharNode)
        {
            layerNumber = (this.Source as CharNode).WriteRecord();
        }
        else if (this.Source is ScaleRecord)
        {
            layerNumber = (this.Source as ScaleRecord).WriteReport();
        }
        else if (this.Source is TransformRecord)
        {
            layerNumber = (this.Source as TransformRecord).LogTransformCount();
        }
        else if (this.Source is QWordNode)
        {
            layerNumber = (this.Source as QWordNode).WriteRecord();
        }
        else if (this.Source is KeyedNode)
        {
            layerNumber = (this.Source as KeyedNode).WriteRecord();
        }
        else if (this.Source is NumberedNode)
        {
            layerNumber = (this.Source as NumberedNode).WriteRecord();
        }
        else if (this.Source is RankedNode)
        {
            layerNumber = (this.Source as RankedNode).WriteRecord();
        }
        #endregion

        string text = string.Empty;
        int outNum = GeometryExporter.WriteLabel("INSLINE", ref text);
        // With layerNumber 7 and Scale 0.5, the appended text is "7,5E-001"; the invariant culture
        // keeps '.' as the decimal mark.
        string moreText = string.Format(" " + GeometryExporter.GroupCode(0) + ";{0},{1}"
                , layerNumber, this.Scale.ToString("0.###############E+000"
                , System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
        text += moreText;
        GeometryExporter.GetWriter().WriteLine(text);
        return outNum;
    } // End PrintValue
}

/// <summary>
/// Pairs a CoordinateSet with an Offset3, both found by id, and writes them as a PROJPAR record.
/// </summary>
internal sealed class VectorPairReport : CachedNode
{
    internal CoordinateSet Points;
    internal Offset3 Vectors;

    int pointsId;
    int vectorsId;

    internal VectorPairReport(Int32 stID, string text, string nText, System.Collections.Hashtable texts)
        : base(stID, text, nText, texts)
    {
        this.pointsId = -1;
        this.vectorsId = -1;
        this.Resolve();
    } // End VectorPairReport

    /// <summary>
    /// Wraps the given arrays directly, so no parsing or lookup is needed before printing.
    /// </summary>
    internal VectorPairReport(double[] projectionDirection, double[] originPoint)
    {
        this.Points = new CoordinateSet(projectionDirection);
        this.Vectors = new Offset3(originPoint);
    } // End VectorPairReport

    internal override void Resolve()
    {
        this.IsActive = false;
        ParseState2 state = this.Kind;

        switch (state)
        {
            case ParseState2.Unparsed: // Get DEPENDENCIES
                {
                    string script = this.Body;
                    // Strips every '$' wherever it appears in the body.
                    int i = script.IndexOf("$");
                    while (i > -1)
                    {
                        script = script.Remove(i, 1);
                        i = script.IndexOf("$");
                    }
                    // Every '}' is also removed, so the fields split afterwards contain only the
                    // id text.
                    i = script.IndexOf("}");
                    while (i > -1)
                    {
                        script = script.Remove(i, 1);
                        i = script.IndexOf("}");
                    }

                    string words = string.Empty;
                    ArgumentText.SplitFirstField(ref script, ref words);
                    words = words.Trim();
                    // As in SampleProbe, the leading character of each field is dropped, so "#4"
                    // gives id 4; an unparsable field sets the id to -1.
                    words = words.Remove(0, 1);
                    int parsedValue;
                    if (!int.TryParse(words, out parsedValue))
                        this.pointsId = -1;
                    else
                        this.pointsId = parsedValue;

                    ArgumentText.SplitFirstField(ref script, ref words);
                    words = words.Trim();
                    words = words.Remove(0, 1);
                    if (!int.TryParse(words, out parsedValue))
                        this.vectorsId = -1;
                    else
                        this.vectorsId = parsedValue;

                    this.IsActive = false;
                    this.Kind = ParseState2.Parsed;
                }
                break;
            case ParseState2.Parsed: // Verified
                {
                    this.Points = this.FindById(this.pointsId, this.Registry) as CoordinateSet;
                    this.Vectors = this.FindById(this.vectorsId, this.Registry) as Offset3;

                    // A missing Offset3 is replaced by a zero vector, so in practice only a
                    // missing CoordinateSet keeps the node in the Parsed stage.
                    if (this.Vectors == null)
                    {
                        double[] zeroPoint = new double[3];
                        this.Vectors = new Offset3(zeroPoint);
                    }

                    if (this.Points != null & this.Vectors != null)
                    {
                        this.IsActive = true;
                        this.Kind = ParseState2.Resolved;
                    }
                }
                break;
            case ParseState2.Resolved: // Ready
                this.IsActive = true;
                break;
            default:
                break;
        }
    } // End Resolve

    internal int PrintReport()
    {
        // Needs both Points and Vectors set. The direction and vector records are written first,
        // because the PROJPAR line refers to their ids.
        double[] dir = this.Points.GetValues();
        double[] p = this.Vectors.Values;

        int index1 = CoordinateSet.Write(dir);
        int index2 = 0;
        WriteVector(p, ref index2);

        string text = string.Empty;
        int outNum = GeometryExporter.WriteLabel("PROJPAR", ref text);

        List<int> value = new List<int>();
        value.Add(index1);
        value.Add(index2);
        string moreText = string.Empty;
        ArgumentText.AppendPrefixedInts(value, ref moreText);
        // The first and last character produced by AppendPrefixedInts are trimmed before the text
        // is added, and " $;" closes the record.
        moreText = moreText.Remove(0, 1);
        moreText = moreText.Remove(moreText.Length - 1, 1);
        text += moreText;
        text += " $;";
        GeometryExporter.GetWriter().WriteLine(text);
        return outNum;
    }

    /// <summary>
    /// Takes a fresh id from NextId, returns it through i2, and writes one line with that id and
    /// the first three components in exponent format.
    /// </summary>
    private void WriteVector(double[] v2, ref int i2)
    {
        double x2 = v2[0];
        double y2 = v2[1];
        double z2 = v2[2];

        i2 = GeometryExporter.NextId();
        string text3 = string.Format(" " + GeometryExporter.GroupCode(0) + ";{0},{1},{2},{3}"
                , i2, x2.ToString("0.###############E+000", System.Globalization.CultureInfo.InvariantCulture.NumberFormat)
                , y2.ToString("0.###############E+000", System.Globalization.CultureInfo.InvariantCulture.NumberFormat)
                , z2.ToString("0.###############E+000", System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
        GeometryExporter.GetWriter().WriteLine(text3);
    } // End WriteVector
}

/// <summary>
/// Adds nothing to PathEntity; the constructor forwards the entity, block path and layer flag
/// unchanged.
/// </summary>
internal sealed class BlockStackEntity : PathEntity
{
    public BlockStackEntity(Entity entity, Stack<BlockReference> path, bool activeLayerOnly) : base (entity, path, activeLayerOnly)
    {
    }
}
