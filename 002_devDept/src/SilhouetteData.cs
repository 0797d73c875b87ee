/*
 * Pairs a list of int indices with a polygon data object; both fields are hidden from debugger
 * views.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal struct SilhouetteData
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IList<int> Indices;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public devDept.Eyeshot.SilhoPolygonData Polygon;
}
