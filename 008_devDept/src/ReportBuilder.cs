/*
 * Turns a ReportElement into one markup string: a header sized by the report's two extents, one
 * path element per visible entry group, one text element per shape, then a closing string. Y
 * coordinates are flipped by subtracting them from the secondary extent. Numbers are formatted
 * with the invariant culture so the decimal separator does not follow the machine's locale. Font
 * names are split into family, weight and modifier by ParseSpecification, and colors become 0–255
 * components through FormatColor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

internal sealed class ReportBuilder : ReportBase {
    public ReportBuilder() {
    }

    private static readonly Dictionary<string, string> DrxStandards = new Dictionary<string, string> { { ResourceStrings.GetString(984735531), ResourceStrings.GetString(984735705) } };

    public string GenerateDrxXml(ReportElement report) {
        StringBuilder sb = new StringBuilder(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString(984735741), report.GetPrimaryExtent(), report.GetSecondaryExtent()));

        foreach (EntryGroup group in report.Grouping.GetGroups())
        {
            if (!group.IsHidden())
            {
                // Hidden groups are skipped; a visible group can still contribute nothing when
                // GenDrxEntity returns an empty string.
                sb.Append(GenDrxEntity(group, report.GetSecondaryExtent()));
            }
        }

        // One XmlDocument is shared by every note and is used only to create elements that escape
        // label text.
        var doc = new XmlDocument();

        foreach (ShapeElement element in report.GetElements())
        {
            sb.Append(GenDrxNote(element, report.GetSecondaryExtent(), doc));
        }

        sb.Append(ResourceStrings.GetString(984735661));

        return sb.ToString();
    }

    private static string GenDrxNote(ShapeElement element, double height, XmlDocument doc)
    {
        string modifier;
        string weight;
        string fontFamily = ParseSpecification(element.GetFontName(), out modifier, out weight);

        string offset = string.Empty;
        PdfRectangle bounds = element.GetBrush();
        // The offset part is emitted only for a non-zero offset. It carries the negated offset,
        // the minimum X and the flipped maximum Y, each rounded to four places.
        if (bounds.GetOffset() != 0d)
        {
            offset = string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString(984731740), Math.Round(-bounds.GetOffset(), 4), Math.Round(bounds.GetMin().GetX(), 4), Math.Round(height - bounds.GetMax().GetY(), 4));
        }

        string size;
        // With a scale of exactly 1, the bounds size rounded to two places is written; any other
        // scale is written unrounded.
        if (element.GetScale() == 1d)
        {
            size = string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString(984731765), Math.Round(bounds.GetSize(), 2));
        }
        else
        {
            size = string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString(984731675), element.GetScale());
        }

        string text = EscapeText(element, doc);

        Point2D2 start = element.GetStartPoint();
        double x = Math.Round(start.GetX(), 4);
        // Y is flipped against the height; e.g. height 792 and start Y 700 give 92.
        double y = Math.Round(height - start.GetY(), 4);

        return string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString(984731651), x, y, offset, fontFamily, modifier, weight, size, FormatColor(element.GetPrimaryFill()), text) + Environment.NewLine;
    }

    public static string ParseSpecification(string specification, out string modifier, out string weight)
    {
        // Both outputs start from the same default string and keep it when no later token matches.
        modifier = ResourceStrings.GetString(984731793);
        weight = ResourceStrings.GetString(984731793);

        // A prefix is stripped only when character 6 is '+' and everything before the first '+' is
        // uppercase. For example, "ABCDEF+Family-Style" becomes "Family-Style". Only parts[1] is
        // kept, so any text after a second '+' is dropped.
        if (specification.Contains('+') && specification.Length > 7 && specification[6] == '+')
        {
            string[] parts = specification.Split('+');
            if (parts[0].All(char.IsUpper))
            {
                specification = parts[1];
            }
        }

        // The first token when split on '-' or ',' is the family. Each later token is lowercased
        // and searched for substrings that set weight and modifier, so a later token overrides an
        // earlier one. Within one token the first matching weight test wins, and the modifier is
        // tested independently of the weight.
        string[] tokens = specification.Split('-', ',');
        specification = tokens[0];

        for (int i = 1; i < tokens.Length; i++)
        {
            string token = tokens[i].ToLowerInvariant();

            if (token.Contains(ResourceStrings.GetString(984731780)))
            {
                weight = ResourceStrings.GetString(984731832);
            }
            else if (token.Contains(ResourceStrings.GetString(984731822)))
            {
                weight = ResourceStrings.GetString(984731822);
            }
            else if (token.Contains(ResourceStrings.GetString(984731997)))
            {
                weight = ResourceStrings.GetString(984731997);
            }

            if (token.Contains(ResourceStrings.GetString(984731990)))
            {
                modifier = ResourceStrings.GetString(984731990);
            }
            else if (token.Contains(ResourceStrings.GetString(984731973)))
            {
                modifier = ResourceStrings.GetString(984731973);
            }
        }

        return specification;
    }

    private static string EscapeText(ShapeElement element, XmlDocument doc)
    {
        XmlElement xmlText = doc.CreateElement(ResourceStrings.GetString(984732027));
        xmlText.InnerText = element.GetLabel();
        // Setting InnerText and reading back InnerXml returns the label with XML-reserved
        // characters written as entities.
        return xmlText.InnerXml;
    }

    private static string FormatColor(IColorSource color)
    {
        // A null color yields an empty string instead of a formatted value.
        if (color == null)
        {
            return string.Empty;
        }

        var (red, green, blue) = color.GetColorTriple();

        // Components are scaled to 0–255 and rounded up, so 0.5 becomes 128 and 1.0 stays 255.
        return string.Format(ResourceStrings.GetString(984732012), Math.Ceiling(red * 255d), Math.Ceiling(green * 255d), Math.Ceiling(blue * 255d));
    }

    private static string GenDrxEntity(EntryGroup group, double height)
    {
        StringBuilder path = new StringBuilder();

        foreach (ContentElement content in group)
        {
            // Every section of every content element appends its own path data, each receiving the
            // height.
            foreach (ContentElement.SectionRun run in content.GetSections())
            {
                run.AppendTo(path, height);
            }
        }

        // A group with no path data produces nothing at all, not even its fill or stroke.
        if (path.Length == 0)
        {
            return string.Empty;
        }

        // Only a single trailing space is removed.
        if (path[path.Length - 1] == ' ')
        {
            path.Remove(path.Length - 1, 1);
        }

        string data = path.ToString();
        string dashes = string.Empty;
        string lineCap = string.Empty;
        string lineJoin = string.Empty;
        string stroke = ResourceStrings.GetString(984731925);
        string strokeWidth = string.Empty;

        // Stroke width, dashes, cap and join are filled in only for stroked groups. Otherwise the
        // default stroke string stands and the other parts stay empty.
        if (group.HasStroke())
        {
            stroke = ResourceStrings.GetString(984731904) + FormatColor(group.GetStrokeColor()) + ResourceStrings.GetString(984722790);
            strokeWidth = string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString(984731952), group.GetStrokeWidth());

            WeightSet? weights = group.GetWeights();
            // A dash list is written only when weights exist and are non-empty, with the values
            // joined in invariant culture.
            if (weights.HasValue && weights.Value.Values.Count > 0)
            {
                dashes = ResourceStrings.GetString(984732122) + string.Join(ResourceStrings.GetString(984740881), weights.Value.Values.Select(v => v.ToString(CultureInfo.InvariantCulture))) + ResourceStrings.GetString(984722790);
            }

            // The Butt cap is left out; Round gets one value and every other cap style gets the
            // other.
            if (group.GetLineCap() != LineCapStyle.Butt)
            {
                if (group.GetLineCap() == LineCapStyle.Round)
                {
                    lineCap = ResourceStrings.GetString(984732156);
                }
                else
                {
                    lineCap = ResourceStrings.GetString(984732130);
                }
            }

            // The Miter join is likewise omitted; Round gets one value and any other join gets the
            // other.
            if (group.GetLineJoin() != LineJoin2.Miter)
            {
                if (group.GetLineJoin() == LineJoin2.Round)
                {
                    lineJoin = ResourceStrings.GetString(984732035);
                }
                else
                {
                    lineJoin = ResourceStrings.GetString(984732064);
                }
            }
        }

        string fill = ResourceStrings.GetString(984732225);

        if (group.HasFill())
        {
            fill = ResourceStrings.GetString(984732274) + FormatColor(group.GetFillColor()) + ResourceStrings.GetString(984722790);
        }

        // Parts are concatenated in a fixed order: opening, path data, fill, stroke, width,
        // dashes, cap, join, closing.
        return ResourceStrings.GetString(984732256) + data + ResourceStrings.GetString(984722790) + fill + stroke + strokeWidth + dashes + lineCap + lineJoin + ResourceStrings.GetString(984732176);
    }
}
