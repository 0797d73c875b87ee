using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// Makes the second curve the mirror image of the first about the axis line: each point of the
    /// second curve lies across the axis from the matching point of the first, at the same distance.
    /// </summary>
    [Serializable]
    public class MirrorConstraint : Constraint
    {
        protected MirrorConstraint(MirrorConstraint another) : base(another)
        {
        }

        internal MirrorConstraint(Sketch sketch) : base(sketch)
        {
        }

        internal MirrorConstraint(Sketch sketch, SketchCurve curve, SketchCurve mirrored, SketchLine axis) : base(sketch)
        {
            AddEntity(curve);
            AddEntity(mirrored);
            AddEntity(axis);
            SetDefaultName();
            SetDescription();
        }

        protected MirrorConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        static IEnumerable<SketchPoint> Points(SketchCurve curve)
        {
            return curve is SketchPoint point ? new[] { point } : curve.Vertices;
        }

        internal override IEnumerable<Scalar> GetResiduals()
        {
            SketchLine axis = (SketchLine)GetEntity(2);
            ExpVector start = axis.StartPoint.ToExpVector();
            ExpVector direction = axis.EndPoint.ToExpVector() - start;
            foreach (var pair in Points(GetEntity(0)).Zip(Points(GetEntity(1)), (p, q) => new { p, q }))
            {
                ExpVector p = pair.p.ToExpVector();
                ExpVector q = pair.q.ToExpVector();
                // the segment between the two points crosses the axis at right angles...
                yield return ExpVector.Dot(q - p, direction);
                // ...at its mid point
                ExpVector mid = (p + q) * (Scalar)0.5 - start;
                yield return mid.x * direction.y - mid.y * direction.x;
            }
        }

        public override object Clone()
        {
            return new MirrorConstraint(this);
        }
    }
}
