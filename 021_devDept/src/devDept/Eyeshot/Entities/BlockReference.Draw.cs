using devDept.Eyeshot.Control;

namespace devDept.Eyeshot.Entities
{
    public partial class BlockReference
    {
        /// <summary>
        /// Draws the entities of the block through <paramref name="callback"/>, placed by this
        /// reference: the reference joins the parents, its transformation is applied to the model
        /// view, and its entities are drawn selected when it is. Everything is put back after.
        /// </summary>
        internal void Draw(Workspace.DrawEntitiesParams data, WorkspaceDrawCallback callback)
        {
            DrawParams drawParams = data.DrawParams;
            System.Collections.Generic.IList<Entity> entList = data.entList;
            bool parentSelected = drawParams.ParentSelected;

            drawParams.ParentSelected = parentSelected || IsSelected(drawParams.Parents, drawParams.SelectionStatus);

            drawParams.RenderContext.PushModelView();
            drawParams.RenderContext.MultMatrixModelView(GetFullTransformation(data.Blocks));

            drawParams.Parents.Push(this);
            drawParams.FullParents?.Push(this);

            data.entList = data.Blocks[BlockName].Entities;
            callback(data);

            data.entList = entList;
            drawParams.FullParents?.Pop();
            drawParams.Parents.Pop();
            drawParams.RenderContext.PopModelView();
            drawParams.ParentSelected = parentSelected;
        }
    }
}
