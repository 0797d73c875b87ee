/*
 * Pairs a list of integer indices with silhouette polygon data; both fields are hidden from
 * debugger display.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal struct SilhouetteCache
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IList<int> Indices;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public devDept.Eyeshot.SilhoPolygonData Silhouette;
}
