/*
 * Keeps a sketch point on a curve by treating the value parameter as a curve parameter t. The
 * residuals are the coordinate differences between the curve point at t and the sketch point.
 * SolveClosestParameter chooses t by sampling the curve and solving at each sample.
 * BuildTransformation places a frame at the point. The Reference property always reads true and
 * stores true, so IsUnreferenced always returns false.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;
using devDept.Serialization;

namespace devDept.Geometry.ConstraintSolver {

    /// <summary>
    /// Contraint that imposes that a point has to lay on a curve.
    /// </summary>
    [Serializable]
    public
    class PointOnConstraint : ValueConstraint {
        protected
        PointOnConstraint (PointOnConstraint another) : base(another) {

        }

        internal
        PointOnConstraint (Sketch sketch) : base(sketch) {
            isReferenceSet = true;
        }

        internal
        PointOnConstraint (Sketch sketch, SketchCurve point2d, SketchCurve curve2d, bool reference = true) : base(sketch) {
            // The Reference setter below always stores true, so the reference argument does not
            // change the stored flag.
            Reference = reference;
            this.AddEntity(point2d);
            this.AddEntity(curve2d);
            // t starts at .51 until SolveClosestParameter replaces it.
            SetValue(.51);
            SetDescription();
            isReferenceSet = true;
        }

        #region Serialization

        /// <summary>
        ///   Initializes a new instance of the <see cref = "PointOnConstraint" /> class with serialized data.
        /// </summary>
        /// <param name = "info">The <see cref = "System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the entity to be
        ///   deserialized.</param>
        /// <param name = "context">The <see cref = "System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected PointOnConstraint (SerializationInfo info, StreamingContext context) : base(info, context) {
        }

        #endregion

        #region Public Properties

        public SketchCurve Point {
            get {
                return GetEntity(0);
            }
            set {
                SetEntity(0, value);
            }
        }

        public SketchCurve Curve {
            get {
                return GetEntity(1);
            }
            set {
                SetEntity(1, value);
            }
        }

        #endregion

        #region Conversion from 2D

        internal ExpVector GetPointExpVector () => CurveEvaluator.FirstVector(Point, GetDocument().AuxiliaryData);
        private Vector3D p => CurveEvaluator.FirstVector(Point, null).ToVector3D();

        #endregion

        #region Constraint

        /// <summary>
        /// Reference always returns true, so this always returns false.
        /// </summary>
        internal override bool IsUnreferenced () => !Reference;

        public override bool Reference {
            get {
                return true;
            }
            set {
                base.Reference = true;
            }
        }

        #endregion

        // Try to find best t. 
        private protected override bool SolveClosestParameter () {

            // Samples t at 0, 0.125, …, 0.875, which gives eight starts. The strict bound t < 1
            // leaves out 1 itself.
            double step = 1.0 / 8;
            var solver = new ConstraintSystemSolver();
            solver.AddVariables(EnumerateParams());
            // The list is built once so its expressions can be evaluated again after every Solve.
            // The solver gets its own equations from a second enumeration.
            List<Scalar> residuals = GetResiduals().ToList();
            solver.AddEquations(GetResiduals());
            double bestValue = 0;
            double bestDiff = -1;
            for (double t = 0; t < 1; t += step) {
                valueParam.SetValue(t);
                solver.Solve();
                var diff = residuals.Sum(x => Math.Abs(x.Evaluate()));
                // The first sample is always taken. After that, any sample whose summed absolute
                // residual is less than or equal to the best so far replaces it, so ties go to the
                // later t.
                if (!(bestDiff >= 0) || !(bestDiff < diff)) {
                    bestValue = valueParam.GetValue();
                    bestDiff = diff;
                }
            }
            // Leaves the value parameter at the best sampled t. The method always returns true.
            valueParam.SetValue(bestValue);

            return true;
        }


        #region Equation

        internal override IEnumerable<Scalar> GetResiduals () {
            ExpVector p = GetPointExpVector();
            // Here valueParam is t, not a distance: the difference is the curve point at t in the
            // auxiliary frame minus the sketch point.
            var diff = CurveEvaluator.GetPointInFrame(Curve, (Scalar) valueParam, GetDocument().AuxiliaryData) - p;
            yield return diff.x;
            yield return diff.y;
            // The z difference is an equation only when HasChanges is set, so otherwise the
            // constraint has two residuals.
            if (GetDocument().HasChanges) {
                yield return diff.z;
            }
        }

        #endregion

        #region Solver Constraint

        private protected override Transformation BuildTransformation () {
            // Takes the position from the auxiliary data and sets z to 0 when HasChanges is false,
            // matching the two-residual case.
            var p = CurveEvaluator.FirstVector(Point, GetDocument().AuxiliaryData).ToVector3D();
            if (!GetDocument().HasChanges) {
                p.Z = 0;
            }
            return TransformationFactory.FromOrientation(GetOrientation()) * new Translation(p);
        }

        #endregion

        #region ConvertToSurrogate

        public override SketchItemSurrogate ConvertToSurrogate () {
            return new PointOnConstraintSurrogate(this);
        }

        #endregion

        #region ICloneable Members

        public override object Clone () {
            return new PointOnConstraint(this);
        }

        #endregion

        internal override Constraint CreateConstraint (SketchCurve a, SketchCurve b = null) {
            SketchPoint ss;
            SketchCurve o;
            if (a is SketchPoint) {
                ss = a as SketchPoint;
                o = b;
            } else {
                // When a is not a SketchPoint, b is taken as the point. The as cast gives null if
                // b is not a SketchPoint either.
                ss = b as SketchPoint;
                o = a;
            }
            return
                new PointOnConstraint(GetDocument(), ss, o);
        }
    }

}
