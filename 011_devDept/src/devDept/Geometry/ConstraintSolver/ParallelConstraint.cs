using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// Parallel between two SketchLines
    /// </summary>
    [Serializable]
    public class ParallelConstraint : Constraint
    {
        protected ParallelConstraint(ParallelConstraint another) : base(another)
        {
        }

        internal ParallelConstraint(Sketch model) : base(model)
        {
        }

        internal ParallelConstraint(Sketch model, SketchCurve item1, SketchCurve item2) : base(model)
        {
            AddEntity(item1);
            AddEntity(item2);
        }

        protected ParallelConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// The cross product of the two line directions (each start minus end) in the sketch plane:
        /// zero when they run the same way or opposite ways.
        /// </summary>
        internal override IEnumerable<Scalar> GetResiduals()
        {
            SketchCurve sketch1 = GetEntity<SketchLine>(0);
            SketchCurve sketch2 = GetEntity<SketchLine>(1);

            ExpVector v1 = CurveEvaluator.VectorAtIndex(sketch1, 0, GetDocument().AuxiliaryData) - CurveEvaluator.VectorAtIndex(sketch1, 1, GetDocument().AuxiliaryData);
            ExpVector v2 = CurveEvaluator.VectorAtIndex(sketch2, 0, GetDocument().AuxiliaryData) - CurveEvaluator.VectorAtIndex(sketch2, 1, GetDocument().AuxiliaryData);

            yield return v1.x * v2.y - v1.y * v2.x;
        }

        /// <inheritdoc />
        public override devDept.Serialization.SketchItemSurrogate ConvertToSurrogate()
        {
            return new devDept.Serialization.ParallelConstraintSurrogate(this);
        }

        public override object Clone()
        {
            return new ParallelConstraint(this);
        }

        internal override Constraint CreateConstraint(SketchCurve item1, SketchCurve item2 = null)
        {
            return new ParallelConstraint(GetDocument(), item1, item2);
        }
    }
}
