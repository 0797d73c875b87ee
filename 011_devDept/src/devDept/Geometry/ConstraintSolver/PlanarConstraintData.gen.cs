/*
 * Captures a planar face's origin and three axes, transformed by the base's accumulated
 * transformation AccTrans, optionally with the normal reversed. The surrogate constructor and
 * ConvertToSurrogate copy the four stored values directly, without transforming them again.
 */
using devDept.Serialization;
using System.Collections.Generic;
namespace devDept.Geometry.ConstraintSolver
{
    internal class PlanarConstraintData : ConstraintData
    {
        public Point3D Origin;
        public Vector3D AxisX;
        public Vector3D AxisY;
        public Vector3D AxisZ;

        public PlanarConstraintData(PlanarSurf planar, bool sense, Stack<devDept.Eyeshot.Entities.BlockReference> parents)
             : base(parents)
        {
            // Each value is cloned before TransformBy, so the surface's own plane is left
            // unmodified.
            Point3D origin = (Point3D)planar.Plane.Origin.Clone();
            origin.TransformBy(AccTrans);

            Vector3D axisX = (Vector3D)planar.Plane.AxisX.Clone();
            axisX.TransformBy(AccTrans);

            Vector3D axisY = (Vector3D)planar.Plane.AxisY.Clone();
            axisY.TransformBy(AccTrans);

            Vector3D axisZ = (Vector3D)planar.Plane.AxisZ.Clone();
            // sense reverses the normal before the transform: for example AxisZ (0,0,1) becomes
            // (0,0,-1) and is then transformed by AccTrans.
            if (sense)
            {
                axisZ *= -1;
            }
            axisZ.TransformBy(AccTrans);

            AxisX = axisX;
            AxisY = axisY;
            AxisZ = axisZ;
            Origin = origin;
        }

        protected internal PlanarConstraintData(PlanarConstraintDataSurrogate surrogate) : base(surrogate)
        {
            Origin = surrogate.Origin;
            AxisX = surrogate.AxisX;
            AxisY = surrogate.AxisY;
            AxisZ = surrogate.AxisZ;
        }
        /// <inheritdoc />
        public override ConstraintDataSurrogate ConvertToSurrogate()
        {
            return new PlanarConstraintDataSurrogate(this);
        }
    }
}
