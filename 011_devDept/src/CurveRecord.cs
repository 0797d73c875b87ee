/*
 * Turns one curve record's text into element numbers, knot data and weights, then resolves those
 * numbers to point or reference elements. Reset moves Kind from Unparsed to Parsed to Resolved, at
 * most one step per call, so a record whose parts are missing stays Parsed and is retried on a
 * later pass. The text stage recognises three layouts: one with a knot section, one keyed by the
 * alternate marker with no knots, and a reference form holding only element numbers. The public
 * constructor fills the same fields from in-memory control points, and WriteRecord turns them into
 * exporter lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal sealed partial class CurveRecord : Element2
{
    /// <summary>
    /// Set by the knot and alternate branches of Reset; the reference branch leaves it unchanged.
    /// </summary>
    private StateKind stateKind;
    private string label;

    /// <summary>
    /// Search markers used by Reset; SelectMarkers swaps all six for the alternate set, which has
    /// to happen before the first IndexOf or Contains call on the text.
    /// </summary>
    private string startMarker = StringResources.GetString(923168534);
    private string referenceMarker = StringResources.GetString(923169928);
    private string knotsMarker = StringResources.GetString(923171421);
    private string weightsMarker = StringResources.GetString(923168513);
    private string endMarker = StringResources.GetString(923168483);
    private string alternateMarker = StringResources.GetString(923170003);

    /// <summary>
    /// Count token read ahead of the point list; -1 in the text constructor until parsed, and
    /// written first into the record body by WriteRecord.
    /// </summary>
    private int declaredCount;
    /// <summary>
    /// Distinct knot values, paired by index with knotMultiplicities; ExpandKnots repeats each
    /// value by its multiplicity.
    /// </summary>
    private List<double> knotValues;
    private List<CartesianPointData> points;
    internal List<double> weights;
    /// <summary>
    /// Element numbers of the control points in list order, -1 where a number did not parse; a null
    /// list makes the Parsed stage take the reference path.
    /// </summary>
    private List<int> pointIndices;
    private List<int> knotMultiplicities;
    private string knotSuffix;
    /// <summary>
    /// isAlternateForm and isReferenceForm choose the body layout in WriteRecord; the text stage
    /// sets at most one of them.
    /// </summary>
    private bool isAlternateForm;
    private bool isReferenceForm;
    /// <summary>
    /// Reference form: referenceIndex and referenceIndices hold element numbers, referenceItem and
    /// referenceItems the elements found for them.
    /// </summary>
    internal int referenceIndex;
    internal Element2 referenceItem;
    internal List<int> referenceIndices;
    internal List<Element2> referenceItems;

    internal CurveRecord() { }

    /// <summary>
    /// Builds the curve from homogeneous control points: each becomes a CartesianPointData of its
    /// coordinates, the fourth coordinate supplies its weight, and the full knot sequence is
    /// compressed into value and multiplicity lists.
    /// </summary>
    public CurveRecord(int count, List<double> knots, List<HomogeneousPoint> controlPoints)
    {
        this.declaredCount = count;
        this.points = new List<CartesianPointData>();
        foreach (HomogeneousPoint controlPoint in controlPoints)
        {
            this.points.Add(new CartesianPointData(controlPoint.GetCoordinates()));
            this.SetWeights(controlPoints);
        }
        this.SetKnots(knots);
    }

    /// <summary>
    /// Clears every parse output to -1, null or false before the first Reset, so a text stage that
    /// never reaches a point list leaves pointIndices null and the Parsed stage then takes the
    /// reference path.
    /// </summary>
    internal CurveRecord(int id, string text, Dictionary<int, Element2> elements, ref int position, bool useAlternateMarkers)
        : base(id, StringResources.GetString(923171958), text, elements, ref position, useAlternateMarkers)
    {
        this.declaredCount = -1;
        this.pointIndices = null;
        this.knotMultiplicities = null;
        this.knotValues = null;
        this.points = null;
        this.weights = null;
        this.isAlternateForm = false;
        this.isReferenceForm = false;
        this.Reset(elements, useAlternateMarkers);
    }

    internal StateKind GetStateKind()
    {
        return this.stateKind;
    }

    internal void SetStateKind(StateKind kind)
    {
        this.stateKind = kind;
    }

    public bool IsAlternateForm()
    {
        return this.isAlternateForm;
    }

    public string GetLabel()
    {
        return this.label;
    }

    public void SetLabel(string value)
    {
        this.label = value;
    }

    internal List<CartesianPointData> GetPoints()
    {
        return this.points;
    }

    /// <summary>
    /// Rebuilds the full knot sequence; for example values 0 and 1 with multiplicities 3 and 3 give
    /// 0, 0, 0, 1, 1, 1. A multiplicity of zero or less adds nothing, and both lists must be set,
    /// with at least as many multiplicities as values.
    /// </summary>
    internal List<double> ExpandKnots()
    {
        List<double> list = new List<double>();
        for (int i = 0; i < this.knotValues.Count; i = (i + 1))
        {
            double knot = this.knotValues[i];
            int multiplicity = this.knotMultiplicities[i];
            int repeat = 1;
            while (repeat <= multiplicity)
            {
                list.Add(knot);
                repeat = (repeat + 1);
            }
        }
        return list;
    }

    internal int GetDeclaredCount()
    {
        return this.declaredCount;
    }

    /// <summary>
    /// Replaces markers only when asked; otherwise the defaults from the field initialisers stay in
    /// force.
    /// </summary>
    private void SelectMarkers(bool useAlternateMarkers)
    {
        if (useAlternateMarkers)
        {
            this.startMarker = StringResources.GetString(923168457);
            this.referenceMarker = StringResources.GetString(923168445);
            this.knotsMarker = StringResources.GetString(923168432);
            this.weightsMarker = StringResources.GetString(923168420);
            this.endMarker = StringResources.GetString(923168409);
            this.alternateMarker = StringResources.GetString(923168396);
        }
    }

    /// <summary>
    /// Clears Visited first, so Visited ends true only when the record already is or just becomes
    /// Resolved.
    /// </summary>
    internal override void Reset(Dictionary<int, Element2> elements, bool useAlternateMarkers)
    {
        this.Visited = false;
        switch (this.Kind)
        {
            case ParseState2.Unparsed:
                this.SelectMarkers(useAlternateMarkers);
                string text = this.Text;
                string marker = this.startMarker;
                // Cuts everything up to and including the start marker; without it the text is cut
                // to begin at the reference marker, which is kept so the reference-form test below
                // still finds it.
                int index = text.IndexOf(marker);
                if (index != -1)
                {
                    text = text.Remove(0, index);
                    text = text.Remove(0, marker.Length);
                }
                else
                {
                    marker = this.referenceMarker;
                    index = text.IndexOf(marker);
                    text = text.Remove(0, index);
                }
                marker = this.knotsMarker;
                // Knot layout, which needs the knots marker after position 0; otherwise no branch
                // sets Kind, so the record stays Unparsed with its StateKind already WithKnots.
                if (text.Contains(marker))
                {
                    this.SetStateKind(StateKind.WithKnots);
                    index = text.IndexOf(marker);
                    if (index > 0)
                    {
                        // controlPart is the text before the knots marker, knotPart runs to the
                        // next separator marker, and weightPart lies after the weights marker, up
                        // to the end marker or to the end of text when there is none.
                        string controlPart = text.Substring(0, index);
                        text = text.Remove(0, index + marker.Length);
                        marker = StringResources.GetString(923168383);
                        index = text.IndexOf(marker);
                        string knotPart = text.Substring(0, index);
                        marker = this.weightsMarker;
                        index = text.IndexOf(marker);
                        text = text.Remove(0, index + marker.Length);
                        index = text.IndexOf(this.endMarker);
                        string weightPart = ((index == -1) ? text : text.Substring(0, index));
                        controlPart = StepValueHelper.StripOuterParentheses(controlPart);
                        knotPart = StepValueHelper.StripOuterParentheses(knotPart);
                        weightPart = StepValueHelper.StripOuterParentheses(weightPart);
                        string token = string.Empty;
                        // The first token is the declared count; if it does not parse,
                        // int.TryParse leaves 0.
                        StepValueHelper.SplitTopLevelComma(ref controlPart, ref token);
                        int number;
                        int.TryParse(token, out number);
                        this.declaredCount = number;
                        // The first delimited list holds the point numbers; Substring(open + 1,
                        // close - open - 1) takes only what lies between the delimiters, e.g. open
                        // 3 and close 10 give the six characters at 4 through 9.
                        int open = controlPart.IndexOf(StringResources.GetString(923163388));
                        int close = controlPart.IndexOf(StringResources.GetString(923163380));
                        this.pointIndices = new List<int>();
                        string listText = controlPart.Substring(open + 1, close - open - 1);
                        string item = string.Empty;
                        // Each pass must shorten listText through SplitTopLevelComma, since the
                        // loop ends only once it is empty.
                        while (listText.Length > 0)
                        {
                            StepValueHelper.SplitTopLevelComma(ref listText, ref item);
                            item = item.Trim();
                            // Drops each item's leading character before parsing; an item that
                            // does not parse is stored as -1.
                            item = item.Remove(0, 1);
                            int reference;
                            this.pointIndices.Add((!int.TryParse(item, out reference)) ? (-1) : reference);
                        }
                        // Skips past the point list and consumes three more tokens, whose values
                        // are discarded.
                        controlPart = controlPart.Remove(0, close + 1);
                        StepValueHelper.SplitTopLevelComma(ref controlPart, ref token);
                        StepValueHelper.SplitTopLevelComma(ref controlPart, ref token);
                        StepValueHelper.SplitTopLevelComma(ref controlPart, ref token);
                        // Multiplicities come from the first list in knotPart; an unparsable entry
                        // becomes 0 and so contributes nothing in ExpandKnots.
                        this.knotMultiplicities = new List<int>();
                        open = knotPart.IndexOf(StringResources.GetString(923163388));
                        close = knotPart.IndexOf(StringResources.GetString(923163380));
                        listText = knotPart.Substring(open + 1, close - open - 1);
                        while (listText.Length > 0)
                        {
                            StepValueHelper.SplitTopLevelComma(ref listText, ref item);
                            item = item.Trim();
                            int multiplicity;
                            int.TryParse(item, out multiplicity);
                            this.knotMultiplicities.Add(multiplicity);
                        }
                        // Removing through the first closing delimiter makes the next IndexOf pair
                        // find the second list, the knot values.
                        knotPart = knotPart.Remove(0, close + 1);
                        this.knotValues = new List<double>();
                        open = knotPart.IndexOf(StringResources.GetString(923163388));
                        close = knotPart.IndexOf(StringResources.GetString(923163380));
                        listText = knotPart.Substring(open + 1, close - open - 1);
                        while (listText.Length > 0)
                        {
                            StepValueHelper.SplitTopLevelComma(ref listText, ref item);
                            item = item.Trim();
                            double knot = devDept.Geometry.Utility.DoubleParse(item);
                            this.knotValues.Add(knot);
                        }
                        knotPart = knotPart.Remove(0, close + 1);
                        number = knotPart.IndexOf(StringResources.GetString(923163917));
                        token = knotPart.Substring(number);
                        this.knotSuffix = token;
                        // Weights here go through Utility.DoubleParse, while the alternate layout
                        // uses invariant-culture double.TryParse, which stores 0 for an entry that
                        // does not parse.
                        this.weights = new List<double>();
                        open = weightPart.IndexOf(StringResources.GetString(923163388));
                        close = weightPart.IndexOf(StringResources.GetString(923163380));
                        listText = weightPart.Substring(open + 1, close - open - 1);
                        while (listText.Length > 0)
                        {
                            StepValueHelper.SplitTopLevelComma(ref listText, ref item);
                            item = item.Trim();
                            double weight = devDept.Geometry.Utility.DoubleParse(item);
                            this.weights.Add(weight);
                        }
                        // Stops at Parsed: points are looked up on the next Reset, when the
                        // elements they name may exist.
                        this.Visited = false;
                        this.Kind = ParseState2.Parsed;
                        break;
                    }
                }
                else if (text.Contains(this.alternateMarker))
                {
                    // Alternate layout: like the knot layout with no knot lists. The text before
                    // the separator marker is the control part, and that marker must lie after
                    // position 0, or the record stays Unparsed.
                    this.isAlternateForm = true;
                    this.SetStateKind(StateKind.Alternate);
                    marker = StringResources.GetString(923168383);
                    index = text.IndexOf(marker);
                    if (index > 0)
                    {
                        string controlPart = text.Substring(0, index);
                        text = text.Remove(0, index + marker.Length);
                        marker = this.alternateMarker;
                        index = text.IndexOf(marker);
                        text.Substring(0, index);
                        marker = this.weightsMarker;
                        index = text.IndexOf(marker);
                        text.Substring(0, index);
                        text = text.Remove(0, index + marker.Length);
                        index = text.IndexOf(this.endMarker);
                        string weightPart = ((index == -1) ? text : text.Substring(0, index));
                        controlPart = StepValueHelper.StripOuterParentheses(controlPart);
                        weightPart = StepValueHelper.StripOuterParentheses(weightPart);
                        string token = string.Empty;
                        StepValueHelper.SplitTopLevelComma(ref controlPart, ref token);
                        int number;
                        int.TryParse(token, out number);
                        this.declaredCount = number;
                        int open = controlPart.IndexOf(StringResources.GetString(923163388));
                        int close = controlPart.IndexOf(StringResources.GetString(923163380));
                        this.pointIndices = new List<int>();
                        string listText = controlPart.Substring(open + 1, close - open - 1);
                        string item = string.Empty;
                        while (listText.Length > 0)
                        {
                            StepValueHelper.SplitTopLevelComma(ref listText, ref item);
                            item = item.Trim();
                            item = item.Remove(0, 1);
                            int reference;
                            this.pointIndices.Add((!int.TryParse(item, out reference)) ? (-1) : reference);
                        }
                        controlPart = controlPart.Remove(0, close + 1);
                        StepValueHelper.SplitTopLevelComma(ref controlPart, ref token);
                        StepValueHelper.SplitTopLevelComma(ref controlPart, ref token);
                        StepValueHelper.SplitTopLevelComma(ref controlPart, ref token);
                        this.weights = new List<double>();
                        open = weightPart.IndexOf(StringResources.GetString(923163388));
                        close = weightPart.IndexOf(StringResources.GetString(923163380));
                        listText = weightPart.Substring(open + 1, close - open - 1);
                        while (listText.Length > 0)
                        {
                            StepValueHelper.SplitTopLevelComma(ref listText, ref item);
                            item = item.Trim();
                            double.TryParse(item, NumberStyles.Float, CultureInfo.InvariantCulture, out var weight);
                            this.weights.Add(weight);
                        }
                        this.Visited = false;
                        this.Kind = ParseState2.Parsed;
                        break;
                    }
                }
                else if (text.Contains(this.referenceMarker))
                {
                    // Reference layout: the first token, past its opening delimiter and its
                    // leading character, gives referenceIndex; the first delimited list in the
                    // remaining text gives referenceIndices, with -1 for entries that do not
                    // parse.
                    this.isReferenceForm = true;
                    string head = string.Empty;
                    StepValueHelper.SplitTopLevelComma(ref text, ref head);
                    int open = head.IndexOf(StringResources.GetString(923163388));
                    head = head.Remove(0, open + 1);
                    head = head.Trim();
                    head = head.Remove(0, 1);
                    int number;
                    int.TryParse(head, out number);
                    this.referenceIndex = number;
                    open = text.IndexOf(StringResources.GetString(923163388));
                    int close = text.IndexOf(StringResources.GetString(923163380));
                    this.referenceIndices = new List<int>();
                    string listText = text.Substring(open + 1, close - open - 1);
                    string item = string.Empty;
                    int reference = -1;
                    while (listText.Length > 0)
                    {
                        StepValueHelper.SplitTopLevelComma(ref listText, ref item);
                        item = item.Trim();
                        item = item.Remove(0, 1);
                        int value;
                        if (int.TryParse(item, out reference))
                        {
                            value = reference;
                        }
                        else
                        {
                            value = -1;
                        }
                        this.referenceIndices.Add(value);
                    }
                    this.Visited = false;
                    this.Kind = ParseState2.Parsed;
                    break;
                }
                break;
            case ParseState2.Parsed:
                {
                    // points is rebuilt on every Parsed pass, so an earlier unresolved pass leaves
                    // nothing behind; a Find result of another type becomes null through the as
                    // cast.
                    this.points = new List<CartesianPointData>();
                    if (this.pointIndices != null)
                    {
                        for (int i = 0; i < this.pointIndices.Count; i = (i + 1))
                        {
                            int pointIndex = this.pointIndices[i];
                            CartesianPointData point = Element2.Find(pointIndex, elements) as CartesianPointData;
                            this.points.Add(point);
                        }
                        // The record resolves only when every point slot is found and has a matching
                        // weight; otherwise it stays parsed and is tried again on a later pass.
                        if (this.points.Count > 0 && this.weights.Count == this.points.Count && !this.points.Contains(null))
                        {
                            this.Visited = true;
                            this.Kind = ParseState2.Resolved;
                            break;
                        }
                    }
                    else
                    {
                        // Reference path: the record resolves once referenceItem is found and
                        // referenceIndices has at least one entry; the looked-up items are stored
                        // as found, null included.
                        this.referenceItem = Element2.Find(this.referenceIndex, elements);
                        this.referenceItems = new List<Element2>();
                        for (int j = 0; j < this.referenceIndices.Count; j = (j + 1))
                        {
                            int elementIndex = this.referenceIndices[j];
                            Element2 element = Element2.Find(elementIndex, elements);
                            this.referenceItems.Add(element);
                            if (this.referenceItem != null && this.referenceItems != null)
                            {
                                this.Visited = true;
                                this.Kind = ParseState2.Resolved;
                            }
                        }
                    }
                    break;
                }
            case ParseState2.Resolved:
                // A resolved record only reports itself visited; nothing is parsed or looked up
                // again.
                this.Visited = true;
                break;
        }
    }

    /// <summary>
    /// Compresses a full knot sequence through BuildRuns: each run's Weight becomes a distinct knot
    /// value and its Order the multiplicity, the pairing that ExpandKnots reverses.
    /// </summary>
    private void SetKnots(List<double> knots)
    {
        List<WeightedValue> knotRuns = new List<WeightedValue>();
        this.BuildRuns(knots, ref knotRuns);
        List<int> multiplicities = new List<int>();
        List<double> distinctKnots = new List<double>();
        foreach (WeightedValue current in knotRuns)
        {
            distinctKnots.Add(current.Weight);
            multiplicities.Add(current.Order);
        }
        this.knotValues = distinctKnots;
        this.knotMultiplicities = multiplicities;
    }

    private void ApplyWeights()
    {
        int count = this.points.Count;
        int count2 = this.weights.Count;
        if (count != count2)
        {
            return;
        }
        for (int i = 0; i < count; i = (i + 1))
        {
            CartesianPointData point = this.points[i];
            double weight = this.weights[i];
            point.GetPoint()[0] = point.GetPoint()[0] * weight;
            point.GetPoint()[1] = point.GetPoint()[1] * weight;
            point.GetPoint()[2] = point.GetPoint()[2] * weight;
        }
    }

    /// <summary>
    /// Writes the points first, so their entity ids exist for the reference list. It then reserves
    /// this record's id, builds one of three body layouts and writes the line, and returns that id
    /// to the caller.
    /// </summary>
    internal int WriteRecord(StepExporter exporter)
    {
        string countText = System.Convert.ToString(this.declaredCount);
        string pointRefs = string.Empty;
        this.AppendPointReferences(ref pointRefs, exporter);
        string str = StringResources.GetString(923168371);
        string text3 = string.Empty;
        text3 = StringResources.GetString(923168351);
        string text4 = string.Empty;
        text4 = StringResources.GetString(923168351);
        string recordLine = string.Empty;
        int id = exporter.WriteEntity(StringResources.GetString(923168341), ref recordLine);
        string recordBody = string.Empty;
        // The alternate form writes count, point references, three fixed fields and weights; the
        // reference form writes a dimension and link ids; the remaining form adds the knot data to
        // the alternate fields.
        if (!this.IsAlternateForm())
        {
            if (this.isReferenceForm)
            {
                // value stays -1 when referenceItem is not an ArrayCell, and items that are not
                // ReportingLink are left out of the link ids.
                int value = -1;
                string referenceBody = string.Empty;
                ArrayCell cell = this.referenceItem as ArrayCell;
                if (cell != null)
                {
                    value = cell.WriteDimension(exporter);
                }
                List<int> linkIds = new List<int>();
                foreach (Element2 current in this.referenceItems)
                {
                    ReportingLink link = current as ReportingLink;
                    int linkId = 0;
                    if (link != null)
                    {
                        linkId = link.WriteCountReport(exporter);
                        linkIds.Add(linkId);
                    }
                }
                string linkRefs = string.Empty;
                StepValueHelper.AppendEntityReferences(linkIds, ref linkRefs);
                string referencePart = string.Format(StringResources.GetString(923168318), value, linkRefs);
                referenceBody += StringResources.GetString(923168290) + referencePart;
                recordBody += referenceBody;
            }
            else
            {
                string propStr = string.Empty;
                this.AppendWeights(ref propStr);
                string propStr2 = string.Empty;
                this.AppendKnotData(ref propStr2);
                recordBody = string.Format(StringResources.GetString(923168205), new object[]
                {
                    countText,
                    pointRefs,
                    str,
                    text3,
                    text4,
                    propStr2,
                    propStr
                });
            }
        }
        else
        {
            string propStr3 = string.Empty;
            this.AppendWeights(ref propStr3);
            recordBody = string.Format(StringResources.GetString(923168044), new object[]
            {
                countText,
                pointRefs,
                str,
                text3,
                text4,
                propStr3
            });
        }
        // Every layout gets the same closing string here before the line is written.
        recordBody += StringResources.GetString(923167892);
        recordLine += recordBody;
        System.IO.StreamWriter streamWriter = exporter.GetWriter();
        streamWriter.WriteLine(recordLine);
        // Loaded records also get a summary report, an association entity joining it to this
        // record's id, and one more entity pointing at that association with -1 as its second
        // value.
        if (this.IsLoaded)
        {
            int callerLevelNum = ValueReader.WriteSummaryReport(this.Coordinates, exporter);
            int associationId = this.WriteAssociation(ref callerLevelNum, ref id, exporter);
            string associationLine = string.Empty;
            string associationBody = string.Empty;
            exporter.WriteEntity(StringResources.GetString(923167883), ref associationLine);
            associationBody = string.Format(StringResources.GetString(923167818), associationId, -1);
            associationLine += associationBody;
            associationLine += StringResources.GetString(923167892);
            streamWriter.WriteLine(associationLine);
        }
        return id;
    }

    /// <summary>
    /// Writes a line pairing the two ids and returns its new id, or returns 0 without writing when
    /// the exporter has no writer; the ref arguments are only read.
    /// </summary>
    private int WriteAssociation(ref int first, ref int second, StepExporter exporter)
    {
        System.IO.StreamWriter streamWriter = exporter.GetWriter();
        if (streamWriter == null)
        {
            return 0;
        }
        string body = string.Empty;
        string line = string.Empty;
        int id = exporter.WriteEntity(StringResources.GetString(923167802), ref line);
        body = string.Format(StringResources.GetString(923167780), first, second);
        line += body;
        line += StringResources.GetString(923167892);
        streamWriter.WriteLine(line);
        return id;
    }

    /// <summary>
    /// Writes every point as its own entity and collects the ids in points order, so the reference
    /// list follows the control point order.
    /// </summary>
    private void AppendPointReferences(ref string output, StepExporter exporter)
    {
        List<int> pointIds = new List<int>();
        int count = this.points.Count;
        for (int i = 0; i < count; i = (i + 1))
        {
            int id = CartesianPointData.Write(this.points[i].GetPoint(), exporter);
            pointIds.Add(id);
        }
        string pointRefs = string.Empty;
        StepValueHelper.AppendEntityReferences(pointIds, ref pointRefs);
        output += pointRefs;
    }

    /// <summary>
    /// Expands the stored knots and regroups them with BuildRuns, so the written multiplicities and
    /// values come from the same grouping SetKnots uses, whatever the parsed lists looked like.
    /// </summary>
    private void AppendKnotData(ref string output)
    {
        List<WeightedValue> knotRuns = new List<WeightedValue>();
        List<double> propList = this.ExpandKnots();
        this.BuildRuns(propList, ref knotRuns);
        List<int> multiplicities = new List<int>();
        List<double> distinctKnots = new List<double>();
        foreach (WeightedValue current in knotRuns)
        {
            distinctKnots.Add(current.Weight);
            multiplicities.Add(current.Order);
        }
        string multiplicityText = string.Empty;
        StepValueHelper.AppendIntList(multiplicities, ref multiplicityText);
        output += multiplicityText;
        string knotText = string.Empty;
        StepValueHelper.AppendDoubleList(distinctKnots, ref knotText);
        output = output + StringResources.GetString(923167762) + knotText;
        output += StringResources.GetString(923167754);
    }

    /// <summary>
    /// Copies the weights into a new list in stored order and appends their formatted text.
    /// </summary>
    private void AppendWeights(ref string output)
    {
        List<double> weightValues = new List<double>();
        int count = this.weights.Count;
        foreach (double current in this.weights)
        {
            weightValues.Add(current);
        }
        string weightText = string.Empty;
        StepValueHelper.AppendDoubleList(weightValues, ref weightText);
        output += weightText;
    }

    /// <summary>
    /// Takes the fourth coordinate, index 3, of each control point as its weight, so every point
    /// needs at least four coordinates; the list is rebuilt from scratch on each call.
    /// </summary>
    private void SetWeights(List<HomogeneousPoint> controlPoints)
    {
        this.weights = new List<double>();
        for (int i = 0; i < controlPoints.Count; i = (i + 1))
        {
            double weight = controlPoints[i].GetCoordinates()[3];
            this.weights.Add(weight);
        }
    }
}
