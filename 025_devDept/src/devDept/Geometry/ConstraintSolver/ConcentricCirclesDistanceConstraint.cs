/*
 * Holds the difference between the radius terms of two circles at a target value. The solver gets
 * a single residual: the first radius term minus the second, minus the target. The target is
 * therefore signed and depends on the order in which the circles were added. CreateConstraint
 * builds the same constraint between other curves, and ConvertToSurrogate supplies the
 * serialization surrogate.
 */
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

        internal ConcentricCirclesDistanceConstraint(Sketch doc) : base(doc) {
        }

        protected ConcentricCirclesDistanceConstraint(ConcentricCirclesDistanceConstraint another) : base(another) {
        }

        internal ConcentricCirclesDistanceConstraint(Sketch doc, SketchCurve c1, SketchCurve c2) : base(doc) {
            
            AddEntity(c1);
            AddEntity(c2);

            SetCurrentValue();
            SetDescription();
        }

        protected ConcentricCirclesDistanceConstraint(SerializationInfo info, StreamingContext context) : base(info, context) {
        }

        public SketchCurve FirstCircle {
            get { return GetEntity(0); }
            set { SetEntity(0, value); }
        }

        public SketchCurve SecondCircle {
            get { return GetEntity(1); }
            set { SetEntity(1, value); }
        }

        internal ExpVector GetFirstCirclePoint() {

            // Builds the whole vector sequence of the first circle in the sketch frame and returns
            // only its first element.
            return CurveEvaluator.EnumerateVectors(FirstCircle, GetDocument().AuxiliaryData).ToArray()[0];
        }
        
        internal override IEnumerable<Scalar> GetResiduals() {

            var cx = FirstCircle.GetRadiusTerm();
            var rx = SecondCircle.GetRadiusTerm();

            // For example, radius terms 5 and 3 with a target of 2 give a residual of 0.
            yield return cx - rx - (Scalar)valueParam;
        }
        
        public override object Clone() {
            return new ConcentricCirclesDistanceConstraint(this);
        }

        internal override Constraint CreateConstraint(SketchCurve c, SketchCurve clone = null) {
            var ccDistance = new ConcentricCirclesDistanceConstraint(GetDocument(), c, clone);

            return ccDistance;
        }

        public override SketchItemSurrogate ConvertToSurrogate() {
            return new Serialization.ConcentricCirclesDistanceConstraintSurrogate(this);
        }
    }
}
