/*
 * Ties two sketch points to the same location for the constraint solver. The sketch-and-curves
 * constructor passes two curves to amwq in order, and FirstPoint and SecondPoint read and write
 * slots 0 and 1 as SketchPoint. GetExpressions turns the two points' vectors in the sketch plane
 * into coordinate differences. Clone and ConvertToSurrogate give a copy or a serialization
 * surrogate.
 */
using System;
using System.Collections.Generic;
using devDept.Serialization;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver {
    [Serializable]
    public class CoincidentConstraint : Constraint {
        protected CoincidentConstraint(CoincidentConstraint another) : base(another) {
        }
        internal CoincidentConstraint(SketchInternal a) : base(a) {
        }
        internal CoincidentConstraint(SketchInternal sk, SketchCurve a, SketchCurve b) : base(sk) {
            base.amwq<SketchCurve>(a);
            base.amwq<SketchCurve>(b);
        }
        protected CoincidentConstraint(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
        public SketchPoint FirstPoint {
            get { return (SketchPoint)amws(0); }
            set { amwy(0, value); }
        }
        public SketchPoint SecondPoint {
            get { return (SketchPoint)amws(1); }
            set { amwy(1, value); }
        }
        internal override IEnumerable<Exp> GetExpressions() {
            // Both vectors use index 0 and the same sketch plane; for points at (1,2) and (1,5)
            // the yielded expressions are 0 and -3.
            ExpVector first = SketchPointVectors.ogr(FirstPoint, 0, base.SketchInternal.plane);
            ExpVector second = SketchPointVectors.ogr(SecondPoint, 0, base.SketchInternal.plane);
            yield return first.x - second.x;
            yield return first.y - second.y;
            // The z difference is yielded only for a 3D sketch, so a 2D sketch gives two
            // expressions.
            if (!SketchInternal.is3d)
                yield break;
            yield return first.z - second.z;
        }
        internal SketchCurve GetOtherCurve(SketchCurve curve) {
            // Compares by reference, so any other curve, even one outside this constraint, gets
            // FirstPoint back.
            if (object.ReferenceEquals(FirstPoint, curve))
                return SecondPoint;
            return FirstPoint;
        }
        public override SketchItemSurrogate ConvertToSurrogate() {
            return new CoincidentConstraintSurrogate(this);
        }
        public override object Clone() {
            return new CoincidentConstraint(this);
        }
    }
}
