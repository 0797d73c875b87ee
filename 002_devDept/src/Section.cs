/*
 * Holds five collaborators passed in at construction and exposes them through getters, and answers
 * canvas queries through SolverOptions. ComputeBounds takes horizontal and vertical scales for the
 * string from MatrixSource and asks the CharStringFont in the resource map for a result. It uses
 * that result's own bounds when present. Otherwise it builds a rectangle at the origin from the
 * result's tolerance and the canvas height. Subclasses can override the two virtual scale methods
 * to vary scaling per string.
 */
using System;

class Section
{
    internal Section(SolverOptions a, MatrixSource b, IStringTable c, Either<ShapeRecipeTable, CharStringFont> d, NameTableBase e)
    {
        canvas = a;
        matrixSource = b;
        fontSource = c;
        resourceMap = d;
        nameTable = e;
    }

    readonly SolverOptions canvas;
    readonly MatrixSource matrixSource;
    readonly IStringTable fontSource;
    readonly Either<ShapeRecipeTable, CharStringFont> resourceMap;
    readonly NameTableBase nameTable;

    internal SolverOptions GetCanvas() => canvas;

    internal MatrixSource GetMatrixSource() => matrixSource;

    internal IStringTable GetFontSource() => fontSource;

    internal Either<ShapeRecipeTable, CharStringFont> GetResourceMap() => resourceMap;

    public NameTableBase GetNameTable() => nameTable;

    public PdfMatrix GetCanvasTransform() => GetCanvas().GetTolerance();

    public string GetCanvasName() => GetCanvas()?.GetSource();

    /// <summary>
    /// A null canvas gives a scale of zero instead of throwing.
    /// </summary>
    public decimal GetCanvasScale() => GetCanvas()?.GetMinimum() ?? decimal.Zero;

    /// <summary>
    /// Throws when the map holds a ShapeRecipeTable and returns null when it holds no CharStringFont.
    /// </summary>
    public PdfRectangle? ComputeBounds(string a)
    {
        // Both scales are computed before the resource map is checked, so overrides run even when
        // the method then throws or returns null.
        var c = GetHorizontalScale(a);
        var d = GetVerticalScale(a);
        if (GetResourceMap().__nc674e6171e318afe1637d2e8(out ShapeRecipeTable _))
            throw new NotImplementedException(StringTable.plg(-908892037));
        if (!GetResourceMap().__n078bcf3e70929273e6496fcd(out CharStringFont f))
            return null;
        var b = f.gev(a, (double) c, (double) d);
        var e = b.GetValue().fip();
        {
            if (e.HasValue)
                return e;
        }
        {
            var h = GetCanvas().GetOffset();
            var m = 0.0;
            var n = 0.0;
            var i = b.GetTolerance();
            // In the fallback the width is the tolerance, or 0 when it is null. For example,
            // tolerance 12.5 and canvas offset height 10 give a rectangle at (0,0) sized 12.5 by
            // 10.
            return new PdfRectangle(m, n, i.GetValueOrDefault(), h.Height);
        }
    }

    protected virtual decimal GetHorizontalScale(string a) => GetMatrixSource().jjk();

    protected virtual decimal GetVerticalScale(string a) => GetMatrixSource().jjl();
}
