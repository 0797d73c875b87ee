/*
 * Keeps three sketch points on one line by yielding a single expression to the solver. The
 * constructor passes three points to amwq in order. GetPointVector fetches a stored SketchPoint by
 * slot and maps it into the given plane with ogk, and GetThirdPointVector applies this to slot 2
 * in the sketch plane.
 */
using System;
using System.Collections.Generic;
using devDept.Serialization;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver {
    [Serializable]
    public class CollinearPointsConstraint : HVConstraint {
        internal CollinearPointsConstraint(SketchInternal a) : base(a) {
        }
        internal CollinearPointsConstraint(SketchInternal sk, SketchCurve a, SketchCurve b, SketchCurve c) : base(sk) {
            base.amwq<SketchCurve>(a);
            base.amwq<SketchCurve>(b);
            base.amwq<SketchCurve>(c);
        }
        protected CollinearPointsConstraint(CollinearPointsConstraint another) : base(another) {
        }
        protected CollinearPointsConstraint(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
        internal ExpVector GetThirdPointVector() {
            return GetPointVector(2, base.SketchInternal.plane);
        }
        internal override IEnumerable<Exp> GetExpressions() {
            // All three vectors go through aahz with the same amxa() value before they are
            // compared.
            var ptOrigin = VectorMath.aahz(base.amxa(), base.anbk());
            var ptStart = VectorMath.aahz(base.amxa(), base.anbl());
            var ptEnd = VectorMath.aahz(base.amxa(), GetThirdPointVector());
            // amyr takes the offset from ptOrigin to ptStart, then from ptStart to ptEnd, and the
            // two results are subtracted; for points (0,0), (1,1) and (3,3) it gets (1,1) and
            // (2,2).
            yield return Exp.amyr(ptStart.x - ptOrigin.x, ptStart.y - ptOrigin.y) - Exp.amyr(ptEnd.x - ptStart.x, ptEnd.y - ptStart.y);
        }
        internal override ExpVector GetPointVector(int pointIndex, IGeometryFrame plane) {
            SketchPoint point = amwx<SketchPoint>(pointIndex);
            return SketchPointVectors.ogk(point, plane);
        }
        public override object Clone() {
            return new CollinearPointsConstraint(this);
        }
        public override SketchItemSurrogate ConvertToSurrogate() {
            return new CollinearPointsConstraintSurrogate(this);
        }
    }
}
