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
