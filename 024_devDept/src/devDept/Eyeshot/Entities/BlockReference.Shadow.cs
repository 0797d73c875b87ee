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
        /// Draws the entities of the referenced block through <paramref name="callBack"/>, placed
        /// by this reference: the reference goes on the parents and its transformation on the
        /// model view while they are drawn. A block missing from the collection draws nothing.
        /// </summary>
        internal void Draw(Control.Workspace.DrawEntitiesParams drawParams, Control.WorkspaceDrawCallback callBack)
        {
            if (drawParams.Blocks == null || !drawParams.Blocks.TryGetValue(BlockName, out Block block))
                return;

            IList<Entity> entList = drawParams.entList;
            RenderContextBase renderContext = drawParams.DrawParams.RenderContext;

            drawParams.DrawParams.Parents.Push(this);
            renderContext?.PushModelView();
            renderContext?.MultMatrixModelView(Transformation);
            drawParams.entList = block.Entities;

            callBack(drawParams);

            drawParams.entList = entList;
            renderContext?.PopModelView();
            drawParams.DrawParams.Parents.Pop();
        }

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
