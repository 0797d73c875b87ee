using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The block reference that stands for the block the user has entered for editing: the scene
    /// is drawn through it, and callers tell it from ordinary references by its type.
    /// </summary>
    public class ParentBlockReference : BlockReference
    {
        public ParentBlockReference(Transformation transformation, string blockName)
            : base(transformation, blockName)
        {
        }

        public ParentBlockReference(double x, double y, double z, string blockName, double rotationInRadians = 0)
            : base(x, y, z, blockName, rotationInRadians)
        {
        }

        /// <summary>
        /// Sets the box from the boxes the entities of the block already hold, placed by the
        /// reference (and by the traversal transformation, when one is given), without
        /// regenerating them. Leaves the box as it was when the block is not found or has no box.
        /// </summary>
        internal void UpdateBoundingBoxQuick(TraversalParams data)
        {
            Block block;
            if (data.Blocks == null || !data.Blocks.TryGetValue(BlockName, out block))
                return;

            Transformation placement = GetFullTransformation(data.Blocks, data.Transformation);
            Point3D min = new Point3D(double.MaxValue, double.MaxValue, double.MaxValue);
            Point3D max = new Point3D(double.MinValue, double.MinValue, double.MinValue);
            bool any = false;

            foreach (Entity ent in block.Entities)
                any |= ent.CombineBoundingBox(placement, min, max);

            if (any)
            {
                boxMin = min;
                boxMax = max;
            }
        }
    }
}
