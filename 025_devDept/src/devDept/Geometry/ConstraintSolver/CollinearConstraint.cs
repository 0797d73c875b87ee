/*
 * Keeps two sketch lines on one common line by giving the solver two expressions built from their
 * end-point vectors. GetExpressions reads both slots as SketchLine. CreateConstraint makes a new
 * constraint on the same sketch from two given curves. Clone and ConvertToSurrogate give a copy or
 * a serialization surrogate.
 */
using System;
using System.Collections.Generic;
using devDept.Serialization;
using System.Runtime.Serialization;
namespace devDept.Geometry.ConstraintSolver {
    [Serializable]
    public class CollinearConstraint : Constraint {
        protected CollinearConstraint(CollinearConstraint another) : base(another) {
        }
        internal CollinearConstraint(SketchInternal a) : base(a) {
        }
        internal CollinearConstraint(SketchInternal sk, SketchCurve a, SketchCurve b) : base(sk) {
            base.amwq<SketchCurve>(a);
            base.amwq<SketchCurve>(b);
        }
        protected CollinearConstraint(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
        internal override IEnumerable<Exp> GetExpressions() {
            SketchCurve line1 = base.amwx<SketchLine>(0);
            SketchCurve line2 = base.amwx<SketchLine>(1);
            // Despite the names, line1p1 and line2p1 are each line's point 0 minus its point 1;
            // for a line from (3,0) to (1,0) that is (2,0).
            var line1p1 = SketchPointVectors.ogr(line1, 0, SketchInternal.plane) - SketchPointVectors.ogr(line1, 1, SketchInternal.plane);
            var line2p1 = SketchPointVectors.ogr(line2, 0, SketchInternal.plane) - SketchPointVectors.ogr(line2, 1, SketchInternal.plane);
            // line1p2 links the two lines: line1's point 1 minus line2's point 1.
            var line1p2 = SketchPointVectors.ogr(line1, 1, SketchInternal.plane) - SketchPointVectors.ogr(line2, 1, SketchInternal.plane);

            // Only the z component of each anbb result is yielded: first for the two line vectors,
            // then for line2's vector with the linking vector.
            yield return ExpVector.anbb(line1p1, line2p1).z;
            yield return ExpVector.anbb(line2p1, line1p2).z;
        }
        public override SketchItemSurrogate ConvertToSurrogate() {
            return new CollinearConstraintSurrogate(this);
        }
        internal override Constraint CreateConstraint(SketchCurve a, SketchCurve b) {
            return new CollinearConstraint(base.SketchInternal, a, b);
        }
        public override object Clone() {
            return new CollinearConstraint(this);
        }
    }
}
