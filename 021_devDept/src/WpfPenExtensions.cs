/*
 * Converts a WPF Pen into a System.Drawing Pen for GDI+ drawing. The color comes from a solid
 * brush, or from WpfBrushConverter for other brushes within the given bounds; thickness, joins,
 * caps and miter limit are copied over. WPF dash arrays become a GDI+ dash pattern: lengths are
 * adjusted for cap style, zero-length entries are merged away, and the pattern is rotated so it
 * begins with a dash. The small enum helpers map WPF values to GDI+ ones and fall back to a
 * default for values they do not list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

internal static class WpfPenExtensions
{
    internal static System.Drawing.Pen ToGdiPen(this System.Windows.Media.Pen wpfPen, Rect bounds)
    {
        System.Drawing.Pen pen;
        int index;
        System.Windows.Media.DashStyle dashes;
        SolidColorBrush brush = wpfPen.Brush as SolidColorBrush;
        if (brush != null)
        {
            pen = new System.Drawing.Pen(WpfBrushConverter.ToGdi(brush.Color, brush.Opacity), (float)wpfPen.Thickness);
        }
        else
        {
            pen = new System.Drawing.Pen(WpfBrushConverter.ToGdi(wpfPen.Brush, bounds), (float)wpfPen.Thickness);
        }
        pen.LineJoin = wpfPen.LineJoin.ToGdiLineJoin();
        pen.MiterLimit = (float)wpfPen.MiterLimit;
        pen.StartCap = wpfPen.StartLineCap.ToGdiLineCap();
        pen.EndCap = wpfPen.EndLineCap.ToGdiLineCap();
        dashes = wpfPen.DashStyle;
        if (dashes != DashStyles.Solid)
        {
            List<float> pattern = new List<float>();
            // Non-flat caps lengthen each dash and shorten each gap by one pen width. sign flips
            // between +1 and -1 on every entry; with a Flat cap it stays 0.
            int sign = (wpfPen.DashCap == PenLineCap.Flat) ? 0 : -1;
            // An odd count is added twice, so dashes and gaps alternate; Dashes {2} with a round
            // cap gives {3, 1}.
            for (int i = 0; i < (dashes.Dashes.Count % 2) + 1; i++)
            {
                foreach (double dash in dashes.Dashes)
                {
                    pattern.Add(((float)dash) + (sign *= -1));
                }
            }
            bool startsWithDash = true;
            index = 0;
            while (index < pattern.Count)
            {
                // A zero entry is removed and its two neighbors, both dashes or both gaps, are
                // merged: {2,0,3,1} becomes {5,1}. A leading zero flips startsWithDash instead.
                if (pattern[index] == 0f)
                {
                    pattern.RemoveAt(index);
                    if (index == 0)
                    {
                        startsWithDash = !startsWithDash;
                        continue;
                    }
                    if (index > (pattern.Count - 1))
                    {
                        break;
                    }
                    pattern[index - 1] += pattern[index];
                    pattern.RemoveAt(index);
                    continue;
                }
                index++;
            }
            // A round cap with {1,1} leaves {2}, which gives a solid pen; a flat cap with {0,2}
            // leaves a lone gap, which gives a transparent pen.
            if (pattern.Count < 2)
            {
                if (startsWithDash)
                {
                    return pen;
                }
                return new System.Drawing.Pen(System.Drawing.Color.FromArgb(0, 0, 0, 0), (float)wpfPen.Thickness);
            }
            double offset = dashes.Offset;
            if (!startsWithDash)
            {
                // Moves the leading gap to the end and shifts the offset by its length, so GDI+
                // starts drawing on a dash.
                float first = pattern[0];
                pattern.RemoveAt(0);
                pattern.Add(first);
                // This adjusts a local copy, leaving the pen's DashStyle object untouched.
                offset -= first;
            }
            pen.DashPattern = pattern.ToArray();
            pen.DashOffset = (float)offset;
            if (wpfPen.DashCap == PenLineCap.Square)
            {
                // GDI+ DashCap has no square value, so a square cap is drawn flat with the dashes
                // shifted by half a width.
                pen.DashOffset += 0.5f;
            }
            pen.DashCap = wpfPen.DashCap.ToGdiDashCap();
        }
        return pen;
    }

    internal static LineJoin ToGdiLineJoin(this PenLineJoin lineJoin)
    {
        switch (lineJoin)
        {
            case PenLineJoin.Bevel:
                {
                    return LineJoin.Bevel;
                }
            case PenLineJoin.Round:
                {
                    return LineJoin.Round;
                }
        }
        return LineJoin.Miter;
    }

    internal static System.Drawing.Drawing2D.LineCap ToGdiLineCap(this PenLineCap lineCap)
    {
        switch (lineCap)
        {
            case PenLineCap.Square:
                {
                    return System.Drawing.Drawing2D.LineCap.Square;
                }
            case PenLineCap.Round:
                {
                    return System.Drawing.Drawing2D.LineCap.Round;
                }
            case PenLineCap.Triangle:
                {
                    return System.Drawing.Drawing2D.LineCap.Triangle;
                }
        }
        return System.Drawing.Drawing2D.LineCap.Flat;
    }

    /// <summary>
    /// Square falls through to Flat; ToGdiPen makes up for it through DashOffset.
    /// </summary>
    internal static DashCap ToGdiDashCap(this PenLineCap lineCap)
    {
        switch (lineCap)
        {
            case PenLineCap.Round:
                {
                    return DashCap.Round;
                }
            case PenLineCap.Triangle:
                {
                    return DashCap.Triangle;
                }
        }
        return DashCap.Flat;
    }
}
