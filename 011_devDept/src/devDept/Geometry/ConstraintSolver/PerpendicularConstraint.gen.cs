/*
 * Keeps two sketch lines perpendicular. The residual is the angle between their direction vectors,
 * offset by a quarter turn whose sign comes from the stored handedness. Handedness is exposed
 * through GetEnumValue and SetEnumValue, copied by the copy constructor, and stored under "__type"
 * in serialization. CreateConstraint builds a fresh constraint for the given curves in the same
 * sketch.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// Perpendicular between two SketchLines
    /// </summary>
    [Serializable]
    public class PerpendicularConstraint : Constraint
    {
        internal enum Handedness : byte
        {
            LeftHand,
            RightHand,
        }

        /// <summary>
        /// Starts as LeftHand, the enum's zero value, until SetHandedness or deserialization
        /// assigns it.
        /// </summary>
        Handedness type;

        protected PerpendicularConstraint(PerpendicularConstraint another) : base(another)
        {
            SetHandedness(another.GetHandedness());
        }

        internal PerpendicularConstraint(Sketch model) : base(model)
        {
        }

        internal PerpendicularConstraint(Sketch model, SketchCurve item1, SketchCurve item2) : base(model)
        {
            AddEntity(item1);
            AddEntity(item2);

            Check();
        }

        protected PerpendicularConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            SetHandedness((Handedness)info.GetValue("__type", typeof(Handedness)));
        }

        internal Handedness GetHandedness()
        {
            return type;
        }

        internal void SetHandedness(Handedness value)
        {
            type = value;
        }

        internal override Enum GetEnumValue()
        {
            return GetHandedness();
        }

        internal override void SetEnumValue(Enum state)
        {
            SetHandedness((Handedness)state);
        }

        internal override IEnumerable<Scalar> GetResiduals()
        {
            SketchCurve sketch1 = GetEntity<SketchLine>(0);
            SketchCurve sketch2 = GetEntity<SketchLine>(1);

            // Each direction is the line's point at index 0 minus its point at index 1, so
            // swapping a line's endpoints reverses its vector.
            ExpVector v1 = CurveEvaluator.VectorAtIndex(sketch1, 0, GetDocument().AuxiliaryData) - CurveEvaluator.VectorAtIndex(sketch1, 1, GetDocument().AuxiliaryData);
            ExpVector v2 = CurveEvaluator.VectorAtIndex(sketch2, 0, GetDocument().AuxiliaryData) - CurveEvaluator.VectorAtIndex(sketch2, 1, GetDocument().AuxiliaryData);

            // The angle form depends on the document's HasChanges flag: the unsigned angle when it
            // is set, the signed one otherwise.
            Scalar p = GetDocument().HasChanges ?
                     VectorMath3.UnsignedAngle(v1, v2)
                   : VectorMath3.SignedAngle(v1, v2, false);

            // The LeftHand residual p - π/2 is zero at p = π/2, while p = π/3 gives -π/6; the
            // RightHand residual is zero at p = -π/2. Any other value yields no residual, as there
            // is no default branch.
            switch (GetHandedness())
            {
                case Handedness.RightHand:
                    yield return p + (Scalar)(Math.PI / 2);
                    break;
                case Handedness.LeftHand:
                    yield return p - (Scalar)(Math.PI / 2);
                    break;
            }
        }

        /// <inheritdoc />
        public override devDept.Serialization.SketchItemSurrogate ConvertToSurrogate()
        {
            return new devDept.Serialization.PerpendicularConstraintSurrogate(this);
        }

        public override object Clone()
        {
            return new PerpendicularConstraint(this);
        }

        internal override Constraint CreateConstraint(SketchCurve item1, SketchCurve item2 = null)
        {
            PerpendicularConstraint result = new PerpendicularConstraint(GetDocument(), item1, item2);

            return result;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Written under the same "__type" key that the serialization constructor reads back.
            info.AddValue("__type", GetHandedness());
        }
    }
}
