using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class ParentBlockReference
    {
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

            Transformation placement = GetFullTransformation(data.Blocks);
            if (data.Transformation != null)
                placement = data.Transformation * placement;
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
