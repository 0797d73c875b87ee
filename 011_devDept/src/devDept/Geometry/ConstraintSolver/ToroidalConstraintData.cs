using System.Collections.Generic;
using devDept.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// A toroidal face of a mate: the axis of the torus (the Z axis of its frame), in assembly space.
    /// </summary>
    internal class ToroidalConstraintData : ConstraintData
    {
        public Vector3D AxisZ;

        /// <summary>
        /// The axis is copied and moved into assembly space by the accumulated parent transform, so
        /// the source surface is not altered. An axis has no outward side, so sense does not turn it.
        /// </summary>
        public ToroidalConstraintData(ToroidalSurf torus, bool sense, Stack<devDept.Eyeshot.Entities.BlockReference> parents)
            : base(parents)
        {
            Vector3D axisZ = (Vector3D)torus.Plane.AxisZ.Clone();
            axisZ.TransformBy(AccTrans);
            AxisZ = axisZ;
        }

        protected internal ToroidalConstraintData(ToroidalConstraintDataSurrogate surrogate) : base(surrogate)
        {
            AxisZ = surrogate.AxisZ;
        }

        /// <inheritdoc />
        public override ConstraintDataSurrogate ConvertToSurrogate()
        {
            return new ToroidalConstraintDataSurrogate(this);
        }
    }
}
