/*
 * Merges a non-empty list of text lines into one block with joined text, one shared alignment and
 * a single bounding rectangle. The constructor checks whether every line reports the same
 * alignment and then picks a matching bounds routine. A single line keeps its own rectangle, text
 * and alignment. Left, Right, Down and Up each sweep the lines once, tracking running minimums and
 * maximums of corner coordinates, while Mixed fits a box around all corners and chooses among
 * orderings of it. A cursor starts at -1 and can only be moved to -1 or above.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class CompositeBounds
{
    /// <summary>
    /// Placed between line texts in the joined text; it defaults to a newline, so lines "a" and "b"
    /// join to "a\nb".
    /// </summary>
    public readonly String Separator;
    private readonly String joinedText;
    private readonly Alignment commonAlignment;
    private readonly PdfRectangle bounds;
    private readonly IReadOnlyList<Element3> items;
    private int cursor;
    public CompositeBounds(IReadOnlyList<Element3> a, String b = "\n")
    {
        if (a == null)
            throw new ArgumentNullException("textLines");
        if (a.Count == 0)
            throw new ArgumentException("Text lines cannot be empty.", "textLines");
        Separator = b;
        this.SetCursor(-1);
        items = a;
        // A single line needs no merging, so its own values are used even when its alignment is
        // Mixed.
        if (a.Count == 1)
        {
            bounds = a[0].gnw();
            joinedText = a[0].gnu();
            commonAlignment = a[0].gnv();
        }
        else
        {
            // Starts from the first line's alignment and falls back to Mixed at the first line
            // that differs; a first line that is already Mixed skips the scan.
            Alignment alignment = a[0].gnv();
            if (alignment != Alignment.Mixed)
                foreach (var i in a)
                    if (i.gnv() != alignment)
                    {
                        alignment = Alignment.Mixed;
                        break;
                    }
            // Mixed, and any alignment without its own case, goes to ComputeMixedBounds.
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
    public PdfRectangle GetBounds()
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
    /// Left: the minimum of BottomLeft's X and Y, the maximum of BottomLeft X plus Width, and the maximum of TopLeft's
    /// Y. For example, lines starting at x=0 and x=2 with widths 10 and 5 give a right edge of 10.
    /// </summary>
    private PdfRectangle ComputeLeftBounds(IReadOnlyList<Element3> a)
    {
        // d and f track the minimum X and Y, e the largest right edge and g the largest top; they
        // start at the opposite extremes so the first line's values replace them.
        double c, d = double.MaxValue, e = double.MinValue, f = double.MaxValue, g = double.MinValue, j;
        Element3 b;
        PdfRectangle h;
        Point2 i;
        int k;
        for (k = 0; k < a.Count; k = k + 1)
        {
            b = a[k];
            h = b.gnw();
            i = h.BottomLeft;
            if (i.X < d)
            {
                h = b.gnw();
                i = h.BottomLeft;
                d = i.X;
            }
            h = b.gnw();
            i = h.BottomLeft;
            if (i.Y < f)
            {
                h = b.gnw();
                i = h.BottomLeft;
                f = i.Y;
            }
            h = b.gnw();
            i = h.BottomLeft;
            c = i.X;
            h = b.gnw();
            j = c + h.Width;
            if (j > e)
                e = j;
            h = b.gnw();
            i = h.TopLeft;
            if (i.Y > g)
            {
                h = b.gnw();
                i = h.TopLeft;
                g = i.Y;
            }
        }
        // The four values go to the constructor in the order min X, min Y, max right edge, max
        // top.
        return new PdfRectangle(d, f, e, g);
    }
    /// <summary>
    /// Right is the mirror of Left. X is measured from BottomLeft minus Width, and the extremes are swapped.
    /// </summary>
    private PdfRectangle ComputeRightBounds(IReadOnlyList<Element3> a)
    {
        // Here d tracks the largest BottomLeft.X, e the largest BottomLeft.Y, f the smallest X
        // minus Width and g the smallest TopRight.Y.
        double c, d = double.MinValue, e = double.MinValue, f = double.MaxValue, g = double.MaxValue, j;
        Element3 b;
        PdfRectangle h;
        Point2 i;
        int k;
        for (k = 0; k < a.Count; k = k + 1)
        {
            b = a[k];
            h = b.gnw();
            i = h.BottomLeft;
            if (i.X > d)
            {
                h = b.gnw();
                i = h.BottomLeft;
                d = i.X;
            }
            h = b.gnw();
            i = h.BottomLeft;
            if (i.Y > e)
            {
                h = b.gnw();
                i = h.BottomLeft;
                e = i.Y;
            }
            h = b.gnw();
            i = h.BottomLeft;
            c = i.X;
            h = b.gnw();
            // Example: lines at x=10 with width 4 and x=8 with width 6 give 6 and 2, so f ends at
            // 2 while d ends at 10.
            j = c - h.Width;
            if (j < f)
                f = j;
            h = b.gnw();
            i = h.TopRight;
            if (i.Y < g)
            {
                h = b.gnw();
                i = h.TopRight;
                g = i.Y;
            }
        }
        return new PdfRectangle(d, e, f, g);
    }
    /// <summary>
    /// Down: width is added with Height along X, the Y range comes from BottomLeft and BottomRight, and the four
    /// corners are built explicitly.
    /// </summary>
    private PdfRectangle ComputeDownBounds(IReadOnlyList<Element3> a)
    {
        // d is the minimum BottomLeft.X, e the minimum BottomRight.Y, f the maximum of
        // BottomLeft.X plus Height, and g the maximum BottomLeft.Y.
        double c, d = double.MaxValue, e = double.MaxValue, f = double.MinValue, g = double.MinValue, j;
        Element3 b;
        PdfRectangle h;
        Point2 i;
        int k;
        for (k = 0; k < a.Count; k = k + 1)
        {
            b = a[k];
            h = b.gnw();
            i = h.BottomLeft;
            if (i.X < d)
            {
                h = b.gnw();
                i = h.BottomLeft;
                d = i.X;
            }
            h = b.gnw();
            i = h.BottomRight;
            if (i.Y < e)
            {
                h = b.gnw();
                i = h.BottomRight;
                e = i.Y;
            }
            h = b.gnw();
            i = h.BottomLeft;
            c = i.X;
            h = b.gnw();
            // Height extends along X for this alignment, so a line at x=5 with height 12 reaches
            // 17.
            j = c + h.Height;
            if (j > f)
                f = j;
            h = b.gnw();
            i = h.BottomLeft;
            if (i.Y > g)
            {
                h = b.gnw();
                i = h.BottomLeft;
                g = i.Y;
            }
        }
        // Corners are passed as (max X, max Y), (max X, min Y), (min X, max Y), (min X, min Y).
        return new PdfRectangle(new Point2(f, g), new Point2(f, e), new Point2(d, g), new Point2(d, e));
    }
    /// <summary>
    /// Up mirrors Down, subtracting Height from BottomLeft's X.
    /// </summary>
    private PdfRectangle ComputeUpBounds(IReadOnlyList<Element3> a)
    {
        // d is the minimum of BottomLeft.X minus Height, e the maximum BottomLeft.X, f the minimum
        // BottomLeft.Y and g the maximum BottomRight.Y.
        double c, d = double.MaxValue, e = double.MinValue, f = double.MaxValue, g = double.MinValue, j;
        Element3 b;
        PdfRectangle h;
        Point2 i;
        int k;
        for (k = 0; k < a.Count; k = k + 1)
        {
            b = a[k];
            h = b.gnw();
            i = h.BottomLeft;
            if (i.X > e)
            {
                h = b.gnw();
                i = h.BottomLeft;
                e = i.X;
            }
            h = b.gnw();
            i = h.BottomLeft;
            if (i.Y < f)
            {
                h = b.gnw();
                i = h.BottomLeft;
                f = i.Y;
            }
            h = b.gnw();
            i = h.BottomLeft;
            c = i.X;
            h = b.gnw();
            j = c - h.Height;
            if (j < d)
                d = j;
            h = b.gnw();
            i = h.BottomRight;
            if (i.Y > g)
            {
                h = b.gnw();
                i = h.BottomRight;
                g = i.Y;
            }
        }
        // Corners are passed as (min X, min Y), (min X, max Y), (max X, min Y), (max X, max Y).
        return new PdfRectangle(new Point2(d, f), new Point2(d, g), new Point2(e, f), new Point2(e, g));
    }
    /// <summary>
    /// Computes a box around every corner of every line, then tries its four corner rotations. It
    /// keeps the rotation whose Rotation angle is closest to the direction of the last line's BottomLeft to BottomRight
    /// edge.
    /// </summary>
    private PdfRectangle ComputeMixedBounds(IReadOnlyList<Element3> a)
    {
        double b, d;
        // Collects all four corners of each line, so n lines give 4n points for
        // BoundsCalculator.tzt.
        var f = a.SelectMany(g => new[] { g.gnw().BottomLeft, g.gnw().BottomRight, g.gnw().TopLeft, g.gnw().TopRight });
        PdfRectangle e = BoundsCalculator.tzt(f);
        Element3 h;
        double j, k;
        // i, l and m reorder e's corners; together with e they are the four candidates compared
        // below.
        PdfRectangle c, i = new PdfRectangle(e.BottomLeft, e.TopLeft, e.BottomRight, e.TopRight), l = new PdfRectangle(e.BottomRight, e.BottomLeft, e.TopRight, e.TopLeft), m = new PdfRectangle(e.TopRight, e.BottomRight, e.TopLeft, e.BottomLeft);
        // Only the last line sets the reference angle j.
        h = a[a.Count - 1];
        c = h.gnw();
        Point2 aa = c.BottomLeft;
        c = h.gnw();
        j = MathUtil.vys(MathUtil.vyp(aa, c.BottomRight));
        b = Math.Abs(MathUtil.vys(e.Rotation - j));
        k = Math.Abs(MathUtil.vys(i.Rotation - j));
        // Strict comparisons mean that a tie keeps the earlier candidate, with candidates checked
        // in the order e, i, l, m.
        if (k < b)
        {
            b = k;
            e = i;
        }
        d = Math.Abs(MathUtil.vys(l.Rotation - j));
        if (d < b)
        {
            b = d;
            e = l;
        }
        if (Math.Abs(MathUtil.vys(m.Rotation - j)) < b) e = m;
        return e;
    }
    /// <summary>
    /// Accepts -1 or any larger value with no upper limit; -2 or less throws ArgumentException.
    /// </summary>
    public void MoveCursor(int a)
    {
        if (a < -1)
            throw new ArgumentException("Must be or greater than -1", "displayListNumber");
        this.SetCursor(a);
    }
    /// <summary>
    /// Returns the joined text, so the block's string form matches GetJoinedText.
    /// </summary>
    public override String ToString()
    {
        return this.GetJoinedText();
    }
}
