/*
 * Holds a curve read from a text record and writes it back out. The record constructor passes the
 * text to the base class and runs ResolveState. Its Header stage parses a B-spline (degree,
 * control point references, knot multiplicities and values, weights), a rational curve (the same
 * without knots), or a composite of parent and child references. The next call, in the Links
 * stage, turns those reference numbers into objects from Records, and the Done stage marks the
 * curve resolved. The public constructor builds a curve directly from a degree, a full knot vector
 * and homogeneous points. Save writes one of three record layouts, plus color records when the
 * curve has a color.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

internal sealed partial class ImportedCurve : Element2
{
    #region [  Members  ]
    private RecordKind kind;
    private string label;
    /// <summary>
    /// Stays -1 from the record constructor until a header is parsed, and becomes 0 if the degree
    /// field fails to parse.
    /// </summary>
    private int degree;
    /// <summary>
    /// Holds the distinct knot values in parallel with knotMultiplicities: index i holds a value
    /// and how many times it repeats in the full knot vector.
    /// </summary>
    private List<double> knots;
    private List<ControlPoint> controlPoints;
    /// <summary>
    /// Holds one weight per control point. The Links stage only resolves a curve when this list and
    /// controlPoints have the same count.
    /// </summary>
    internal List<double> weights;
    /// <summary>
    /// Record numbers parsed from the header, with -1 for an item that fails to parse. Null sends
    /// the Links stage down the composite path.
    /// </summary>
    private List<int> controlPointIndices;
    private List<int> knotMultiplicities;
    private string knotTail;
    /// <summary>
    /// Set only by the rational branch. Save then uses the layout without knots.
    /// </summary>
    private bool standalone;
    private bool composite;
    /// <summary>
    /// parentIndex and childIndices are a composite curve's parsed references; parent and children
    /// hold what ResolveReference returned for them.
    /// </summary>
    internal int parentIndex;
    internal Element2 parent;
    internal List<int> childIndices;
    internal List<Element2> children;

    /// <summary>
    /// Default markers that locate the record's sections. ApplySubstitutedMarkers replaces all six
    /// when ValueTextHelper.Substituted is set.
    /// </summary>
    private string headerMarker = StringResolver.Lookup(966207458);
    private string compositeMarker = StringResolver.Lookup(966207704);
    private string knotsMarker = StringResolver.Lookup(966202035);
    private string weightsMarker = StringResolver.Lookup(966207479);
    private string endMarker = StringResolver.Lookup(966207445);
    private string rationalMarker = StringResolver.Lookup(966207757);
    #endregion Members

    #region [  Constructors  ]
    internal ImportedCurve() { }

    public ImportedCurve(int degree, List<double> knots, List<HomogeneousPoint> controlPoints)
    {
        // Each ControlPoint is built from the point's coordinate array, and ReadWeights fills
        // weights from index 3 of those arrays. Curves built here leave standalone and composite
        // false, so Save writes them with knots and weights.
        this.degree = degree;
        this.controlPoints = new List<ControlPoint>();

        foreach (HomogeneousPoint point in controlPoints)
        {
            this.controlPoints.Add(new ControlPoint(point.GetCoordinates()));
            ReadWeights(controlPoints);
        }

        // The full knot vector is stored as distinct values plus multiplicities, which
        // ExpandedValues turns back into the full vector.
        SetKnots(knots);
    }

    internal ImportedCurve(int index, string otherParameters, Hashtable dirDic) : base(index, StringResolver.Lookup(966201514), otherParameters, dirDic)
    {
        // Starts from an empty, unparsed state and runs the Header stage immediately. The Links
        // stage runs on the next ResolveState call.
        degree = -1;
        controlPointIndices = null;
        knotMultiplicities = null;
        knots = null;
        controlPoints = null;
        weights = null;
        standalone = false;
        composite = false;
        ResolveState();
    }
    #endregion Constructors

    #region [  Methods  ]
    internal RecordKind GetKind()
    {
        return kind;
    }

    internal void SetKind(RecordKind value)
    {
        kind = value;
    }

    public bool IsStandalone()
    {
        return standalone;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    internal List<ControlPoint> GetPoints()
    {
        return controlPoints;
    }

    /// <summary>
    /// returns the knots, each repeated by its multiplicity
    /// </summary>
    internal List<double> ExpandedValues()
    {
        // For example, knots [0, 1, 2] with multiplicities [3, 1, 3] give [0, 0, 0, 1, 2, 2, 2].
        // knotMultiplicities needs at least as many entries as knots, and a multiplicity of 0 or
        // less drops that value.
        int i, j;
        List<double> vect = new List<double>();
        for (i = 0; i < knots.Count; i++)
        {
            double val = knots[i];
            {
                int mult = knotMultiplicities[i];
                for (j = 1; j <= mult; j++)
                {
                    vect.Add(val);
                }
            }
        }
        return vect;
    }

    internal int GetOrdinal()
    {
        // Returns the degree as stored, which is -1 until a header is parsed.
        return degree;
    }

    private void ApplySubstitutedMarkers()
    {
        if (ValueTextHelper.Substituted)
        {
            headerMarker = StringResolver.Lookup(966207423);
            compositeMarker = StringResolver.Lookup(966207371);
            knotsMarker = StringResolver.Lookup(966207384);
            weightsMarker = StringResolver.Lookup(966207380);
            endMarker = StringResolver.Lookup(966207343);
            rationalMarker = StringResolver.Lookup(966207356);
        }
    }

    internal override void ResolveState()
    {
        // Every call starts unresolved. Only the Links success paths and the Done stage set
        // IsResolved to true.
        IsResolved = false;
        switch (State)
        {
            case ParseState.Header:
                {
                    // Must run before the searches below, so that they use the substituted markers
                    // whenever ValueTextHelper.Substituted is set.
                    ApplySubstitutedMarkers();
                    string text = Text;
                    string marker = headerMarker;
                    // Cuts the text up to and including the header marker. Without that marker,
                    // the text is cut only up to the composite marker, so that marker stays in the
                    // text for the composite test below. If neither marker is present, position is
                    // -1 and String.Remove throws ArgumentOutOfRangeException.
                    int position = text.IndexOf(marker);
                    if (position != -1)
                    {
                        text = text.Remove(0, position);
                        text = text.Remove(0, marker.Length);
                    }
                    else
                    {
                        marker = compositeMarker;
                        position = text.IndexOf(marker);
                        text = text.Remove(0, position);
                    }

                    // The branches are tried in this order: knots marker, rational marker,
                    // composite marker. Any text containing the knots marker is therefore read as
                    // a B-spline.
                    if (text.Contains(knotsMarker))
                    {
                        SetKind(RecordKind.BSpline);
                        position = text.IndexOf(knotsMarker);
                        // When the knots marker is at position 0 there is no header. Parsing is
                        // skipped, the state stays Header, and the call ends unresolved.
                        if (position > 0)
                        {
                            // Splits the text into three parts. The header comes before the knots
                            // marker, knotPart runs up to the next section marker, and weightPart
                            // runs from the weights marker to the end marker, or to the end of the
                            // text when the end marker is missing.
                            string header = text.Substring(0, position);
                            text = text.Remove(0, position + knotsMarker.Length);
                            marker = StringResolver.Lookup(966207305);
                            position = text.IndexOf(marker);
                            string knotPart = text.Substring(0, position);
                            position = text.IndexOf(weightsMarker);
                            text = text.Remove(0, position + weightsMarker.Length);
                            position = text.IndexOf(endMarker);
                            string weightPart = position == -1 ? text : text.Substring(0, position);

                            header = ValueTextHelper.ExtractParenthesized(header);
                            knotPart = ValueTextHelper.ExtractParenthesized(knotPart);
                            weightPart = ValueTextHelper.ExtractParenthesized(weightPart);

                            // degree
                            string field = string.Empty;
                            // Takes the leading top-level field of header into field. A degree
                            // that fails to parse becomes 0.
                            ValueTextHelper.SplitTopLevelComma(ref header, ref field);
                            int parsedDegree;
                            int.TryParse(field, out parsedDegree);
                            degree = parsedDegree;

                            // control point references
                            int open = header.IndexOf(StringResolver.Lookup(966134208));
                            int close = header.IndexOf(StringResolver.Lookup(966134232));
                            controlPointIndices = new List<int>();
                            string list = header.Substring(open + 1, close - open - 1);
                            string item = string.Empty;
                            while (list.Length > 0)
                            {
                                ValueTextHelper.SplitTopLevelComma(ref list, ref item);
                                item = item.Trim();
                                item = item.Remove(0, 1);
                                int reference;
                                controlPointIndices.Add(int.TryParse(item, out reference) ? reference : -1);
                            }
                            header = header.Remove(0, close + 1);
                            ValueTextHelper.SplitTopLevelComma(ref header, ref field);
                            ValueTextHelper.SplitTopLevelComma(ref header, ref field);
                            ValueTextHelper.SplitTopLevelComma(ref header, ref field);

                            // knot multiplicities
                            knotMultiplicities = new List<int>();
                            open = knotPart.IndexOf(StringResolver.Lookup(966134208));
                            close = knotPart.IndexOf(StringResolver.Lookup(966134232));
                            list = knotPart.Substring(open + 1, close - open - 1);
                            while (list.Length > 0)
                            {
                                ValueTextHelper.SplitTopLevelComma(ref list, ref item);
                                item = item.Trim();
                                int multiplicity;
                                int.TryParse(item, out multiplicity);
                                knotMultiplicities.Add(multiplicity);
                            }
                            // Removing everything through the closing delimiter makes the next
                            // IndexOf find the knot value list rather than the multiplicity list
                            // again.
                            knotPart = knotPart.Remove(0, close + 1);

                            // knot values
                            knots = new List<double>();
                            open = knotPart.IndexOf(StringResolver.Lookup(966134208));
                            close = knotPart.IndexOf(StringResolver.Lookup(966134232));
                            list = knotPart.Substring(open + 1, close - open - 1);
                            while (list.Length > 0)
                            {
                                ValueTextHelper.SplitTopLevelComma(ref list, ref item);
                                item = item.Trim();
                                knots.Add(devDept.Geometry.Utility.DoubleParse(item));
                            }
                            knotPart = knotPart.Remove(0, close + 1);
                            knotTail = knotPart.Substring(knotPart.IndexOf(StringResolver.Lookup(966134216)));

                            // weights
                            weights = new List<double>();
                            open = weightPart.IndexOf(StringResolver.Lookup(966134208));
                            close = weightPart.IndexOf(StringResolver.Lookup(966134232));
                            list = weightPart.Substring(open + 1, close - open - 1);
                            while (list.Length > 0)
                            {
                                ValueTextHelper.SplitTopLevelComma(ref list, ref item);
                                item = item.Trim();
                                weights.Add(devDept.Geometry.Utility.DoubleParse(item));
                            }

                            // The header is parsed, and the next ResolveState call resolves the
                            // references in the Links stage.
                            IsResolved = false;
                            State = ParseState.Links;
                            return;
                        }
                    }
                    else if (text.Contains(rationalMarker))
                    {
                        // Rational records are parsed like B-splines without a knot part. Their
                        // weights are read with invariant-culture double.TryParse, which stores 0
                        // for a weight that fails to parse.
                        standalone = true;
                        SetKind(RecordKind.Rational);
                        marker = StringResolver.Lookup(966207305);
                        position = text.IndexOf(marker);
                        if (position > 0)
                        {
                            string header = text.Substring(0, position);
                            text = text.Remove(0, position + marker.Length);
                            position = text.IndexOf(rationalMarker);
                            text.Substring(0, position);
                            position = text.IndexOf(weightsMarker);
                            text.Substring(0, position);
                            text = text.Remove(0, position + weightsMarker.Length);
                            position = text.IndexOf(endMarker);
                            string weightPart = position == -1 ? text : text.Substring(0, position);

                            header = ValueTextHelper.ExtractParenthesized(header);
                            weightPart = ValueTextHelper.ExtractParenthesized(weightPart);

                            // degree
                            string field = string.Empty;
                            ValueTextHelper.SplitTopLevelComma(ref header, ref field);
                            int parsedDegree;
                            int.TryParse(field, out parsedDegree);
                            degree = parsedDegree;

                            // control point references
                            int open = header.IndexOf(StringResolver.Lookup(966134208));
                            int close = header.IndexOf(StringResolver.Lookup(966134232));
                            controlPointIndices = new List<int>();
                            string list = header.Substring(open + 1, close - open - 1);
                            string item = string.Empty;
                            while (list.Length > 0)
                            {
                                ValueTextHelper.SplitTopLevelComma(ref list, ref item);
                                item = item.Trim();
                                item = item.Remove(0, 1);
                                int reference;
                                controlPointIndices.Add(int.TryParse(item, out reference) ? reference : -1);
                            }
                            header = header.Remove(0, close + 1);
                            ValueTextHelper.SplitTopLevelComma(ref header, ref field);
                            ValueTextHelper.SplitTopLevelComma(ref header, ref field);
                            ValueTextHelper.SplitTopLevelComma(ref header, ref field);

                            // weights
                            weights = new List<double>();
                            open = weightPart.IndexOf(StringResolver.Lookup(966134208));
                            close = weightPart.IndexOf(StringResolver.Lookup(966134232));
                            list = weightPart.Substring(open + 1, close - open - 1);
                            while (list.Length > 0)
                            {
                                ValueTextHelper.SplitTopLevelComma(ref list, ref item);
                                item = item.Trim();
                                double weight;
                                double.TryParse(item, NumberStyles.Float, CultureInfo.InvariantCulture, out weight);
                                weights.Add(weight);
                            }

                            IsResolved = false;
                            State = ParseState.Links;
                            return;
                        }
                    }
                    else if (text.Contains(compositeMarker))
                    {
                        composite = true;

                        // parent reference
                        string first = string.Empty;
                        // The first top-level field holds the parent reference after the opening
                        // delimiter. Like the other references it loses its first character, and a
                        // failed parse gives index 0.
                        ValueTextHelper.SplitTopLevelComma(ref text, ref first);
                        int open = first.IndexOf(StringResolver.Lookup(966134208));
                        first = first.Remove(0, open + 1);
                        first = first.Trim();
                        first = first.Remove(0, 1);
                        int parsedParent;
                        int.TryParse(first, out parsedParent);
                        parentIndex = parsedParent;

                        // child references
                        open = text.IndexOf(StringResolver.Lookup(966134208));
                        int close = text.IndexOf(StringResolver.Lookup(966134232));
                        childIndices = new List<int>();
                        string list = text.Substring(open + 1, close - open - 1);
                        string item = string.Empty;
                        while (list.Length > 0)
                        {
                            ValueTextHelper.SplitTopLevelComma(ref list, ref item);
                            item = item.Trim();
                            item = item.Remove(0, 1);
                            int reference;
                            childIndices.Add(int.TryParse(item, out reference) ? reference : -1);
                        }

                        IsResolved = false;
                        State = ParseState.Links;
                        return;
                    }
                    break;
                }
            case ParseState.Links:
                {
                    // Rebuilt on every Links call, so a retry starts from an empty list.
                    controlPoints = new List<ControlPoint>();
                    if (controlPointIndices != null)
                    {
                        for (int s = 0; s < controlPointIndices.Count; s++)
                        {
                            // A reference that does not resolve to a ControlPoint is added as
                            // null, which keeps positions aligned with weights.
                            ControlPoint point = (object)ResolveReference(controlPointIndices[s], Records) as ControlPoint;
                            controlPoints.Add(point);
                        }
                        // If this test fails, the state stays Links and the curve stays
                        // unresolved, so a later call tries again. Both parsing branches fill
                        // weights, so it is non-null here.
                        if (controlPoints.Count > 0 && weights.Count == controlPoints.Count)
                        {
                            IsResolved = true;
                            State = ParseState.Done;
                            return;
                        }
                    }
                    else
                    {
                        // The composite path reaches Done once the parent resolves to non-null and
                        // at least one child has been visited. With an empty child list the state
                        // stays Links.
                        parent = ResolveReference(parentIndex, Records);
                        children = new List<Element2>();
                        for (int t = 0; t < childIndices.Count; t++)
                        {
                            children.Add(ResolveReference(childIndices[t], Records));
                            if (parent != null && children != null)
                            {
                                IsResolved = true;
                                State = ParseState.Done;
                            }
                        }
                        return;
                    }
                    break;
                }
            case ParseState.Done:
                {
                    // Later calls on a finished curve only set IsResolved back to true.
                    IsResolved = true;
                    break;
                }
            default:
                return;
        }
    }

    #region [  Private methods  ]

    /// <summary>
    /// calculates knot multiplicity and the distinct knot values
    /// </summary>
    private void SetKnots(List<double> knot)
    {
        // GroupKnots fills entries with one value and multiplicity each, which are split into the
        // two parallel lists that ExpandedValues reads back.
        List<KnotEntry> entries = new List<KnotEntry>();
        GroupKnots(knot, ref entries);
        List<int> knotCount = new List<int>();
        List<double> knotValues = new List<double>();
        foreach (KnotEntry entry in entries)
        {
            knotValues.Add(entry.Value);
            knotCount.Add(entry.Multiplicity);
        }
        knots = knotValues;
        knotMultiplicities = knotCount;
    }

    internal int Save()
    {
        // Returns the id from ModelExporter.BeginRecord. Composite curves write parent and child
        // ids; B-spline curves write degree, point ids, fixed fields, knots and weights;
        // standalone curves write the same without knots.
        string degreeText = Convert.ToString(degree);
        string pointIds = string.Empty;
        // Point ids are gathered before the curve's own BeginRecord call.
        AppendPointIds(ref pointIds);
        string flags = StringResolver.Lookup(966207301);
        string first = StringResolver.Lookup(966188646);
        string second = StringResolver.Lookup(966188646);
        string record = string.Empty;
        int id = ModelExporter.BeginRecord(StringResolver.Lookup(966207273), ref record);
        string body = string.Empty;

        if (!IsStandalone())
        {
            if (composite)
            {
                // A parent that is not a ParsedDimension is written as -1, and children that are
                // not ParsedReference are left out, so the written list can be shorter than
                // children.
                int parentId = -1;
                ParsedDimension dimension = (object)parent as ParsedDimension;
                if (dimension != null)
                {
                    parentId = dimension.Write();
                }

                List<int> childIds = new List<int>();
                foreach (Element2 child in children)
                {
                    ParsedReference reference = (object)child as ParsedReference;
                    if (reference != null)
                    {
                        childIds.Add(reference.LogIndexResolution());
                    }
                }

                string childList = string.Empty;
                ValueTextHelper.AppendPrefixedIntList(childIds, ref childList);
                string links = string.Format(StringResolver.Lookup(966207280), parentId, childList);
                body += StringResolver.Lookup(966207260) + links;
            }
            else
            {
                string weightList = string.Empty;
                AppendWeights(ref weightList);
                string knotList = string.Empty;
                AppendKnots(ref knotList);
                body = string.Format(StringResolver.Lookup(966207137), new object[] { degreeText, pointIds, flags, first, second, knotList, weightList });
            }
        }
        else
        {
            string weightList = string.Empty;
            AppendWeights(ref weightList);
            body = string.Format(StringResolver.Lookup(966206978), new object[] { degreeText, pointIds, flags, first, second, weightList });
        }

        // DefaultText closes the body, and the whole record is written as one line.
        body += ValueTextHelper.DefaultText;
        record += body;
        StreamWriter output = ModelExporter.GetOutput();
        output.WriteLine(record);

        // Color records follow the curve line: a color report, then a link tying its id to this
        // curve's id, then a record pointing to that link with -1 as its second value.
        if (HasColor)
        {
            int colorId = ReportWriter3.WriteColorReport(ColorValues);
            int linkId = WriteColorLink(ref colorId, ref id);
            string colorRecord = string.Empty;
            ModelExporter.BeginRecord(StringResolver.Lookup(966205802), ref colorRecord);
            colorRecord += string.Format(StringResolver.Lookup(966205739), linkId, -1);
            colorRecord += ValueTextHelper.DefaultText;
            output.WriteLine(colorRecord);
        }

        return id;
    }

    /// <summary>
    /// Returns 0 without writing when the exporter has no output; otherwise returns the new link
    /// record's id.
    /// </summary>
    private int WriteColorLink(ref int colorId, ref int itemId)
    {
        StreamWriter output = ModelExporter.GetOutput();
        if (output == null)
        {
            return 0;
        }

        string record = string.Empty;
        int id = ModelExporter.BeginRecord(StringResolver.Lookup(966205755), ref record);
        record += string.Format(StringResolver.Lookup(966205697), colorId, itemId);
        record += ValueTextHelper.DefaultText;
        output.WriteLine(record);
        return id;
    }

    private void AppendPointIds(ref string text)
    {
        List<int> ids = new List<int>();
        for (int i = 0; i < controlPoints.Count; i++)
        {
            // Each control point's coordinates go through ControlPoint.WriteCoordinates, and the
            // returned ids form the prefixed list in point order.
            ids.Add(ControlPoint.WriteCoordinates(controlPoints[i].GetCoordinates()));
        }

        string list = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(ids, ref list);
        text = text + list;
    }

    private void AppendKnots(ref string text)
    {
        List<KnotEntry> entries = new List<KnotEntry>();
        // Expands and regroups the knots instead of writing the stored lists directly. A value
        // with multiplicity 0 never appears in ExpandedValues, so it is not written. Counts come
        // first, then a separator, the values, and a closing string.
        GroupKnots(ExpandedValues(), ref entries);
        List<int> knotCount = new List<int>();
        List<double> knotValues = new List<double>();
        foreach (KnotEntry entry in entries)
        {
            knotValues.Add(entry.Value);
            knotCount.Add(entry.Multiplicity);
        }

        string counts = string.Empty;
        ValueTextHelper.AppendIntList(knotCount, ref counts);
        text = text + counts;

        string values = string.Empty;
        ValueTextHelper.AppendDoubleList(knotValues, ref values);
        text = text + StringResolver.Lookup(966162395) + values;
        text = text + StringResolver.Lookup(966205715);
    }

    private void AppendWeights(ref string text)
    {
        List<double> values = new List<double>();
        foreach (double weight in weights)
        {
            values.Add(weight);
        }

        string list = string.Empty;
        ValueTextHelper.AppendDoubleList(values, ref list);
        text = text + list;
    }

    private void ReadWeights(List<HomogeneousPoint> controls)
    {
        weights = new List<double>();
        for (int i = 0; i < controls.Count; i++)
        {
            // Index 3 is the fourth homogeneous coordinate of each point. The list is rebuilt from
            // scratch on each call.
            weights.Add(controls[i].GetCoordinates()[3]);
        }
    }

    #endregion

    #endregion
}
