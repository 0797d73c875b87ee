using System.Collections.Generic;
using System;
using devDept.Geometry;
using devDept.Eyeshot.Control;

namespace devDept.Eyeshot.Entities
{
    public partial class BlockReference
    {
        /// <summary>
        /// The transformation that places the entities of the block: the block base point is
        /// moved to the origin, then <see cref="Transformation"/> applies.
        /// </summary>
        public Transformation GetFullTransformation(BlockKeyedCollection blocks)
        {
            return GetFullTransformation(blocks, null);
        }

        /// <summary>
        /// Draws the entities of the block through <paramref name="callback"/>, placed by this
        /// reference, with this reference on top of the parents.
        /// </summary>
        internal void Draw<T>(T myParams, Environment.drawCallback<T> callback) where T : Environment.DrawEntitiesParams
        {
            DrawBlockEntities(myParams, myParams.GfxParams, () => callback(myParams));
        }

        /// <summary>
        /// Draws the entities of the block for selection through <paramref name="callback"/>, placed
        /// by this reference, with this reference on top of the parents.
        /// </summary>
        internal void DrawForSelection<T>(Environment.DrawForSelectionParams<T> myParams, Environment.drawForSelectionCallback<T> callback) where T : Entity
        {
            DrawBlockEntities(myParams, myParams.GfxParams, () => callback(myParams));
        }

        private void DrawBlockEntities<T>(Environment.DrawBaseParams<T> myParams, DrawParams gfxParams, Action draw) where T : Entity
        {
            Environment environment = myParams.Environment;
            if (!environment.Blocks.TryGetValue(BlockName, out Block block))
                return;

            IList<T> entities = myParams.entList;
            var renderContext = gfxParams.RenderContext ?? environment.renderContext;

            renderContext.PushModelView();
            renderContext.MultMatrixModelView(GetFullTransformation(environment.Blocks));
            gfxParams.Parents.Push(this);
            myParams.entList = (IList<T>)block.Entities;

            draw();

            myParams.entList = entities;
            gfxParams.Parents.Pop();
            renderContext.PopModelView();
        }

        /// <summary>
        /// While the reference is the one entered for editing: its full transformation composed
        /// with the ones of the references entered before it (outermost on the left). Null
        /// before it is entered.
        /// </summary>
        public Transformation AccumulatedParentsTransform { get; private set; }

        /// <summary>
        /// Gives a copy of a nested reference the full placement composed for it down to the world,
        /// read back through <see cref="AccumulatedParentsTransform"/>.
        /// </summary>
        internal void AccumulateTransformation(Transformation transformation)
        {
            AccumulatedParentsTransform = transformation;
        }

        /// <summary>
        /// Draws the entities of the block for selection through <paramref name="callBack"/>, placed
        /// by the reference and with the reference on top of the parents of the draw; the list
        /// drawn, the parents and the model view are given back afterwards.
        /// </summary>
        internal void DrawForSelection(Control.Workspace.DrawEntitiesParams myParams, Control.WorkspaceDrawForSelectionCallback callBack)
        {
            Block block;
            if (myParams.Blocks == null || !myParams.Blocks.TryGetValue(BlockName, out block))
                return;

            Graphics.RenderContextBase renderContext = myParams.DrawParams.RenderContext;
            Stack<BlockReference> parents = myParams.DrawParams.Parents;
            IList<Entity> entities = myParams.entList;

            parents?.Push(this);
            renderContext.PushModelView();
            renderContext.MultMatrixModelView(GetFullTransformation(myParams.Blocks));
            myParams.entList = block.Entities;

            callBack(myParams);

            myParams.entList = entities;
            renderContext.PopModelView();
            parents?.Pop();
        }

        /// <summary>
        /// Takes over what the reference entered before it has accumulated, when it is entered
        /// inside <paramref name="parent"/>; a null parent means it is entered at the root level.
        /// </summary>
        internal void PropagateParentAttributes(BlockReference parent, Control.Workspace workspace)
        {
            Transformation full = GetFullTransformation(workspace.Blocks);
            AccumulatedParentsTransform = parent?.AccumulatedParentsTransform == null ? full : parent.AccumulatedParentsTransform * full;
        }

        /// <summary>
        /// Adds to <paramref name="names"/> the name of the block this reference points to and,
        /// when <paramref name="nested"/>, the names of the blocks its block references in turn,
        /// each name once.
        /// </summary>
        internal void GetBlocksNamesInternal(BlockKeyedCollection blocks, List<string> names, bool nested)
        {
            if (names.Contains(BlockName))
                return;

            names.Add(BlockName);

            if (!nested || !blocks.Contains(BlockName))
                return;

            foreach (Entity entity in blocks[BlockName].Entities)
            {
                if (entity is BlockReference br)
                    br.GetBlocksNamesInternal(blocks, names, true);
            }
        }

        /// <summary>
        /// Collects the entities of this reference's block that the selection polygon of
        /// <paramref name="frustumParams"/> picks, through <paramref name="collect"/>, with this
        /// reference on top of the parents and its transformation applied; the parents and the
        /// transformation are put back afterwards.
        /// </summary>
        internal void GetEntitiesInPolygon(FrustumParams frustumParams, bool selectableOnly, out SelectedItem[] selItems, IsInScreenDelegate isInsideFrustum, bool withPreselect, CollectItemsDelegate collect)
        {
            BlockKeyedCollection blocks = frustumParams.Blocks ?? frustumParams.Workspace.Blocks;
            Transformation previous = frustumParams.Transformation;
            Transformation full = GetFullTransformation(blocks);

            frustumParams.Transformation = previous == null ? full : previous * full;
            frustumParams.Parents.Push(this);

            try
            {
                collect(frustumParams, blocks[BlockName].Entities, selectableOnly, out selItems, isInsideFrustum, withPreselect);
            }
            finally
            {
                frustumParams.Parents.Pop();
                frustumParams.Transformation = previous;
            }

            if (selItems == null)
                selItems = new SelectedItem[0];
        }

        /// <summary>
        /// Collects the items of <paramref name="entities"/> a selection frustum picks; returns their indices.
        /// </summary>
        internal delegate int[] CollectItemsDelegate(FrustumParams frustumParams, IList<Entity> entities, bool selectableOnly, out SelectedItem[] selItems, IsInScreenDelegate isInsideFrustum, bool withPreselect);

        /// <summary>
        /// The box of the block's entities placed by this reference and by the traversal
        /// transformation, nested references included. With nothing to bound, boxMin stays at
        /// MaxValue and boxMax at MinValue.
        /// </summary>
        internal void GetBlockBoundingBox(TraversalParams data, out Point3D boxMin, out Point3D boxMax)
        {
            boxMin = Point3D.MaxValue;
            boxMax = Point3D.MinValue;
            Transformation placement = GetFullTransformation(data.Blocks);
            CombineBlockBox(data.Blocks, data.Transformation != null ? data.Transformation * placement : placement, boxMin, boxMax);
        }

        private void CombineBlockBox(BlockKeyedCollection blocks, Transformation xform, Point3D boxMin, Point3D boxMax)
        {
            foreach (Entity entity in blocks[BlockName].Entities)
            {
                if (entity is BlockReference reference)
                    reference.CombineBlockBox(blocks, xform * reference.GetFullTransformation(blocks), boxMin, boxMax);
                else
                    entity.CombineBoundingBox(xform, boxMin, boxMax);
            }
        }
    }
}
