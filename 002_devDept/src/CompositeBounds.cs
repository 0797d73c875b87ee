using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Merges text lines into one joined string and one bounding box. When every line shares an
/// alignment, the bounds use that alignment's rule; otherwise they use the mixed-alignment rule.
/// </summary>
internal sealed class CompositeBounds
{
    public readonly String Separator;
    private readonly String joinedText;
    private readonly Alignment commonAlignment;
    private readonly GlyphInfo bounds;
    private readonly IReadOnlyList<Element3> items;
    private int cursor;
    public CompositeBounds(IReadOnlyList<Element3> a, String b = "\n")
    {
        // Null or empty input throws. A single line reuses its own bounds, text and alignment
        // unchanged.
        if (a == null)
            throw new ArgumentNullException("textLines");
        if (a.Count == 0)
            throw new ArgumentException("Text lines cannot be empty.", "textLines");
        Separator = b;
        // The cursor starts at -1. MoveCursor accepts -1 or more.
        this.SetCursor(-1);
        items = a;
        if (a.Count == 1)
        {
            bounds = a[0].gnw();
            joinedText = a[0].gnu();
            commonAlignment = a[0].gnv();
        }
        else
        {
            Alignment alignment = a[0].gnv();
            // Any line whose alignment differs from the first line's makes the whole block Mixed.
            if (alignment != Alignment.Mixed)
                foreach (var i in a)
                    if (i.gnv() != alignment)
                    {
                        alignment = Alignment.Mixed;
                        break;
                    }
            switch (alignment)
            {
                case Alignment.Left:
                    bounds = this.ComputeLeftBounds(a);
                    break;
                case Alignment.Right:
                    bounds = this.ComputeRightBounds(a);
                    break;
                case Alignment.Down:
                    bounds = this.ComputeDownBounds(a);
                    break;
                case Alignment.Up:
                    bounds = this.ComputeUpBounds(a);
                    break;
                default:
                    bounds = this.ComputeMixedBounds(a);
                    break;
            }
            joinedText = String.Join(b, a.Select(e => e.gnu()));
            commonAlignment = alignment;
        }
    }
    public String GetJoinedText()
    {
        return joinedText;
    }
    public Alignment GetCommonAlignment()
    {
        return commonAlignment;
    }
    public GlyphInfo GetBounds()
    {
        return bounds;
    }
    public IReadOnlyList<Element3> GetItems()
    {
        return items;
    }
    public int GetCursor()
    {
        return cursor;
    }
    private void SetCursor(int a)
    {
        cursor = a;
    }
    /// <summary>
    /// Left: the minimum of uxp's X and Y, the maximum of uxp X plus uxr, and the maximum of uxm's
    /// Y. For example, lines starting at x=0 and x=2 with widths 10 and 5 give a right edge of 10.
    /// </summary>
    private GlyphInfo ComputeLeftBounds(IReadOnlyList<Element3> a)
    {
        double c, d = double.MaxValue, e = double.MinValue, f = double.MaxValue, g = double.MinValue, j;
        Element3 b;
        GlyphInfo h;
        Point2 i;
        int k;
        for (k = 0; k < a.Count; k = k + 1)
        {
            b = a[k];
            h = b.gnw();
            i = h.uxp();
            if (i.gqz() < d)
            {
                h = b.gnw();
                i = h.uxp();
                d = i.gqz();
            }
            h = b.gnw();
            i = h.uxp();
            if (i.gra() < f)
            {
                h = b.gnw();
                i = h.uxp();
                f = i.gra();
            }
            h = b.gnw();
            i = h.uxp();
            c = i.gqz();
            h = b.gnw();
            j = c + h.uxr();
            if (j > e)
                e = j;
            h = b.gnw();
            i = h.uxm();
            if (i.gra() > g)
            {
                h = b.gnw();
                i = h.uxm();
                g = i.gra();
            }
        }
        return new GlyphInfo(d, f, e, g);
    }
    /// <summary>
    /// Right is the mirror of Left. X is measured from uxp minus uxr, and the extremes are swapped.
    /// </summary>
    private GlyphInfo ComputeRightBounds(IReadOnlyList<Element3> a)
    {
        double c, d = double.MinValue, e = double.MinValue, f = double.MaxValue, g = double.MaxValue, j;
        Element3 b;
        GlyphInfo h;
        Point2 i;
        int k;
        for (k = 0; k < a.Count; k = k + 1)
        {
            b = a[k];
            h = b.gnw();
            i = h.uxp();
            if (i.gqz() > d)
            {
                h = b.gnw();
                i = h.uxp();
                d = i.gqz();
            }
            h = b.gnw();
            i = h.uxp();
            if (i.gra() > e)
            {
                h = b.gnw();
                i = h.uxp();
                e = i.gra();
            }
            h = b.gnw();
            i = h.uxp();
            c = i.gqz();
            h = b.gnw();
            j = c - h.uxr();
            if (j < f)
                f = j;
            h = b.gnw();
            i = h.uxn();
            if (i.gra() < g)
            {
                h = b.gnw();
                i = h.uxn();
                g = i.gra();
            }
        }
        return new GlyphInfo(d, e, f, g);
    }
    /// <summary>
    /// Down: width is added with uxs along X, the Y range comes from uxp and uxo, and the four
    /// corners are built explicitly.
    /// </summary>
    private GlyphInfo ComputeDownBounds(IReadOnlyList<Element3> a)
    {
        double c, d = double.MaxValue, e = double.MaxValue, f = double.MinValue, g = double.MinValue, j;
        Element3 b;
        GlyphInfo h;
        Point2 i;
        int k;
        for (k = 0; k < a.Count; k = k + 1)
        {
            b = a[k];
            h = b.gnw();
            i = h.uxp();
            if (i.gqz() < d)
            {
                h = b.gnw();
                i = h.uxp();
                d = i.gqz();
            }
            h = b.gnw();
            i = h.uxo();
            if (i.gra() < e)
            {
                h = b.gnw();
                i = h.uxo();
                e = i.gra();
            }
            h = b.gnw();
            i = h.uxp();
            c = i.gqz();
            h = b.gnw();
            j = c + h.uxs();
            if (j > f)
                f = j;
            h = b.gnw();
            i = h.uxp();
            if (i.gra() > g)
            {
                h = b.gnw();
                i = h.uxp();
                g = i.gra();
            }
        }
        return new GlyphInfo(new Point2(f, g), new Point2(f, e), new Point2(d, g), new Point2(d, e));
    }
    /// <summary>
    /// Up mirrors Down, subtracting uxs from uxp's X.
    /// </summary>
    private GlyphInfo ComputeUpBounds(IReadOnlyList<Element3> a)
    {
        double c, d = double.MaxValue, e = double.MinValue, f = double.MaxValue, g = double.MinValue, j;
        Element3 b;
        GlyphInfo h;
        Point2 i;
        int k;
        for (k = 0; k < a.Count; k = k + 1)
        {
            b = a[k];
            h = b.gnw();
            i = h.uxp();
            if (i.gqz() > e)
            {
                h = b.gnw();
                i = h.uxp();
                e = i.gqz();
            }
            h = b.gnw();
            i = h.uxp();
            if (i.gra() < f)
            {
                h = b.gnw();
                i = h.uxp();
                f = i.gra();
            }
            h = b.gnw();
            i = h.uxp();
            c = i.gqz();
            h = b.gnw();
            j = c - h.uxs();
            if (j < d)
                d = j;
            h = b.gnw();
            i = h.uxo();
            if (i.gra() > g)
            {
                h = b.gnw();
                i = h.uxo();
                g = i.gra();
            }
        }
        return new GlyphInfo(new Point2(d, f), new Point2(d, g), new Point2(e, f), new Point2(e, g));
    }
    /// <summary>
    /// Computes a box around every corner of every line, then tries its four corner rotations. It
    /// keeps the rotation whose uxt angle is closest to the direction of the last line's uxp to uxo
    /// edge.
    /// </summary>
    private GlyphInfo ComputeMixedBounds(IReadOnlyList<Element3> a)
    {
        double b, d;
        var f = a.SelectMany(g => new[] { g.gnw().uxp(), g.gnw().uxo(), g.gnw().uxm(), g.gnw().uxn() });
        GlyphInfo e = BoundsCalculator.tzt(f);
        Element3 h;
        double j, k;
        GlyphInfo c, i = new GlyphInfo(e.uxp(), e.uxm(), e.uxo(), e.uxn()), l = new GlyphInfo(e.uxo(), e.uxp(), e.uxn(), e.uxm()), m = new GlyphInfo(e.uxn(), e.uxo(), e.uxm(), e.uxp());
        h = a[a.Count - 1];
        c = h.gnw();
        Point2 aa = c.uxp();
        c = h.gnw();
        j = MathUtil.vys(MathUtil.vyp(aa, c.uxo()));
        // vys is applied to the difference before the absolute value, so the comparisons use the
        // reduced difference.
        b = Math.Abs(MathUtil.vys(e.uxt() - j));
        k = Math.Abs(MathUtil.vys(i.uxt() - j));
        if (k < b)
        {
            b = k;
            e = i;
        }
        d = Math.Abs(MathUtil.vys(l.uxt() - j));
        if (d < b)
        {
            b = d;
            e = l;
        }
        if (Math.Abs(MathUtil.vys(m.uxt() - j)) < b) e = m;
        return e;
    }
    public void MoveCursor(int a)
    {
        if (a < -1)
            throw new ArgumentException("Must be or greater than -1", "displayListNumber");
        this.SetCursor(a);
    }
    public override String ToString()
    {
        return this.GetJoinedText();
    }
}
