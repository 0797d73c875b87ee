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
    }
}
