/*
 * Merges one or more ResourceSource items into a single entry with joined text, a common
 * orientation and one enclosing quadrilateral. The constructor checks the list, settles the
 * orientation, then picks one of five bounds routines. Four of them handle items that all share a
 * horizontal or vertical orientation, forward or reversed, and a fitted routine handles mixed or
 * None orientations. Results are computed once and afterwards only read; the item list is stored
 * as passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class OrientedBounds
{
    public readonly string Separator;
    private readonly string text;
    private readonly bzt orientation;
    private readonly PdfRectangle quad;
    private readonly IReadOnlyList<ResourceSource> items;

    public OrientedBounds(IReadOnlyList<ResourceSource> a, string separator = " ")
    {
        if (a == null) throw new ArgumentNullException(ResourceStrings.GetString(984733410));
        if (a.Count == 0) throw new ArgumentException(ResourceStrings.GetString(984733335), ResourceStrings.GetString(984733371));
        this.Separator = separator;
        items = a;
        // A single item is taken as is: its quad, text and orientation are copied, so even blank
        // text is kept and the separator is never used.
        if (GetItems().Count == 1)
        {
            quad = GetItems()[0].aaos();
            text = GetItems()[0].aaoq();
            orientation = a[0].aaor();
            return;
        }
        // The orientation survives only if every item matches the first. One mismatch turns it
        // into bzt.None, and a first item of None skips the check entirely.
        var bu = a[0].aaor();
        if (bu != bzt.None)
        {
            foreach (var cc in a) if (cc.aaor() != bu) { bu = bzt.None; break; }
        }
        switch (bu)
        {
            case bzt.Horizontal:
                quad = ComputeHorizontalBounds(a); break;
            case bzt.HorizontalReversed:
                quad = ComputeReversedHorizontalBounds(a); break;
            case bzt.Vertical:
                quad = ComputeVerticalBounds(a); break;
            case bzt.VerticalReversed:
                quad = ComputeReversedVerticalBounds(a); break;
            default:
                quad = ComputeFittedBounds(a); break;
        }
        // Null or whitespace texts are skipped, so texts "a", " " and "b" joined with the default
        // space give "a b".
        text = string.Join(this.Separator, from f in a where !string.IsNullOrWhiteSpace(f.aaoq()) select f.aaoq());
        orientation = bu;
    }

    public string GetText()
    {
        return text;
    }

    public bzt GetOrientation()
    {
        return orientation;
    }

    public PdfRectangle GetQuad()
    {
        return quad;
    }

    public IReadOnlyList<ResourceSource> GetItems()
    {
        return items;
    }

    /// <summary>
    /// Builds an axis-aligned box from the least aaqg and aaqh of each item's sgh point, the
    /// greatest sgh aaqg plus sgj, and the greatest aaqh of the sge point. For example, aaqg 0 with
    /// sgj 10 and aaqg 12 with sgj 5 span 0 to 17.
    /// </summary>
    private PdfRectangle ComputeHorizontalBounds(IReadOnlyList<ResourceSource> a)
    {
        double e = double.MaxValue, g = double.MinValue, i = double.MaxValue, j = double.MinValue;
        for (int c = 0; c < a.Count; c++)
        {
            var u = a[c];
            var o = u.aaos();
            var r = o.sgh();
            if (r.aaqg() < e)
            {
                o = u.aaos();
                r = o.sgh();
                e = r.aaqg();
            }
            o = u.aaos();
            r = o.sgh();
            if (r.aaqh() < i)
            {
                o = u.aaos();
                r = o.sgh();
                i = r.aaqh();
            }
            o = u.aaos();
            r = o.sgh();
            var l = r.aaqg() + (o = u.aaos()).sgj();
            if (l > g) g = l;
            o = u.aaos();
            r = o.sge();
            if (r.aaqh() > j)
            {
                o = u.aaos();
                r = o.sge();
                j = r.aaqh();
            }
        }
        return new PdfRectangle(e, i, g, j);
    }

    /// <summary>
    /// Mirror of the horizontal case. c and e are the greatest sgh coordinates, g is the least sgh
    /// aaqg minus sgj, and i is the least sgf aaqh, so the constructor receives the maxima first.
    /// </summary>
    private PdfRectangle ComputeReversedHorizontalBounds(IReadOnlyList<ResourceSource> a)
    {
        double c = double.MinValue, e = double.MinValue, g = double.MaxValue, i = double.MaxValue;
        for (int j = 0; j < a.Count; j++)
        {
            var u = a[j];
            var o = u.aaos();
            var r = o.sgh();
            if (r.aaqg() > c)
            {
                o = u.aaos();
                r = o.sgh();
                c = r.aaqg();
            }
            o = u.aaos();
            r = o.sgh();
            if (r.aaqh() > e)
            {
                o = u.aaos();
                r = o.sgh();
                e = r.aaqh();
            }
            o = u.aaos();
            r = o.sgh();
            var l = r.aaqg() - (o = u.aaos()).sgj();
            if (l < g) g = l;
            o = u.aaos();
            r = o.sgf();
            if (r.aaqh() < i)
            {
                o = u.aaos();
                r = o.sgf();
                i = r.aaqh();
            }
        }
        return new PdfRectangle(c, e, g, i);
    }

    /// <summary>
    /// In the vertical case, sgk extends each sgh aaqg and the aaqh range runs from the least sgg
    /// value to the greatest sgh value. The four corners are then passed as points, starting from
    /// (h, j).
    /// </summary>
    private PdfRectangle ComputeVerticalBounds(IReadOnlyList<ResourceSource> a)
    {
        double d = double.MaxValue, f = double.MaxValue, h = double.MinValue, j = double.MinValue;
        for (int c = 0; c < a.Count; c++)
        {
            var u = a[c];
            var o = u.aaos();
            var r = o.sgh();
            if (r.aaqg() < d)
            {
                o = u.aaos();
                r = o.sgh();
                d = r.aaqg();
            }
            o = u.aaos();
            r = o.sgg();
            if (r.aaqh() < f)
            {
                o = u.aaos();
                r = o.sgg();
                f = r.aaqh();
            }
            o = u.aaos();
            r = o.sgh();
            var l = r.aaqg() + (o = u.aaos()).sgk();
            if (l > h) h = l;
            o = u.aaos();
            r = o.sgh();
            if (r.aaqh() > j)
            {
                o = u.aaos();
                r = o.sgh();
                j = r.aaqh();
            }
        }
        return new PdfRectangle(new Point2D2(h, j), new Point2D2(h, f),
            new Point2D2(d, j), new Point2D2(d, f));
    }

    /// <summary>
    /// In the reversed vertical case, sgk is subtracted from each sgh aaqg and the least result is
    /// kept. The sgh aaqg maximum, the sgh aaqh minimum and the sgg aaqh maximum give the other
    /// sides.
    /// </summary>
    private PdfRectangle ComputeReversedVerticalBounds(IReadOnlyList<ResourceSource> a)
    {
        double c = double.MaxValue, e = double.MinValue, g = double.MaxValue, i = double.MinValue;
        for (int j = 0; j < a.Count; j++)
        {
            var u = a[j];
            var o = u.aaos();
            var r = o.sgh();
            if (r.aaqg() > e)
            {
                o = u.aaos();
                r = o.sgh();
                e = r.aaqg();
            }
            o = u.aaos();
            r = o.sgh();
            if (r.aaqh() < g)
            {
                o = u.aaos();
                r = o.sgh();
                g = r.aaqh();
            }
            o = u.aaos();
            r = o.sgh();
            var l = r.aaqg() - (o = u.aaos()).sgk();
            if (l < c) c = l;
            o = u.aaos();
            r = o.sgg();
            if (r.aaqh() > i)
            {
                o = u.aaos();
                r = o.sgg();
                i = r.aaqh();
            }
        }
        return new PdfRectangle(new Point2D2(c, g), new Point2D2(c, i),
            new Point2D2(e, g), new Point2D2(e, i));
    }

    /// <summary>
    /// Fits a least-squares line through the sgh and sgg points of all items, then measures the
    /// items in that line's rotated frame.
    /// </summary>
    private static PdfRectangle ComputeFittedBounds(IReadOnlyList<ResourceSource> a)
    {
        var points = (from j in a from p in new[] { j.aaos().sgh(), j.aaos().sgg() }
            select p).ToList();
        var x = points.Average(cm => cm.aaqg());
        var y = points.Average(cl => cl.aaqh());
        double mxx = 0, mxy = 0;
        for (int i = 0; i < points.Count; i++)
        {
            var dx = points[i].aaqg() - x;
            var dy = points[i].aaqh() - y;
            mxx += dx*dx;
            mxy += dx*dy;
        }
        // When the aaqg offsets are nearly zero (mxx at most 0.001), the points line up along
        // aaqh. A 90-degree angle is used instead of dividing by almost zero.
        double cos = 0, sin = 1;
        if (mxx > 0.001)
        {
            // Points (0,0) and (2,2) have mean (1,1), mxx 2 and mxy 2, so the angle is atan(1),
            // which is 45 degrees.
            var angle = Math.Atan(mxy/mxx);
            cos = Math.Cos(angle);
            sin = Math.Sin(angle);
        }
        var rotation = new Catalog(cos, -sin, 0, sin, cos, 0, 0,0,1);

        // Distinct drops corners shared between items before rotation.
        var rotated = (from j in a from p in new[] { j.aaos().sgh(), j.aaos().sgg(), j.aaos().sge(), j.aaos().sgf() }
            select p).Distinct().Select(p => rotation.rnu(p));

        var rotatedExt = new PdfRectangle(
            rotated.Min(cp => cp.aaqg()),
            rotated.Min(cp => cp.aaqh()),
            rotated.Max(cp => cp.aaqg()),
            rotated.Max(cp => cp.aaqh()));

        // The sine signs are swapped, giving the transpose, which undoes the first rotation and
        // carries the extent box back to the original frame.
        var rotation2 = new Catalog(cos, sin, 0, -sin, cos, 0, 0, 0, 1);

        var r = rotation2.rnu(rotatedExt);
        // These reorder r's four corners into three other arrangements of the same box.
        var rotatedOffset = new PdfRectangle(r.sgh(), r.sge(), r.sgg(), r.sgf());
        var altRotatedOffset = new PdfRectangle(r.sgg(), r.sgh(), r.sgf(), r.sge());
        var altRotatedOffset2 = new PdfRectangle(r.sgf(), r.sgg(), r.sge(), r.sgh());

        var first = a[0];
        var last = a[a.Count - 1];
        var stpt = first.aaos().sgh();
        var endpt = last.aaos().sgg();
        // The arrangement whose sgl value, wrapped by awj.trv, lies closest to stAngle is
        // returned. Ties keep the earlier candidate.
        var stAngle = awj.trs(stpt, endpt);

        var result = r;
        var m = Math.Abs(awj.trv(r.sgl() - stAngle));

        var m1x = Math.Abs(awj.trv(rotatedOffset.sgl() - stAngle));
        if (m1x < m)
        {
            m = m1x;
            result = rotatedOffset;
        }

        var m2x = Math.Abs(awj.trv(altRotatedOffset.sgl() - stAngle));
        if (m2x < m)
        {
            m = m2x;
            result = altRotatedOffset;
        }

        var m3x = Math.Abs(awj.trv(altRotatedOffset2.sgl() - stAngle));
        if (m3x < m) { result = altRotatedOffset2; }
        return result;
    }

    public override string ToString()
    {
        return GetText();
    }
}
