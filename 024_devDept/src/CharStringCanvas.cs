using System;
using System.Collections.Generic;

/// <summary>
/// The state a Type 1 charstring works on while its glyph outline is built: the operand and
/// PostScript stacks, the paths drawn so far, the current point, flex points, side bearing and
/// width, the font's subroutines and a way to fetch other glyphs (for accented characters).
/// </summary>
internal sealed class CharStringCanvas
{
    private readonly IReadOnlyDictionary<int, FontGlyphCache.GlyphProgram> subroutines;
    private readonly Func<int, IReadOnlyList<VectorPath>> glyphById;
    private readonly Func<string, IReadOnlyList<VectorPath>> glyphByName;
    private readonly OperandStack stack = new OperandStack();
    private readonly OperandStack postScriptStack = new OperandStack();
    private readonly List<VectorPath> paths = new List<VectorPath>();
    private readonly List<DoublePoint> flexPoints = new List<DoublePoint>();
    private DoublePoint currentPoint;
    private bool flexing;
    private double leftSideBearing;
    private double width;

    public CharStringCanvas(IReadOnlyDictionary<int, FontGlyphCache.GlyphProgram> subroutines, Func<int, IReadOnlyList<VectorPath>> glyphById, Func<string, IReadOnlyList<VectorPath>> glyphByName)
    {
        this.subroutines = subroutines ?? throw new ArgumentNullException(nameof(subroutines));
        this.glyphById = glyphById;
        this.glyphByName = glyphByName;
    }

    public OperandStack GetStack() => stack;

    public OperandStack PostScriptStack() => postScriptStack;

    public List<VectorPath> GetPaths() => paths;

    public DoublePoint GetCurrentPoint() => currentPoint;

    public void SetCurrentPoint(DoublePoint point)
    {
        currentPoint = point;
    }

    public bool IsFlexing() => flexing;

    public void SetFlexing(bool value)
    {
        flexing = value;
    }

    public List<DoublePoint> FlexPoints() => flexPoints;

    public void AddFlexPoint(DoublePoint point)
    {
        flexPoints.Add(point);
    }

    public void ClearFlexPoints()
    {
        flexPoints.Clear();
    }

    public double GetLeftSideBearing() => leftSideBearing;

    public void SetLeftSideBearing(double value)
    {
        leftSideBearing = value;
    }

    public double GetWidth() => width;

    public void SetWidth(double value)
    {
        width = value;
    }

    public IReadOnlyDictionary<int, FontGlyphCache.GlyphProgram> GetSubroutines() => subroutines;

    public IReadOnlyList<VectorPath> GetCharacter(int code)
    {
        return glyphById(code);
    }

    public IReadOnlyList<VectorPath> GetCharacter(string name)
    {
        return glyphByName(name);
    }

    public void AddPaths(IEnumerable<VectorPath> newPaths)
    {
        paths.AddRange(newPaths);
    }
}
