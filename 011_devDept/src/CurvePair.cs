/*
 * Holds left and right contour lists, both created empty so callers can add to them directly.
 */
using System.Collections.Generic;

internal sealed class CurvePair
{
    public List<Contour> LeftCurves = new List<Contour>();
    public List<Contour> RightCurves = new List<Contour>();
}
