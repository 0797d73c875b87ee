using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        /// <summary>
        /// A reference to the open block at its base point, placed by the transformation of the
        /// current block reference when there is one; it needs no regeneration.
        /// </summary>
        internal BlockReference CreateOpenBlockReference()
        {
            Block openBlock = OpenBlock;

            Transformation t = new Translation(openBlock.BasePoint.X, openBlock.BasePoint.Y, openBlock.BasePoint.Z);
            if (CurrentTransformation != null)
                t = CurrentTransformation * t;

            return new BlockReference(t, openBlock.Name) { RegenMode = regenType.NotNeeded };
        }

        /// <summary>
        /// Drops the convex hulls of the blocks; a full invalidation also cancels the background
        /// vertex extraction that builds them.
        /// </summary>
        internal void ClearConvexHulls(bool invalidateAll)
        {
            if (invalidateAll)
                BackgroundTraversal.GetInstance().Cancel();

            foreach (Block item in Blocks)
                item.ConvexHull = null;
        }
    }
}
