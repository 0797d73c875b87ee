using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// Holds the second line at the given distance from the first: the distance of its start point
    /// from the first line's support.
    /// </summary>
    [Serializable]
    public class LinesDistanceConstraint : ValueConstraint
    {
        protected LinesDistanceConstraint(LinesDistanceConstraint another) : base(another)
        {
        }

        internal LinesDistanceConstraint(Sketch sketch) : base(sketch)
        {
        }

        internal LinesDistanceConstraint(Sketch sketch, SketchCurve line1, SketchCurve line2) : base(sketch)
        {
            AddEntity(line1);
            AddEntity(line2);
            SetValue(1);
            SetDefaultName();
            SetDescription();
        }

        protected LinesDistanceConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public SketchCurve Line1 => GetEntity(0);

        public SketchCurve Line2 => GetEntity(1);

        internal override IEnumerable<Scalar> GetResiduals()
        {
            ExpVector[] first = CurveEvaluator.EnumerateVectors(Line1, GetDocument().AuxiliaryData).ToArray();
            ExpVector second = CurveEvaluator.FirstVector(Line2, GetDocument().AuxiliaryData);
            yield return VectorMath3.PointLineDistance(second, first[0], first[1], GetDocument().HasChanges) - (Scalar)valueParam;
        }

        public override object Clone()
        {
            return new LinesDistanceConstraint(this);
        }

        internal override Constraint CreateConstraint(SketchCurve a, SketchCurve b = null)
        {
            return new LinesDistanceConstraint(GetDocument(), a, b);
        }
    }
}
