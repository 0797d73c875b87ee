/// <summary>
/// What a geometry entry of an exchange file holds. ItemGroup marks array cells with the value 8,
/// which is Array here.
/// </summary>
internal enum EdgeKind3
{
    None = 0,
    Curve = 1,
    Line = 2,
    Circle = 3,
    Ellipse = 4,
    Parabola = 5,
    Hyperbola = 6,
    Polyline = 7,
    Array = 8,
    BSplineCurve,
    RationalBSplineCurve,
    BezierCurve,
    TrimmedCurve,
    SurfaceCurve,
    WrappedCurve,
    CurveGroup,
    Point,
    Direction,
    Dimension,
    Face,
    Loop,
    Function,
    Call,
    Geometry,
    IndexList,
    Reference,
    Reporting,
    Spectral,
    Wrapped
}
