using System.Collections.Generic;
using devDept.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// A cylindrical face of a mate: the frame of the cylinder, whose Z axis is its axis, in
    /// assembly space.
    /// </summary>
    internal class CylindricalConstraintData : PlanarConstraintData
    {
        public CylindricalConstraintData(CylindricalSurf cylinder, bool sense, Stack<devDept.Eyeshot.Entities.BlockReference> parents)
            : base(cylinder, sense, parents)
        {
        }

        protected internal CylindricalConstraintData(CylindricalConstraintDataSurrogate surrogate) : base(surrogate)
        {
        }

        /// <inheritdoc />
        public override ConstraintDataSurrogate ConvertToSurrogate()
        {
            return new CylindricalConstraintDataSurrogate(this);
        }
    }
}
