/*
 * Adds text data and a cache flag to the base silhouette wire-and-triangle data. The constructor
 * passes the entity, block-reference stack and zoomable flag straight to the base.
 */
using System.Diagnostics;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

internal sealed class SilhouetteWithTextData : devDept.Eyeshot.SilhoWireAndTriangleData
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public devDept.Eyeshot.SilhoTextData[] TextData;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsCached;

    #region Constructors

    public SilhouetteWithTextData(Entity ent, Stack<BlockReference> brStack, bool zoomable)
        : base(ent, brStack, zoomable)
    {
    }

    #endregion // Constructors

}
