using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// Holds an angle: between two lines (from the direction of the first to that of the second),
    /// the sweep of an arc about its centre, or the angle at the middle one of three points.
    /// </summary>
    [Serializable]
    public class AngleConstraint : ValueConstraint
    {
        protected AngleConstraint(AngleConstraint another) : base(another)
        {
        }

        internal AngleConstraint(Sketch sketch) : base(sketch)
        {
        }

        /// <summary>The angle of the curves as they are now: one arc, two lines, or three points.</summary>
        internal AngleConstraint(Sketch sketch, params SketchCurve[] curves) : base(sketch)
        {
            foreach (SketchCurve curve in curves)
                AddEntity(curve);
            SetCurrentValue();
            SetDefaultName();
            SetDescription();
        }

        protected AngleConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>The two legs of the angle.</summary>
        void GetLegs(out ExpVector first, out ExpVector second)
        {
            SketchCurve[] curves = GetEntities();
            if (curves.Length == 1 && curves[0] is SketchArc arc)
            {
                first = arc.StartPoint.ToExpVector() - arc.Center.ToExpVector();
                second = arc.EndPoint.ToExpVector() - arc.Center.ToExpVector();
            }
            else if (curves.Length == 3)
            {
                ExpVector center = ((SketchPoint)curves[1]).ToExpVector();
                first = ((SketchPoint)curves[0]).ToExpVector() - center;
                second = ((SketchPoint)curves[2]).ToExpVector() - center;
            }
            else
            {
                SketchLine line1 = (SketchLine)curves[0], line2 = (SketchLine)curves[1];
                first = line1.EndPoint.ToExpVector() - line1.StartPoint.ToExpVector();
                second = line2.EndPoint.ToExpVector() - line2.StartPoint.ToExpVector();
            }
        }

        internal override IEnumerable<Scalar> GetResiduals()
        {
            GetLegs(out ExpVector first, out ExpVector second);
            yield return Scalar.Atan2(first.x * second.y - first.y * second.x, ExpVector.Dot(first, second)) - (Scalar)valueParam;
        }

        public override object Clone()
        {
            return new AngleConstraint(this);
        }

        internal override Constraint CreateConstraint(SketchCurve a, SketchCurve b = null)
        {
            AngleConstraint result = b == null ? new AngleConstraint(GetDocument(), a) : new AngleConstraint(GetDocument(), a, b);
            result.SetValue(GetValue());
            return result;
        }
    }
}
