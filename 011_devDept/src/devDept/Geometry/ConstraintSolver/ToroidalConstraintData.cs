using System.Collections.Generic;
using devDept.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// A toroidal face of a mate: the frame of the torus, whose Z axis is its axis, in assembly
    /// space.
    /// </summary>
    internal class ToroidalConstraintData : PlanarConstraintData
    {
        public ToroidalConstraintData(ToroidalSurf torus, bool sense, Stack<devDept.Eyeshot.Entities.BlockReference> parents)
            : base(torus, sense, parents)
        {
        }

        protected internal ToroidalConstraintData(ToroidalConstraintDataSurrogate surrogate) : base(surrogate)
        {
        }

        /// <inheritdoc />
        public override ConstraintDataSurrogate ConvertToSurrogate()
        {
            return new ToroidalConstraintDataSurrogate(this);
        }
    }
}
