/*
 * Keeps the distance between two points, or the length of one line, equal to the value parameter.
 * The private P and p helpers choose the two ends: vectors 0 and 1 of a line, or vector 0 of each
 * of two points. GetResiduals turns the expression vectors into one magnitude equation.
 * BuildTransformation uses plain positions of the same ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using devDept.Serialization;

namespace devDept.Geometry.ConstraintSolver {

    /// <summary>
    ///   Distance constraint between two points or one line.
    /// </summary>
    [Serializable]
    public
    class PointsDistanceConstraint : ValueConstraint {

        internal AxisKind2? axisKind;

        #region constructors

        protected PointsDistanceConstraint (PointsDistanceConstraint another) : base(another) {
        }

        #endregion

        #region Constructors

        internal PointsDistanceConstraint (Sketch sketch) : base(sketch) {

        }

        /// <summary>
        /// Two-point form. Unlike the single-line form below, it calls SetCurrentValue before
        /// SetDescription.
        /// </summary>
        internal PointsDistanceConstraint (Sketch sketch, SketchCurve entity1, SketchCurve entity2) : base(sketch) {
            this.AddEntity(entity1);
            this.AddEntity(entity2);
            SetCurrentValue();
            SetDescription();
        }

        /// <summary>
        /// Single-line form: the distance is the line's length, and this constructor sets no value.
        /// </summary>
        internal PointsDistanceConstraint (Sketch sketch, SketchCurve entity1) : base(sketch) {
            this.AddEntity(entity1);
            SetDescription();
        }

        #region Serialization

        /// <summary>
        ///   Initializes a new instance of the <see cref = "PointsDistanceConstraint" /> class with serialized data.
        /// </summary>
        /// <param name = "info">The <see cref = "System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the entity to be
        ///   deserialized.</param>
        /// <param name = "context">The <see cref = "System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected PointsDistanceConstraint (SerializationInfo info, StreamingContext context) : base(info, context) {
        }

        #endregion

        #endregion

        internal ExpVector GetStartVector () => P(0, GetDocument().AuxiliaryData);
        internal ExpVector GetEndVector () => P(1, GetDocument().AuxiliaryData);


        #region Equation

        internal override IEnumerable<Scalar> GetResiduals () {
            // The residual is zero when the distance from the first end to the second equals the
            // value parameter.
            yield return (GetEndVector() - GetStartVector()).Magnitude() - (Scalar) valueParam;
        }

        #endregion

        #region Conversion from 2D

        /// <summary>
        /// n selects the end: for a line it indexes the line's vectors, and for two points it
        /// indexes the entities. Returns null when neither Is check holds.
        /// </summary>
        private ExpVector P (int n, IVectorSet plane) {
            if (Is<SketchLine>(1)) {
                return CurveEvaluator.VectorAtIndex(GetEntity<SketchLine>(0), n, plane);
            }
            if (Is<SketchPoint>(2)) {
                return CurveEvaluator.VectorAtIndex(GetEntity<SketchPoint>(n), 0, plane);
            }
            return null;
        }

        /// <summary>
        /// Makes the same selection as P but returns Vector3D positions, and returns the zero
        /// vector instead of null.
        /// </summary>
        private Vector3D p (int n, IVectorSet plane) {
            if (Is<SketchLine>(1)) {
                return CurveEvaluator.PositionAtIndex(GetEntity<SketchLine>(0), n, plane);
            }
            if (Is<SketchPoint>(2)) {
                return CurveEvaluator.PositionAtIndex(GetEntity<SketchPoint>(n), 0, plane);
            }
            return new Vector3D();
        }

        #endregion

        #region Solver Constraint

        private protected override Transformation BuildTransformation () {
            // The positions are read with a null vector set, while the transformation receives the
            // auxiliary data.
            Vector3D p1 = p(0, null);
            Vector3D p2 = p(1, null);
            return PointsTransformation(p1, p2, GetDocument().AuxiliaryData);
        }

        #endregion

        #region ConvertToSurrogate

        public override SketchItemSurrogate ConvertToSurrogate () {
            return new PointsDistanceConstraintSurrogate(this);
        }

        #endregion

        #region ICloneable Members

        public override object Clone () {
            return new PointsDistanceConstraint(this);
        }

        #endregion
    }

}
