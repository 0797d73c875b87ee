using System.Collections.Generic;
using System;
using devDept.Geometry;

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
            Point3D basePoint = blocks[BlockName].BasePoint;

            return Transformation * new Translation(-basePoint.X, -basePoint.Y, -basePoint.Z);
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
    }
}
