/// <summary>
/// Eighteen codes from 0 to 17, with NONE first and ERROR last; the vertex, edge and facet variants
/// are grouped in between.
/// </summary>
internal enum SelectionKind
{
    NONE = 0,
    VERTEX = 1,
    VERTEX_CYL = 2,
    EDGE = 3,
    EDGE_HORIZ = 4,
    EDGE_SHAFT = 5,
    EDGE_HORIZ_CYL = 6,
    EDGE_HORIZ_TOR = 7,
    EDGE_BALL = 8,
    EDGE_POS = 9,
    EDGE_NEG = 10,
    EDGE_CYL = 11,
    EDGE_CONE = 12,
    EDGE_CONE_BASE = 13,
    FACET = 14,
    FACET_TIP = 15,
    FACET_CYL = 16,
    ERROR = 17,
}
