/// <summary>
/// Kind of a conic from its coefficients (QuadricCurve.ClassifyConic): ellipse (IL), hyperbola
/// (NL), parabola (IP), or undefined for degenerate conics.
/// </summary>
internal enum BodyType
{
    BD_TYPE_UNDEF,
    BD_TYPE_IL,
    BD_TYPE_NL,
    BD_TYPE_IP,
}
