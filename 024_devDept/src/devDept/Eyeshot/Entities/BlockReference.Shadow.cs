using System.Collections.Generic;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The block reference drawn by the workspace's entity passes.
    /// </summary>
    public partial class BlockReference
    {
        /// <summary>
        /// Draws the entities of the referenced block into the shadow map; false when one of them
        /// could not be drawn.
        /// </summary>
        internal bool DrawTrianglesForShadowMap(Control.Workspace.DrawEntitiesParams drawParams)
        {
            bool solved = true;
            Draw(drawParams, p => solved = p.Workspace.DrawEntitiesForShadowMap(p));
            return solved;
        }
    }
}
