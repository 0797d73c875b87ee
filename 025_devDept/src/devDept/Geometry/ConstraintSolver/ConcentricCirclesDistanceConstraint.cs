using devDept.Graphics;
using devDept.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver {
    [Serializable]
    public class ConcentricCirclesDistanceConstraint : ValueConstraint {

        internal hvOrientation? orientation;

        internal ConcentricCirclesDistanceConstraint(SketchInternal doc) : base(doc) {
        }

        protected ConcentricCirclesDistanceConstraint(ConcentricCirclesDistanceConstraint another) : base(another) {
        }

        internal ConcentricCirclesDistanceConstraint(SketchInternal doc, SketchCurve c1, SketchCurve c2) : base(doc) {
            
            Add(c1);
            Add(c2);

            Initialize();
        }

        protected ConcentricCirclesDistanceConstraint(SerializationInfo info, StreamingContext context) : base(info, context) {
        }

        public SketchCurve FirstCircle {
            get { return GetSketchCurveAt(0); }
            set { SetItem(0, value); }
        }

        public SketchCurve SecondCircle {
            get { return GetSketchCurveAt(1); }
            set { SetItem(1, value); }
        }

        internal ExpVector GetFirstCirclePoint() {

            // Takes the first point of the first circle, in the sketch plane.
            return FirstCircle.ToExpVector(SketchInternal.plane).ToArray()[0];
        }
        
        internal override IEnumerable<Exp> EnumerateResiduals() {

            var cx = FirstCircle.GetRadiusExp();
            var rx = SecondCircle.GetRadiusExp();

            // Zero when the first radius exceeds the second by value, e.g. radii 10 and 7 satisfy
            // 3; swapping the circles needs -3.
            yield return cx - rx - value;
        }
        
        public override object Clone() {
            return new ConcentricCirclesDistanceConstraint(this);
        }

        internal override Constraint CreateConstraint(SketchCurve c, SketchCurve clone = null) {
            var ccDistance = new ConcentricCirclesDistanceConstraint(this.SketchInternal, c, clone);

            return ccDistance;
        }

        public override SketchItemSurrogate ConvertToSurrogate() {
            return new Serialization.ConcentricCirclesDistanceConstraintSurrogate(this);
        }
    }
}
