/*
 * Keeps the angle between two legs in a sketch at a target value stored in valueParam. The legs
 * can come from four points, from three points that share a vertex, from two lines, or from one
 * arc. GetExpEndPoints turns each of these cases into four ordered points, and GetResiduals uses
 * them to measure the signed angle for the solver. BuildTransformation uses the same points to
 * place a frame at the angle. The supplementary flag reverses one leg, or swaps the legs for an
 * arc, and SetSupplementary shifts the target by the matching amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace devDept.Geometry.ConstraintSolver {
    [Serializable]
    public class AngleConstraint : ValueConstraint {

        /// <summary>
        /// When true, GetExpEndPoints reverses a leg, so the measured angle moves by π for lines
        /// and points, or becomes 2π minus the sweep for an arc.
        /// </summary>
        bool supplementary_;

        protected AngleConstraint(AngleConstraint another) : base(another) {

            supplementary_ = another.supplementary_;
            
        }

        internal AngleConstraint(Sketch doc) : base(doc) { }

        /// <summary>
        /// Entities are added before SetCurrentValue and SetDescription run, and their order in the
        /// array decides which leg GetExpEndPoints treats as first.
        /// </summary>
        internal AngleConstraint(Sketch doc, SketchCurve[] curves) : base(doc) {
            
            foreach (var c in curves) {
                AddEntity(c);
            }
            
            SetCurrentValue();
            SetDescription();
        }

        internal AngleConstraint(Sketch doc, SketchCurve curve) : base(doc) {
            
            AddEntity(curve);
            // A single arc starts with a target of π/4 instead of its current sweep.
            valueParam.SetValue(Math.PI / 4);
            SetDescription();
        }

        internal AngleConstraint(Sketch doc, SketchCurve c1, SketchCurve c2) : base(doc) {
            
            AddEntity(c1);
            AddEntity(c2);

            SetCurrentValue();
            SetDescription();
        }

        /// <summary>
        /// This goes through SetSupplementary rather than setting the field. If an attached
        /// document reports changes, the target is shifted as well; otherwise only the flag is set.
        /// </summary>
        protected AngleConstraint(SerializationInfo info, StreamingContext context) : base(info, context) {
            
            var v = info.GetBoolean("Supplementary");

            SetSupplementary(v);
        }

        internal bool IsSupplementary() {
            return supplementary_;
        }

        internal void SetSupplementary(bool supplementary) {

            // Setting the flag to its current value does nothing, so repeated calls never shift
            // the target twice.
            if (supplementary == supplementary_) {
                return;
            }

            supplementary_ = supplementary;
            
            // With no document, or a document that reports no changes, only the flag changes and
            // the stored target stays as it is.
            if (GetDocument() == null || GetDocument().HasChanges == false) {
                return;
            }

            // The arc legs swap order, so the sweep becomes its complement to a full turn; for
            // example, π/4 becomes 7π/4.
            if (Is<SketchArc>(1)) {
                
                // for angle constraints on an arc
                valueParam.SetValue(2 * Math.PI - valueParam.GetValue());
            }
            else {

                // Reversing a line leg moves the signed angle by π, so the target moves by π
                // toward the other sign. For example, 1.0 becomes 1.0 − π ≈ −2.14, and −1.0
                // becomes π − 1.0 ≈ 2.14. A target of exactly 0 has sign 0 and stays 0.
                valueParam.SetValue(-Math.Sign(valueParam.GetValue()) * Math.PI + valueParam.GetValue());
            }
        }

        internal override IEnumerable<Scalar> GetResiduals() {

            var arcConstraint = Is<SketchArc>(1);
            var pts = GetExpEndPoints(GetDocument().AuxiliaryData);
            var v0 = pts[0] - pts[1];
            var v1 = pts[3] - pts[2];

            // The residual is zero when the measured angle equals the target; the legs run from
            // pts[1] to pts[0] and from pts[2] to pts[3].
            // The angle is the signed one from v0 to v1 in the sketch plane (atan2 of cross and
            // dot); the sweep of an arc runs from 0 to 2π.
            Scalar angle = Scalar.Atan2(v0.x * v1.y - v0.y * v1.x, v0.x * v1.x + v0.y * v1.y);
            // Atan2 gives a value in (−π, π], so for an arc a negative result is raised by 2π to
            // let sweeps past π match their target. For example, legs (1,0) and (0,1) give cross 1
            // and dot 0, so the angle is π/2.
            if (arcConstraint && angle.Evaluate() < 0)
                angle = angle + 2 * Math.PI;
            yield return angle - (Scalar)valueParam;
        }

        /// <summary>
        /// Returns the endpoints of the geometries forming the angle.
        /// Returns two coincident vertices if the angle constraint is applied to an arc.
        /// </summary>
        /// <param name="plane">Frame of the sketch the endpoints are expressed in</param>
        Vector3D[] GetTransformedEndPoints(IVectorSet plane) {

            return GetExpEndPoints(plane).Select(v => v.ToVector3D()).ToArray();
        }

        Vector3D[] GetTransformedEndPoints() {

            return GetTransformedEndPoints(GetDocument().AuxiliaryData);
        }

        ExpVector[] GetExpEndPoints(IVectorSet plane) {

            var ptArray = new ExpVector[4];

            if (Is<SketchPoint>(4)) {
                
                for (int i = 0; i < 4; i++) {

                    var pt = GetEntity<SketchPoint>(i);

                    ptArray[i] = CurveEvaluator.VectorAtIndex(pt, 0, plane);
                }

                if (IsSupplementary())
                {
                    Utility.Swap(ref ptArray[2], ref ptArray[3]);
                }
            }
            else if (Is<SketchPoint>(3)) {

                var pt = GetEntity<SketchPoint>(0);
                ptArray[0] = CurveEvaluator.VectorAtIndex(pt, 0, plane);

                pt = GetEntity<SketchPoint>(1);
                ptArray[1] = CurveEvaluator.VectorAtIndex(pt, 0, plane);

                // With three points, point 1 is the shared vertex, so it is the start of both
                // legs.
                ptArray[2] = ptArray[1];

                pt = GetEntity<SketchPoint>(2);
                ptArray[3] = CurveEvaluator.VectorAtIndex(pt, 0, plane);

                if (IsSupplementary()) {
                    Utility.Swap(ref ptArray[2], ref ptArray[3]);
                }
            }
            else {

                SketchCurve c;

                // angle constraint with 2 lines
                if (Is<SketchLine>(2)) {

                    // first line
                    c = GetEntity<SketchLine>(0);

                    ptArray[0] = CurveEvaluator.VectorAtIndex(c, 0, plane);
                    ptArray[1] = CurveEvaluator.VectorAtIndex(c, 1, plane);

                    // second line
                    c = GetEntity<SketchLine>(1);
                    
                    ptArray[2] = CurveEvaluator.VectorAtIndex(c, 0, plane);
                    ptArray[3] = CurveEvaluator.VectorAtIndex(c, 1, plane);

                    if (IsSupplementary()) {
                        Utility.Swap(ref ptArray[2], ref ptArray[3]);
                    }
                }
                // angle constraint with 1 arc (the arc is the legs of the angle)
                else if (Is<SketchArc>(1)) {

                    c = GetEntity<SketchArc>(0);

                    ptArray[0] = CurveEvaluator.VectorAtIndex(c, 0, plane);
                    // Vector index 2 is the start of both legs, and the legs end at indices 0 and
                    // 1.
                    ptArray[1] = CurveEvaluator.VectorAtIndex(c, 2, plane);

                    // these lines should stay before the supplementary change because in case of an arc 
                    // we want the lower and upper end points

                    ptArray[2] = CurveEvaluator.VectorAtIndex(c, 2, plane);
                    ptArray[3] = CurveEvaluator.VectorAtIndex(c, 1, plane);

                    // Swapping both pairs exchanges the legs, so the residual measures the sweep
                    // the other way round the arc.
                    if (IsSupplementary()) {
                        Utility.Swap(ref ptArray[0], ref ptArray[3]);
                        Utility.Swap(ref ptArray[1], ref ptArray[2]);
                    }
                }

            }

            return ptArray;
        }

        /// <summary>
        /// Returns the alignment from the XY plane to the frame of the angle.
        /// </summary>
        private protected override Transformation BuildTransformation() {

            var pts = GetTransformedEndPoints();

            var p = pts[1];

            var val = Math.Abs(GetValue());

            var normal = new Vector3D(0, 0, 0);

            // A straight angle has parallel legs and no intersection. The frame therefore sits at
            // pts[1], with the normal pointing opposite the sketch's Y axis, or left at zero when
            // there is no auxiliary data.
            if (Math.Abs(Math.Abs(val) - 180) < 0.0001f) {

                p = pts[1];

                if (GetDocument().AuxiliaryData != null) {
                    normal = GetDocument().AuxiliaryData.AxisY;

                    normal.Negate();
                }
            }
            else {

                var v1 = pts[1] - pts[0];
                var v2 = pts[3] - pts[2];

                var line1p1 = new Vector3D(v1.Y, -v1.X);
                var line2p1 = new Vector3D(v2.Y, -v2.X);

                // Each leg becomes a homogeneous line (a, b, c) with ax + by + c = 0, and the
                // cross product of the two lines is their intersection. For example, legs along y
                // = 0 and x = 2 give (0,−1,0) and (1,0,−2), whose cross product is (2,0,1), so the
                // point is (2,0).
                line1p1.Z = -Vector3D.Dot(pts[0], line1p1);
                line2p1.Z = -Vector3D.Dot(pts[2], line2p1);

                var infPt = Vector3D.Cross(line1p1, line2p1);

                var isValid = true;

                // the two lines are parallel
                if (Math.Abs(infPt.Z) < 2.220446049250313e-16) {

                    isValid = false;
                }

                if (isValid) {

                    infPt.X /= infPt.Z;
                    infPt.Y /= infPt.Z;
                    infPt.Z = 0.0;
                }

                // When the legs are parallel, p keeps the unscaled cross product and the normal
                // stays zero, so the length check below replaces the normal with the Z axis.
                p = infPt;

                // not parallel
                if (isValid) {

                    normal = Vector3D.Cross(pts[0] - pts[1], pts[3] - pts[2]);

                    normal.Normalize();
                }
            }

            // avoid a zero length normal
            if (normal.Length < 1E-12) {
                normal = new Vector3D(0, 0, 1);
            }

            // The first leg's direction is turned about the normal by half the value. That
            // direction and its perpendicular become the axes of the plane placed at p.
            var angle90transform = new Rotation(val / 2.0, normal);

            var v = angle90transform * (pts[0] - pts[1]);
            v.Normalize();

            var perp = Vector3D.Cross(v, normal);

            perp.Normalize();

            var original = new Plane(new Point3D(p.ToArray()), perp, v);

            return new Align3D(Plane.XY, original);
        }

        private protected override void ReadXmlAttributes(XmlNode node) {

            base.ReadXmlAttributes(node);

            var suppAttr = node.Attributes["Supplementary"];
            if (suppAttr != null) {
                // This sets the field directly, so loading from XML never shifts the target. A
                // missing attribute leaves the flag unchanged.
                supplementary_ = Convert.ToBoolean(suppAttr.Value);
            }
        }

        private protected override void WriteXmlAttributes(XmlTextWriter writer) {

            base.WriteXmlAttributes(writer);

            writer.WriteAttributeString("Supplementary", supplementary_.ToString());
        }

        #region ISerializable Members

        public override void GetObjectData(SerializationInfo info, StreamingContext context) {

            base.GetObjectData(info, context);

            info.AddValue("Supplementary", supplementary_);
        }

        #endregion

        public override object Clone() {
            return new AngleConstraint(this);
        }

        internal override Constraint CreateConstraint(SketchCurve c, SketchCurve clone = null) {
            
            // The two-curve constructor sets the new constraint's value from c and clone instead
            // of copying this constraint's value.
            var squareEdgeConstraint = new AngleConstraint(GetDocument(), c, clone);
            
            return squareEdgeConstraint;
        }
    }
}
