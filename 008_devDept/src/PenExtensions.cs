/*
 * Converts a WPF pen into a System.Drawing pen for a given bounding rectangle, mapping brush,
 * thickness, joins, caps and dash pattern. Joins and caps go through the three enum mappers below.
 * The dash pattern is rebuilt so that it has an even number of entries, no zero lengths and a
 * leading dash.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Media;

internal static class PenExtensions
{
    internal static System.Drawing.Pen ToDrawingPen(this System.Windows.Media.Pen a, System.Windows.Rect b)
    {
        System.Drawing.Pen pen;
        if (a.Brush is SolidColorBrush solidBrush)
        {
            // Solid brushes become a plain color that includes their opacity; other brushes are
            // converted against the rectangle b.
            pen = new System.Drawing.Pen(BrushConverter.ToDrawingColor(solidBrush.Color, solidBrush.Opacity), (float)a.Thickness);
        }
        else
        {
            pen = new System.Drawing.Pen(BrushConverter.ToDrawingBrush(a.Brush, b), (float)a.Thickness);
        }
        pen.LineJoin = a.LineJoin.ToDrawingLineJoin();
        pen.MiterLimit = (float)a.MiterLimit;
        pen.StartCap = a.StartLineCap.ToDrawingLineCap();
        pen.EndCap = a.EndLineCap.ToDrawingLineCap();
        System.Windows.Media.DashStyle dashStyle = a.DashStyle;
        if (dashStyle != System.Windows.Media.DashStyles.Solid)
        {
            List<float> list = new List<float>();
            // Both APIs measure dashes in pen widths. Because the sign flips before every add,
            // non-flat caps make each dash one longer and each gap one shorter, so Dashes {2} with
            // Round caps give {3, 1}.
            int capExtension = (a.DashCap == System.Windows.Media.PenLineCap.Flat) ? 0 : (-1);
            // An odd-length pattern is appended twice so that dashes and gaps keep alternating, so
            // {2, 1, 3} with flat caps becomes {2, 1, 3, 2, 1, 3}.
            for (int i = 0; i < dashStyle.Dashes.Count % 2 + 1; i++)
            {
                foreach (double dash in dashStyle.Dashes)
                {
                    list.Add((float)dash + (float)(capExtension *= -1));
                }
            }
            bool startsWithDash = true;
            int index = 0;
            while (index < list.Count)
            {
                // A zero entry is removed and its two neighbours are merged, so Round {2, 1, 3}
                // first gives {3, 0, 4, 1, 2, 2} and then {7, 1, 2, 2}. A zero at the start flips
                // startsWithDash instead, and a zero at the end is simply dropped.
                if (list[index] == 0f)
                {
                    list.RemoveAt(index);
                    if (index == 0)
                    {
                        startsWithDash = !startsWithDash;
                        continue;
                    }
                    if (index > list.Count - 1)
                    {
                        break;
                    }
                    list[index - 1] += list[index];
                    list.RemoveAt(index);
                }
                else
                {
                    index++;
                }
            }
            // Fewer than two entries cannot form a pattern, so an empty or dash-only result draws
            // solid and a gap-only result draws with a fully transparent pen.
            if (list.Count < 2)
            {
                if (startsWithDash)
                {
                    return pen;
                }
                return new System.Drawing.Pen(System.Drawing.Color.FromArgb(0, 0, 0, 0), (float)a.Thickness);
            }
            // The pattern is rotated so that it starts with a dash, and the offset is moved back
            // to keep the same phase.
            double offset = dashStyle.Offset;
            if (!startsWithDash)
            {
                float item = list[0];
                list.RemoveAt(0);
                list.Add(item);
                offset -= item;
            }
            pen.DashPattern = list.ToArray();
            pen.DashOffset = (float)offset;
            if (a.DashCap == System.Windows.Media.PenLineCap.Square)
            {
                // ToDrawingDashCap has no Square case, so square caps reach GDI+ as Flat and
                // survive only through the extra length and this half-unit shift.
                pen.DashOffset += 0.5f;
            }
            pen.DashCap = a.DashCap.ToDrawingDashCap();
        }
        return pen;
    }

    internal static System.Drawing.Drawing2D.LineJoin ToDrawingLineJoin(this PenLineJoin a)
    {
        switch (a)
        {
            case PenLineJoin.Bevel:
                return System.Drawing.Drawing2D.LineJoin.Bevel;
            case PenLineJoin.Round:
                return System.Drawing.Drawing2D.LineJoin.Round;
            default:
                return System.Drawing.Drawing2D.LineJoin.Miter;
        }
    }

    internal static System.Drawing.Drawing2D.LineCap ToDrawingLineCap(this PenLineCap a)
    {
        switch (a)
        {
            case PenLineCap.Square:
                return System.Drawing.Drawing2D.LineCap.Square;
            case PenLineCap.Round:
                return System.Drawing.Drawing2D.LineCap.Round;
            case PenLineCap.Triangle:
                return System.Drawing.Drawing2D.LineCap.Triangle;
            default:
                return System.Drawing.Drawing2D.LineCap.Flat;
        }
    }

    internal static System.Drawing.Drawing2D.DashCap ToDrawingDashCap(this PenLineCap a)
    {
        switch (a)
        {
            case PenLineCap.Round:
                return System.Drawing.Drawing2D.DashCap.Round;
            case PenLineCap.Triangle:
                return System.Drawing.Drawing2D.DashCap.Triangle;
            default:
                return System.Drawing.Drawing2D.DashCap.Flat;
        }
    }
}
