using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// Distance between two parallel lines, measured from the second line's start point to the first line.
    /// </summary>
    [Serializable]
    public class LinesDistanceConstraint : ValueConstraint
    {
        protected LinesDistanceConstraint(LinesDistanceConstraint another) : base(another)
        {
        }

        internal LinesDistanceConstraint(SketchModel model) : base(model)
        {
        }

        internal LinesDistanceConstraint(SketchModel model, SketchCurve line1, SketchCurve line2) : base(model)
        {
            AddEntity(line1);
            AddEntity(line2);
            SetCurrentValue();
            SetDescription();
        }

        protected LinesDistanceConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        internal override IEnumerable<Scalar> GetResiduals()
        {
            ExpVector[] first = CurveEvaluator.EnumerateVectors(GetEntity(0), GetDocument().AuxiliaryData).ToArray();
            ExpVector second = CurveEvaluator.FirstVector(GetEntity(1), GetDocument().AuxiliaryData);
            yield return VectorMath3.PointLineDistance(second, first[0], first[1], GetDocument().HasChanges) - (Scalar)valueParam;
        }

        private protected override Transformation BuildTransformation()
        {
            Vector3D[] first = CurveEvaluator.EnumerateVectors(GetEntity(0), null).Select(v => v.ToVector3D()).ToArray();
            Vector3D second = CurveEvaluator.FirstVector(GetEntity(1), null).ToVector3D();
            return PointLineTransformation(first[0], first[1], second, GetOrientation());
        }

        public override object Clone()
        {
            return new LinesDistanceConstraint(this);
        }

        internal override Constraint CreateConstraint(SketchCurve item1, SketchCurve item2 = null)
        {
            return new LinesDistanceConstraint(GetDocument(), item1, item2);
        }
    }
}
