/// <summary>
/// The element shapes ElementKind2 describes, in the order its kinds are created.
/// </summary>
internal enum ShapeKind
{
    Point,
    Line,
    Triangle,
    Quadrilateral,
    Tetrahedron,
    Pyramid,
    Wedge,
    Hexahedron,
    Pentahedron,
    Septahedron,
    Octahedron,
    Nonahedron,
    Decahedron,
    Hendecahedron,
    Dodecahedron,
    Quadratic,
    QuadraticTriangle,
    QuadraticTetrahedron,
    QuadraticHexahedron
}
