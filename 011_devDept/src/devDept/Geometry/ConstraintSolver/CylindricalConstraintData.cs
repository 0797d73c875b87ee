using System.Collections.Generic;
using devDept.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// A cylindrical face of a mate: the axis of the cylinder (the Z axis of its frame), in assembly space.
    /// </summary>
    internal class CylindricalConstraintData : ConstraintData
    {
        public Vector3D AxisZ;

        /// <summary>
        /// The axis is copied and moved into assembly space by the accumulated parent transform, so
        /// the source surface is not altered. An axis has no outward side, so sense does not turn it.
        /// </summary>
        public CylindricalConstraintData(CylindricalSurf cylinder, bool sense, Stack<devDept.Eyeshot.Entities.BlockReference> parents)
            : base(parents)
        {
            Vector3D axisZ = (Vector3D)cylinder.Plane.AxisZ.Clone();
            axisZ.TransformBy(AccTrans);
            AxisZ = axisZ;
        }

        protected internal CylindricalConstraintData(CylindricalConstraintDataSurrogate surrogate) : base(surrogate)
        {
            AxisZ = surrogate.AxisZ;
        }

        /// <inheritdoc />
        public override ConstraintDataSurrogate ConvertToSurrogate()
        {
            return new CylindricalConstraintDataSurrogate(this);
        }
    }
}
