using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Draws the entities into the planar shadow pass.
    /// </summary>
    internal static class ShadowHelper
    {
        /// <summary>
        /// Draws only the entities whose layer is visible and that are visible under the current parents.
        /// </summary>
        internal static void DrawTrianglesForPlanarShadow(RenderParams renderParams, IList<Entity> entities)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                var ent = entities[i];
                if (renderParams.Layers[ent.LayerName].Visible && ent.GetVisibility(renderParams.Parents))
                    ent.DrawForShadow(renderParams);
            }
        }
    }
}
