using System;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// What a selection pass draws into the back buffer and picks: whole entities, their faces,
    /// edges or vertices, sub-curves and sub-contours, sketch items, labels or the manipulator.
    /// Singular and plural names, and the names of the back buffer kinds, stand for the same bit.
    /// </summary>
    [Flags]
    internal enum SelectionFlags
    {
        Entity = 1,
        Entities = Entity,
        EntityIndices = Entity,
        Face = 1 << 1,
        Faces = Face,
        Edge = 1 << 2,
        Edges = Edge,
        Vertex = 1 << 3,
        Vertices = Vertex,
        SubCurve = 1 << 4,
        SubCurves = SubCurve,
        CompositeCurveSubCurves = SubCurve,
        SubContour = 1 << 5,
        SubContours = SubContour,
        RegionSubContours = SubContour,
        SketchPoint = 1 << 6,
        SketchPoints = SketchPoint,
        SketchCurve = 1 << 7,
        SketchCurves = SketchCurve,
        Labels = 1 << 8,
        LabelIndices = Labels,
        Texts = Labels,
        Manipulator = 1 << 9,
        VerticesFrontLayer = 1 << 10,
        FacetIndices = 1 << 11,
        CurveIndices = 1 << 12,
        RegionContours = 1 << 13,
        RegionCurves = 1 << 14,
        Primary = 1 << 15,
        Secondary = 1 << 16
    }

    /// <summary>
    /// The direction of a keyboard pan or rotation step.
    /// </summary>
    internal enum NavigationDirection
    {
        None,
        Left,
        Right,
        Up,
        Down
    }

    /// <summary>
    /// How the curves of a loop are turned into points: regenerated with a chordal tolerance, or
    /// sampled at a fixed length.
    /// </summary>
    internal enum LoopSamplingMode
    {
        Standard,
        ByLength
    }
}
