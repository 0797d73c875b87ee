using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
    /// <summary>
    /// Serializable copy of a mate's face data: the component it moves with and the transformation
    /// into assembly space; each kind of face has its own subclass.
    /// </summary>
    internal abstract class ConstraintDataSurrogate : Surrogate<ConstraintData>
    {
        public BlockReference Component;

        public Transformation AccTrans;

        protected ConstraintDataSurrogate(ConstraintData data) : base(data)
        {
        }

        protected override void CopyDataFromObject(ConstraintData data)
        {
            Component = data.Component;
            AccTrans = data.AccTrans;
        }

        protected override void CopyDataToObject(ConstraintData data)
        {
            data.Component = Component;
            data.AccTrans = AccTrans;
        }

        /// <summary>A null surrogate gives null data.</summary>
        public static implicit operator ConstraintData(ConstraintDataSurrogate surrogate)
        {
            return surrogate == null ? null : surrogate.ConvertToObject();
        }
    }

    /// <summary>A planar face's copy: also the plane's frame.</summary>
    internal class PlanarConstraintDataSurrogate : ConstraintDataSurrogate
    {
        public Point3D Origin;

        public Vector3D AxisX;

        public Vector3D AxisY;

        public Vector3D AxisZ;

        public PlanarConstraintDataSurrogate(PlanarConstraintData data) : base(data)
        {
        }

        protected override ConstraintData ConvertToObject()
        {
            return new PlanarConstraintData(this);
        }

        protected override void CopyDataFromObject(ConstraintData data)
        {
            base.CopyDataFromObject(data);
            PlanarConstraintData planar = (PlanarConstraintData)data;
            Origin = planar.Origin;
            AxisX = planar.AxisX;
            AxisY = planar.AxisY;
            AxisZ = planar.AxisZ;
        }
    }

    /// <summary>A revolved face's copy: also the revolved curve.</summary>
    internal class RevolvedConstraintDataSurrogate : PlanarConstraintDataSurrogate
    {
        public Curve Generatrix;

        public RevolvedConstraintDataSurrogate(RevolvedConstraintData data) : base(data)
        {
        }

        protected override ConstraintData ConvertToObject()
        {
            return new RevolvedConstraintData(this);
        }

        protected override void CopyDataFromObject(ConstraintData data)
        {
            base.CopyDataFromObject(data);
            Generatrix = ((RevolvedConstraintData)data).Generatrix;
        }
    }

    /// <summary>A cylindrical face's copy: also its axis.</summary>
    internal class CylindricalConstraintDataSurrogate : ConstraintDataSurrogate
    {
        public Vector3D AxisZ;

        public CylindricalConstraintDataSurrogate(CylindricalConstraintData data) : base(data)
        {
        }

        protected override ConstraintData ConvertToObject()
        {
            return new CylindricalConstraintData(this);
        }

        protected override void CopyDataFromObject(ConstraintData data)
        {
            base.CopyDataFromObject(data);
            AxisZ = ((CylindricalConstraintData)data).AxisZ;
        }
    }

    /// <summary>A toroidal face's copy: also its axis.</summary>
    internal class ToroidalConstraintDataSurrogate : ConstraintDataSurrogate
    {
        public Vector3D AxisZ;

        public ToroidalConstraintDataSurrogate(ToroidalConstraintData data) : base(data)
        {
        }

        protected override ConstraintData ConvertToObject()
        {
            return new ToroidalConstraintData(this);
        }

        protected override void CopyDataFromObject(ConstraintData data)
        {
            base.CopyDataFromObject(data);
            AxisZ = ((ToroidalConstraintData)data).AxisZ;
        }
    }
}
