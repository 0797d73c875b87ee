/*
 * Turns a PageLayout into one text block. The block has a header built from the layout's X and Y
 * scales, one element for each non-leading run list in its extras, one for each text run, and a
 * closing string. Y coordinates are flipped against the layout's Y scale, which serves as page
 * height (height − y), and values are rounded before formatting. Labels are XML-escaped and colors
 * are written as 0–255 integers.
 */
using System;
using System.Text;
using System.Linq;
using System.Xml;
using System.Collections.Generic;

internal sealed class TextReportBuilder : ads
{
    public TextReportBuilder()
    {
    }
    private static readonly Dictionary<string, string> mappings = new Dictionary<string, string>
    {
        { StringTable.lha(873918294), StringTable.lha(873918272) }
    };

    #region prologue/epilogue

    public string BuildReport(PageLayout layout)
    {
        var sb = new StringBuilder(string.Format(StringTable.lha(873918396), layout.GetScaleX(), layout.GetScaleY()));
        foreach (StyleRunList n in layout.Extras.pog()) {
            if (!n.IsLeading()) {
                sb.Append(FormatRunList(n, layout.GetScaleY()));
            }
        }
        // One scratch XmlDocument is shared by all annotations and is used only to create elements
        // for escaping labels.
        var temp = new XmlDocument();
        foreach (LineAnnotation item in layout.GetTextRuns()) {
            sb.Append(FormatAnnotation(item, layout.GetScaleY(), temp));
        }
        sb.Append(StringTable.lha(873918444));
        return sb.ToString();
    }

    private static string FormatAnnotation(LineAnnotation annotation, double height, XmlDocument doc)
    {
        var sCPlanes = ParseModifiers(annotation.GetDecorationName(), out string lineType, out string lineCap);

        var sPlaneOrigin = string.Empty;
        // A rotation part is added only for a nonzero angle. It holds the negated angle and a
        // pivot made from the third corner's x and the first corner's flipped y (e.g. height 800
        // and corner y 100 give 700), all rounded to 4 places.
        if (annotation.GetColor().Angle() != 0)
        {
            sPlaneOrigin = string.Format(StringTable.lha(873918429),
                Math.Round(-annotation.GetColor().Angle(), 4),
                Math.Round(annotation.GetColor().ThirdCorner().GetX(), 4),
                Math.Round(height - annotation.GetColor().FirstCorner().GetY(), 4));
        }

        string sViewDir;
        // An end width of exactly 1 writes the box height rounded to 2 places; any other end width
        // is written as it is.
        if (annotation.GetEndWidth() == 1)
        {
            sViewDir = string.Format(StringTable.lha(873917476), Math.Round(annotation.GetColor().Height(), 2));
        }
        else
        {
            sViewDir = string.Format(StringTable.lha(873917446), annotation.GetEndWidth());
        }

        var layerName = EscapeLabel(annotation, doc);
        var x = Math.Round(annotation.GetStart().GetX(), 4);
        var y = Math.Round(height - annotation.GetStart().GetY(), 4);

        var element = string.Format(StringTable.lha(873917566), x, y, sPlaneOrigin, sCPlanes, lineType, lineCap, sViewDir, FormatColor(annotation.GetFillPaint()), layerName) + Environment.NewLine;
        return element;
    }

    /// <summary>
    /// The prefix is dropped only when the name contains a '+', is longer than 7 characters, has
    /// '+' at index 6, and its text before the first '+' is all uppercase, e.g. "ABCDEF+Title-x"
    /// becomes "Title-x". The rest is split on '-' and ','. The first piece is the returned name,
    /// and each later piece, lowercased, may set lineCap and lineType, with later pieces overriding
    /// earlier ones.
    /// </summary>
    public static string ParseModifiers(string layer, out string lineType, out string lineCap)
    {
        lineType = StringTable.lha(873917576);
        lineCap = StringTable.lha(873917576);

        if (layer.Contains('+') && layer.Length > 7 && layer[6] == '+') {
            var cl = layer.Split('+');
            if (cl[0].All(char.IsUpper)) {
                layer = cl[1];
            }
        }

        var parts = layer.Split(new[] { '-', ',' });
        layer = parts[0];
        for (var i = 1; i < parts.Length; i++) {
            var part = parts[i].ToLowerInvariant();
            // Within one piece the cap keywords are tried in order and only the first match
            // counts; the type keywords are checked independently of them.
            if (part.Contains(StringTable.lha(873917685))) {
                lineCap = StringTable.lha(873917665);
            }
            else if (part.Contains(StringTable.lha(873917651))) {
                lineCap = StringTable.lha(873917651);
            }
            else if (part.Contains(StringTable.lha(873917660))) {
                lineCap = StringTable.lha(873917660);
            }

            if (part.Contains(StringTable.lha(873917643))) {
                lineType = StringTable.lha(873917643);
            }
            else if (part.Contains(StringTable.lha(873917748))) {
                lineType = StringTable.lha(873917748);
            }
        }

        return layer;
    }

    private static string EscapeLabel(LineAnnotation annotation, XmlDocument doc)
    {
        // Assigning InnerText and then reading InnerXml returns the label with XML special
        // characters escaped, e.g. a<b becomes a&lt;b.
        var layerNameElem = doc.CreateElement(StringTable.lha(873917734));
        layerNameElem.InnerText = annotation.GetLabel();
        return layerNameElem.InnerXml;
    }

    /// <summary>
    /// Formats the color with each component scaled to the range <c>0 - 255</c>.
    /// </summary>
    private static string FormatColor(IPointSource source)
    {
        if (source == null) {
            return string.Empty;
        }
        // Ceiling rounds up, e.g. 0.5 × 255 = 127.5 gives 128 and 0.001 × 255 = 0.255 gives 1.
        var (r, g, b) = source.GetCoordinates();
        return string.Format(StringTable.lha(873917741), Math.Ceiling(r * 255), Math.Ceiling(g * 255), Math.Ceiling(b * 255));
    }

    /// <summary>
    /// Concatenates the path data of every segment of every curve, passing height to each segment's
    /// AppendSvgData. An empty result returns an empty string, so that run list adds nothing to the
    /// report.
    /// </summary>
    private static string FormatRunList(StyleRunList runs, double height)
    {
        var sb = new StringBuilder();
        foreach (VectorPath curve in runs) {
            foreach (VectorPath.IPathSegment segment in curve.Segments()) {
                segment.AppendSvgData(sb, height);
            }
        }

        if (sb.Length == 0)
        {
            return string.Empty;
        }

        // remove any trailing space
        if (sb[sb.Length - 1] == ' ')
        {
            sb.Remove(sb.Length - 1, 1);
        }

        var data = sb.ToString();
        string fill = string.Empty, conversion = string.Empty, order = string.Empty;
        var layer = StringTable.lha(873917700);
        var formula = string.Empty;
        // Only justified run lists get the trailing run's color, the indent formula, any hatch
        // values joined by a separator, and cap and join parts. Butt caps and Miter joins add
        // nothing, Round adds one string, and any other value adds another.
        if (runs.IsJustified())
        {
            layer = StringTable.lha(873917817) + FormatColor(runs.GetTrailingRun()) + StringTable.lha(873896836);
            formula = string.Format(StringTable.lha(873917801), runs.GetIndent());

            if (runs.GetLimit() is {} hatch && hatch.Values.Count > 0) {
                fill = StringTable.lha(873917767) + string.Join(StringTable.lha(873906206), hatch.ajgi) + StringTable.lha(873896836);
            }

            // Check order and conversion
            if (runs.GetSpacing() != LineCap.Butt)
            {
                if (runs.GetSpacing() == LineCap.Round)
                {
                    conversion = StringTable.lha(873917885);
                }
                else
                {
                    conversion = StringTable.lha(873917855);
                }
            }
            if (runs.GetAlignment() != LineJoin.Miter)
            {
                if (runs.GetAlignment() == LineJoin.Round)
                {
                    order = StringTable.lha(873917950);
                }
                else
                {
                    order = StringTable.lha(873917913);
                }
            }
        }

        var closed = StringTable.lha(873914936);
        var broken = string.Empty;
        // A trailing run list replaces the default closing part with one that carries the leading
        // run's color.
        if (runs.IsTrailing())
        {
            closed = StringTable.lha(873914927) + FormatColor(runs.GetLeadingRun()) + StringTable.lha(873896836);
        }

        // The parts are joined in a fixed order: data, closing part, layer, formula, fill, cap,
        // then join.
        return StringTable.lha(873914905) + data + StringTable.lha(873896836) + closed + broken + layer + formula + fill + conversion + order + StringTable.lha(873914889);
    }

    #endregion
}
