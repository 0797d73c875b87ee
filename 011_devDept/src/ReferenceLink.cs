/*
 * Curve element that keeps the index read from its command and, on Reset, looks that index up
 * among the loaded curves to obtain a SourceNode.
 */
using System.Collections.Generic;

internal sealed class ReferenceLink : Element2
{
    private SourceNode curveRef;
    private int curveIndex = -1;

    internal ReferenceLink(CommandNode c, Dictionary<int, Element2> loadedCurves, ref int linesCount, bool loadNormals) :
        base(c.Index, c.Name, string.Empty, loadedCurves, ref linesCount, loadNormals)
    {
        curveRef = null;
        curveIndex = c.GetInt(0, 0);
    }

    internal override void Reset(Dictionary<int, Element2> loadedCurves, bool dummy)
    {
        Element2 cvRef = Element2.Find(curveIndex, loadedCurves);
        // A found element of another type sets curveRef to null; an index that is not found leaves
        // it as it was.
        if (cvRef != null)
            curveRef = (object)cvRef as SourceNode;
    }
}
