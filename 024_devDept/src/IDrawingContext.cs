/*
 * A drawing target that callers drive with path construction calls, fill and stroke calls, and
 * image, glyph and shape drawing. It also declares setters for scale, offsets, spacing, dash
 * pattern, limit, clip rule, rotation, skew and transforms. Save, Restore and GetDepth are
 * declared alongside getters for a current point and a text matrix state, and Load reads from a
 * byte stream.
 */
using System.Collections.Generic;

internal interface IDrawingContext
{
    DoublePoint GetCurrentPath();

    void SetCurrentPath(DoublePoint point);

    TextMatrixState<TransformMatrix> GetCurrentState();

    int GetDepth();

    void Save();

    void Restore();

    void Load(IByteStream2 stream);

    void DrawRuns(IReadOnlyList<Expression2> runs);

    void FillGlyph(InternedString name);

    void BeginGroup();

    DoublePoint? GetOpacity();

    void SetAntialias(bool enabled);

    void DrawImage(BooleanFormat descriptor, bool flag);

    void DrawImageScaled(BooleanFormat descriptor, bool flag);

    /// <summary>
    /// Path coordinates are double, whereas SetScale, SetOffsetX and SetOffsetY take decimal, so
    /// values passed between them need an explicit conversion.
    /// </summary>
    void MoveTo(double x, double y);

    void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3);

    void QuadTo(double x1, double y1, double x2, double y2);

    void LineTo(double x, double y);

    void ArcTo(double x1, double y1, double x2, double y2);

    void ClosePath();

    void NewPath();

    void DrawSegment(InternedString first, InternedString second, PropertyMap properties);

    void FillPath();

    void DrawOutline(InternedString name);

    void StrokePath();

    void SetResources(IReadOnlyDictionary<InternedString, Expression2> resources);

    void DrawBytes(IReadOnlyList<byte> bytes);

    void DrawShape(BooleanFormat descriptor);

    void SetScale(decimal scale);

    void ApplyEffect(LineCap cap);

    void ApplyFilter(WeightedSeries data);

    void ApplyMask(LineJoin join);

    void SetOffsetX(decimal offset);

    void SetOffsetY(decimal offset);

    void Reset();

    void SetSpacing(InternedString name, double spacing);

    void SetWidth(double width);

    void SetHeight(double height);

    void ApplyTransformMatrix(PaintMode matrix);

    void Rotate(double angle);

    void Skew(double angle);

    void SetDashPattern(double[] pattern);

    void SetLimit(double limit);

    void SetClipRule(InternedString rule);
}
