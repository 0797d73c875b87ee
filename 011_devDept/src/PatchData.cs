/*
 * Holds a rational surface as U and V degrees, a grid of control points, per-point weights and
 * knot data. It is built either by parsing an entity's text or directly from degrees, expanded
 * knots and points. Parsing moves through stages across Reset calls: the first call reads ids,
 * counts, knots and weights from the text, and a later call turns the control point ids into point
 * objects from the element dictionary. Expanded knots are built lazily from distinct knots and
 * their multiplicities. WriteSurface writes each control point as its own entity, then one line
 * for the surface holding the point ids, knot data and weights.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Rational B-spline surface entity read from and written to STEP text.
/// </summary>
internal sealed class PatchData : Element2
{
    #region Private fields

    /// <summary>
    /// Row-by-row integer ids read from the text. Reset's Parsed stage turns them into
    /// control_points.
    /// </summary>
    private List<List<int>> control_point_ids;
    private string surface_form;
    private bool u_closed;
    private bool v_closed;
    private bool self_intersect;
    private List<int> multiplicities_u;
    private List<int> multiplicities_v;
    /// <summary>
    /// Each knot repeated as many times as its multiplicity. These stay null until requested or
    /// supplied.
    /// </summary>
    private List<double> expanded_knots_u;
    private List<double> expanded_knots_v;
    private List<double> knots_u;
    private List<double> knots_v;
    private string knot_spec;
    private List<List<double>> weights;
    private List<List<CartesianPointData>> control_points;
    /// <summary>
    /// Set when the knots marker is missing from the parsed text. It selects the write format
    /// without knot data.
    /// </summary>
    private bool is_unweighted;
    /// <summary>
    /// Default markers. SelectMarkers replaces all six when alternate markers are requested.
    /// </summary>
    private string surface_marker = StringResources.GetString(923167733);
    private string knots_marker = StringResources.GetString(923171389);
    private string representation_marker = StringResources.GetString(923167710);
    private string rational_marker = StringResources.GetString(923167674);
    private string item_marker = StringResources.GetString(923168483);
    private string alternate_marker = StringResources.GetString(923169977);
    private int degree_u = -1;
    private int degree_v = -1;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance from the entity text.
    /// </summary>
    internal PatchData(int id, string text, Dictionary<int, Element2> elements, ref int counter, bool alternateMarkers)
        : base(id, StringResources.GetString(923171938), text, elements, ref counter, alternateMarkers)
    {
        degree_u = -1;
        degree_v = -1;
        control_point_ids = null;
        multiplicities_u = null;
        multiplicities_v = null;
        expanded_knots_u = null;
        expanded_knots_v = null;
        control_points = null;
        weights = null;
        is_unweighted = false;
        // Each Reset advances one stage, so this call only parses the text. Resolving control
        // points needs another Reset once the referenced elements are in the dictionary.
        Reset(elements, alternateMarkers);
    }

    /// <summary>
    /// Initializes a new instance from degrees, knots and weighted control points.
    /// </summary>
    internal PatchData(int degreeU, int degreeV, List<double> expandedKnotsU, List<double> expandedKnotsV, List<List<CartesianPointData>> points)
    {
        // Distinct knots and multiplicities are left unset, so the expanded lists given here are
        // returned as they are.
        SetDegreeU(degreeU);
        SetDegreeV(degreeV);
        expanded_knots_u = expandedKnotsU;
        expanded_knots_v = expandedKnotsV;
        LoadControlPoints(points);
        is_unweighted = false;
    }

    #endregion

    #region Public methods

    internal List<double> GetExpandedKnotsU()
    {
        if (expanded_knots_u == null)
        {
            // The lazy build needs both distinct knots and multiplicities.
            expanded_knots_u = ExpandKnots(knots_u, multiplicities_u);
        }
        return expanded_knots_u;
    }

    internal void SetExpandedKnotsU(List<double> knots)
    {
        expanded_knots_u = knots;
    }

    internal List<double> GetExpandedKnotsV()
    {
        if (expanded_knots_v == null)
        {
            expanded_knots_v = ExpandKnots(knots_v, multiplicities_v);
        }
        return expanded_knots_v;
    }

    internal void SetExpandedKnotsV(List<double> knots)
    {
        expanded_knots_v = knots;
    }

    internal int GetDegreeU()
    {
        return degree_u;
    }

    internal void SetDegreeU(int degree)
    {
        degree_u = degree;
    }

    internal int GetDegreeV()
    {
        return degree_v;
    }

    internal void SetDegreeV(int degree)
    {
        degree_v = degree;
    }

    internal List<List<CartesianPointData>> GetControlPoints()
    {
        return control_points;
    }

    internal void SetControlPoints(List<List<CartesianPointData>> points)
    {
        control_points = points;
    }

    internal List<List<double>> GetWeights()
    {
        return weights;
    }

    internal bool IsUnweighted()
    {
        return is_unweighted;
    }

    internal override void Reset(Dictionary<int, Element2> elements, bool alternateMarkers)
    {
        Visited = false;
        switch (Kind)
        {
            case ParseState2.Unparsed:
                ParseText(alternateMarkers);
                // Visited stays false after plain parsing; it turns true only once the points are
                // resolved.
                Visited = false;
                Kind = ParseState2.Parsed;
                return;

            case ParseState2.Parsed:
                control_points = new List<List<CartesianPointData>>();
                foreach (List<int> row_ids in control_point_ids)
                {
                    List<CartesianPointData> row = new List<CartesianPointData>();
                    foreach (int id in row_ids)
                    {
                        // An id whose element is not a CartesianPointData leaves a null entry,
                        // because of the as cast.
                        row.Add(Find(id, elements) as CartesianPointData);
                    }
                    control_points.Add(row);
                }
                // An empty grid keeps the Parsed state, so every later Reset tries resolving
                // again.
                if (control_points.Count > 0)
                {
                    Visited = true;
                    Kind = ParseState2.Resolved;
                }
                return;

            case ParseState2.Resolved:
                Visited = true;
                return;

            default:
                return;
        }
    }

    /// <summary>
    /// Writes the surface entity and returns its id.
    /// </summary>
    internal int WriteSurface(StepExporter exporter)
    {
        string degrees = Convert.ToString(degree_u) + StringResources.GetString(923167762) + Convert.ToString(degree_v);

        List<List<int>> point_ids = new List<List<int>>();
        // Needs at least one row. Every row is read with the first row's column count.
        int rows = control_points.Count;
        int columns = control_points[0].Count;
        for (int i = 0; i < rows; i++)
        {
            List<int> row = new List<int>();
            for (int j = 0; j < columns; j++)
            {
                // Each control point is written first as its own entity, and its returned id goes
                // into the surface's point list.
                row.Add(CartesianPointData.Write(control_points[i][j].GetPoint(), exporter));
            }
            point_ids.Add(row);
        }

        string points = string.Empty;
        StepValueHelper.AppendNestedIntLists(point_ids, ref points);

        string form = StringResources.GetString(923168371);
        string flag = StringResources.GetString(923168351);
        string line = string.Empty;
        string body;
        int entity_id;

        // The first format includes knot data and the second omits it. Both carry the weights.
        if (!is_unweighted)
        {
            string knots = string.Empty;
            AppendKnotData(ref knots);
            string weights_text = string.Empty;
            AppendWeights(ref weights_text);
            // WriteEntity returns the new id and fills line with the start of the entity, which
            // the formatted body then completes.
            entity_id = exporter.WriteEntity(StringResources.GetString(923167552), ref line);
            body = string.Format(StringResources.GetString(923167527), degrees, points, form, flag, flag, flag, knots, weights_text);
        }
        else
        {
            string weights_text = string.Empty;
            AppendWeights(ref weights_text);
            entity_id = exporter.WriteEntity(StringResources.GetString(923167552), ref line);
            body = string.Format(StringResources.GetString(923167352), degrees, points, form, flag, flag, flag, weights_text);
        }

        body += StringResources.GetString(923167892);
        line += body;
        exporter.GetWriter().WriteLine(line);
        return entity_id;
    }

    #endregion

    #region Private methods

    private static List<double> ExpandKnots(List<double> knots, List<int> multiplicities)
    {
        List<double> expanded = new List<double>();
        for (int i = 0; i < knots.Count; i++)
        {
            double knot = knots[i];
            // Multiplicities must be at least as long as knots: knots [0, 1] with multiplicities
            // [3, 3] give [0, 0, 0, 1, 1, 1], and a multiplicity of 0 drops its knot.
            for (int count = multiplicities[i], k = 1; k <= count; k++)
            {
                expanded.Add(knot);
            }
        }
        return expanded;
    }

    private void SelectMarkers(bool alternateMarkers)
    {
        if (alternateMarkers)
        {
            surface_marker = StringResources.GetString(923167642);
            knots_marker = StringResources.GetString(923167630);
            representation_marker = StringResources.GetString(923167618);
            rational_marker = StringResources.GetString(923167605);
            item_marker = StringResources.GetString(923168409);
            alternate_marker = StringResources.GetString(923167594);
        }
    }

    private void ParseText(bool alternateMarkers)
    {
        SelectMarkers(alternateMarkers);

        string text = Text;
        string marker = surface_marker;
        int pos = text.IndexOf(marker);
        // Everything up to and including the surface marker is cut off, so later searches start
        // inside the surface data.
        text = text.Remove(0, pos);
        text = text.Remove(0, marker.Length);

        marker = knots_marker;
        pos = text.IndexOf(marker);

        string surface;
        string weights_text;

        // A knots marker found after at least one character selects the knot-bearing layout.
        // Position 0, like a missing marker, falls to the other branch.
        if (pos > 0)
        {
            surface = text.Substring(0, pos);
            text = text.Remove(0, pos + marker.Length);
            pos = text.IndexOf(representation_marker);
            // The knot section runs to the representation marker, or to the end of the text if
            // that marker is absent.
            string knots = pos == -1 ? text : text.Substring(0, pos);
            pos = text.IndexOf(rational_marker);
            text = text.Remove(0, pos + rational_marker.Length);
            pos = text.IndexOf(item_marker);
            weights_text = pos == -1 ? text : text.Substring(0, pos);

            surface = StepValueHelper.StripOuterParentheses(surface);
            knots = StepValueHelper.StripOuterParentheses(knots);
            weights_text = StepValueHelper.StripOuterParentheses(weights_text);

            ReadSurfaceHeader(ref surface);

            // Each ReadList consumes its list from the front of knots, so the order matters: U
            // counts, V counts, U values, V values, then the knot spec token.
            multiplicities_u = ReadList<int>(ref knots, ParseCount);
            multiplicities_v = ReadList<int>(ref knots, ParseCount);
            knots_u = ReadList<double>(ref knots, ParseDouble);
            knots_v = ReadList<double>(ref knots, ParseDouble);

            string token = string.Empty;
            StepValueHelper.SplitTopLevelComma(ref knots, ref token);
            knot_spec = token;
        }
        else
        {
            marker = alternate_marker;
            pos = text.IndexOf(marker);
            is_unweighted = true;
            surface = text.Substring(0, pos);
            text = text.Remove(0, pos + marker.Length);
            pos = text.IndexOf(rational_marker);
            text = text.Remove(0, pos + rational_marker.Length);
            pos = text.IndexOf(item_marker);
            weights_text = text.Substring(0, pos);

            surface = StepValueHelper.StripOuterParentheses(surface);
            weights_text = StepValueHelper.StripOuterParentheses(weights_text);

            ReadSurfaceHeader(ref surface);

            // This branch reads no knots. Only the U multiplicity list is set, and it is empty.
            multiplicities_u = new List<int>();
        }

        // Weights are parsed from the remaining text in both layouts.
        weights = ReadNestedList<double>(weights_text, ParseDouble, out _);
    }

    private void ReadSurfaceHeader(ref string surface)
    {
        string token = string.Empty;
        StepValueHelper.SplitTopLevelComma(ref surface, ref token);
        // A token that is not an integer leaves degree 0.
        int.TryParse(token, out int value);
        degree_u = value;
        StepValueHelper.SplitTopLevelComma(ref surface, ref token);
        int.TryParse(token, out value);
        degree_v = value;

        // The id grid comes next. end locates its close, and the cut after it leaves the form
        // token and three flags to be read in order.
        control_point_ids = ReadNestedList<int>(surface, ParseId, out int end);
        surface = surface.Remove(0, end + 3);

        StepValueHelper.SplitTopLevelComma(ref surface, ref token);
        surface_form = token;
        u_closed = ReadFlag(ref surface, ref token);
        v_closed = ReadFlag(ref surface, ref token);
        self_intersect = ReadFlag(ref surface, ref token);
    }

    private static bool ReadFlag(ref string text, ref string token)
    {
        StepValueHelper.SplitTopLevelComma(ref text, ref token);
        // A flag is true only when its token equals this resource string exactly.
        return token == StringResources.GetString(923167562);
    }

    private static List<T> ReadList<T>(ref string text, Func<string, T> parseItem)
    {
        // Only the text between the first opening and first closing strings is split on top-level
        // commas. Each trimmed piece is parsed, and an empty span gives an empty list.
        int start = text.IndexOf(StringResources.GetString(923163388));
        int end = text.IndexOf(StringResources.GetString(923163380));
        string items = text.Substring(start + 1, end - start - 1);
        List<T> result = new List<T>();
        string token = string.Empty;
        while (items.Length > 0)
        {
            StepValueHelper.SplitTopLevelComma(ref items, ref token);
            result.Add(parseItem(token.Trim()));
        }
        // The list and two characters from its closing index on are removed, so the next call
        // reads the following list.
        text = text.Remove(0, end + 2);
        return result;
    }

    private static List<List<T>> ReadNestedList<T>(string text, Func<string, T> parseItem, out int end)
    {
        int start = text.IndexOf(StringResources.GetString(923163388));
        // end is set to the first of two possible closing strings; the second is used only when
        // the first is absent. The caller reads it back to skip past the grid.
        end = text.IndexOf(StringResources.GetString(923167581));
        if (end < 0)
        {
            end = text.IndexOf(StringResources.GetString(923167572));
        }

        List<List<T>> result = new List<List<T>>();
        string rest = text.Substring(start + 1, end - start);
        string token = string.Empty;
        while (rest.Length > 0)
        {
            // Each pass takes the next innermost group as one row and then removes text through
            // that group's close.
            int open = rest.IndexOf(StringResources.GetString(923163388));
            int close = rest.IndexOf(StringResources.GetString(923163380));
            List<T> row = new List<T>();
            string items = rest.Substring(open + 1, close - open - 1);
            while (items.Length > 0)
            {
                StepValueHelper.SplitTopLevelComma(ref items, ref token);
                row.Add(parseItem(token.Trim()));
            }
            result.Add(row);
            rest = rest.Remove(0, rest.IndexOf(StringResources.GetString(923163380)) + 1);
        }
        return result;
    }

    private static int ParseId(string token)
    {
        // The leading character is dropped before parsing. A remainder that is not an integer
        // yields -1.
        token = token.Remove(0, 1);
        return int.TryParse(token, out int value) ? value : -1;
    }

    private static int ParseCount(string token)
    {
        // Returns 0 when the token does not parse.
        int.TryParse(token, out int value);
        return value;
    }

    private static double ParseDouble(string token)
    {
        return devDept.Geometry.Utility.DoubleParse(token);
    }

    private void AppendKnotData(ref string text)
    {
        List<WeightedValue> runs_u = new List<WeightedValue>();
        // For each direction, every run's Order goes to the count list and its Weight to the value
        // list. The output is written in the order the parser reads it back: U counts, V counts, U
        // values, V values.
        BuildRuns(GetExpandedKnotsU(), ref runs_u);
        List<int> orders_u = new List<int>();
        List<double> values_u = new List<double>();
        foreach (WeightedValue run in runs_u)
        {
            values_u.Add(run.Weight);
            orders_u.Add(run.Order);
        }
        string part = string.Empty;
        StepValueHelper.AppendIntList(orders_u, ref part);
        part += StringResources.GetString(923167762);
        text += part;

        List<WeightedValue> runs_v = new List<WeightedValue>();
        BuildRuns(GetExpandedKnotsV(), ref runs_v);
        List<int> orders_v = new List<int>();
        List<double> values_v = new List<double>();
        foreach (WeightedValue run in runs_v)
        {
            values_v.Add(run.Weight);
            orders_v.Add(run.Order);
        }
        part = string.Empty;
        StepValueHelper.AppendIntList(orders_v, ref part);
        part += StringResources.GetString(923167762);
        text += part;

        part = string.Empty;
        StepValueHelper.AppendDoubleList(values_u, ref part);
        part += StringResources.GetString(923167762);
        text += part;

        part = string.Empty;
        StepValueHelper.AppendDoubleList(values_v, ref part);
        text += part;
        // A closing string ends the knot block after the V values.
        text += StringResources.GetString(923167754);
    }

    private void LoadControlPoints(List<List<CartesianPointData>> points)
    {
        weights = new List<List<double>>();
        control_points = new List<List<CartesianPointData>>();
        for (int i = 0; i < points.Count; i++)
        {
            List<double> row_weights = new List<double>();
            List<CartesianPointData> row = new List<CartesianPointData>();
            List<CartesianPointData> source = points[i];
            for (int j = 0; j < source.Count; j++)
            {
                row.Add(source[j]);
                // Each weight is taken from the fourth coordinate of its point, and the points are
                // shared, not copied.
                row_weights.Add(source[j].GetPoint()[3]);
            }
            control_points.Add(row);
            // GetWeights returns the weights list created above, so the row is added to that list.
            GetWeights().Add(row_weights);
        }
    }

    private void AppendWeights(ref string text)
    {
        string all = string.Empty;
        int count = 0;
        foreach (List<double> row in weights)
        {
            count++;
            List<double> copy = new List<double>(row);
            string part = string.Empty;
            StepValueHelper.AppendDoubleList(copy, ref part);
            // A separator follows every row except the last: three rows give two separators.
            if (weights.Count > count)
            {
                part += StringResources.GetString(923167762);
            }
            all += part;
        }
        text += all;
    }

    #endregion
}
