/*
 * Bundles four output lists for contours, two link sets and flags, each starting empty on every
 * new instance.
 */
using System.Collections.Generic;

internal sealed class ResultBuffers
{
    public List<Contour> Items = new List<Contour>();
    public List<Link2> Primary = new List<Link2>();
    public List<Link2> Secondary = new List<Link2>();
    public List<bool> Flags = new List<bool>();
}
