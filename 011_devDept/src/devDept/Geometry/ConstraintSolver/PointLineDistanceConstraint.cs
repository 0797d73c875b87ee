/*
 * Constrains the distance from a sketch point to a line to equal the constraint's value. The point
 * is entity 0 and the line is entity 1, and CreateConstraint puts them in that order whichever is
 * passed first. GetResiduals gives the solver one equation built from the expression vectors of
 * the point and of the line's first two vectors. BuildTransformation uses plain Vector3D positions
 * of the same entities. A variant enum is kept with copies and is serialized under the key
 * "MinusDirection".
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using devDept.Serialization;

namespace devDept.Geometry.ConstraintSolver {

    /// <summary>
    ///   Distance constraint between a point and a line.
    /// </summary>
    [Serializable]
    public
    class PointLineDistanceConstraint : ValueConstraint {

        #region constructors

        /// <summary>
        /// The variant lives in this class's own field, so the copy sets it explicitly for Clone to
        /// keep it.
        /// </summary>
        protected PointLineDistanceConstraint (PointLineDistanceConstraint another) : base(another)
            => SetVariant(another.GetVariant());

        #endregion

        #region Constructors

        internal PointLineDistanceConstraint (Sketch sketch) : base(sketch) {
            
        }

        /// <summary>
        /// The target distance starts at 1, not at the current distance. entity1 must be the point
        /// and entity2 the line, because Point and Line read entities by index.
        /// </summary>
        internal PointLineDistanceConstraint (Sketch sketch, SketchCurve entity1, SketchCurve entity2) : base(sketch) {
            this.AddEntity(entity1);
            this.AddEntity(entity2);
            SetValue(1);
            SetDefaultName();
            SetDescription();
        }

        #region Serialization

        /// <summary>
        ///   Initializes a new instance of the <see cref = "PointLineDistanceConstraint" /> class with serialized data.
        /// </summary>
        /// <param name = "info">The <see cref = "System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the entity to be
        ///   deserialized.</param>
        /// <param name = "context">The <see cref = "System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected PointLineDistanceConstraint (SerializationInfo info, StreamingContext context) : base(info, context) {
            // Reads the variant under the same key that GetObjectData writes, so the two keys must
            // stay in step.
            SetVariant((Constraint.ConstraintVariant) info.GetValue("MinusDirection", typeof (Constraint.ConstraintVariant)));
        }

        #endregion

        private Constraint.ConstraintVariant variant;
        internal Constraint.ConstraintVariant GetVariant () => variant;
        internal void SetVariant (Constraint.ConstraintVariant value) => variant = value;
        internal override Enum GetEnumValue() => GetVariant();
        /// <summary>
        /// The cast throws InvalidCastException when the value belongs to another enum type.
        /// </summary>
        internal override void SetEnumValue(Enum value) => SetVariant((Constraint.ConstraintVariant) value);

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

        public SketchCurve Line {
            get {
                return GetEntity(1);
            }
            set {
                SetEntity(1, value);
            }
        }

        #endregion

        #region Conversion from 2D

        internal ExpVector GetPointVector () => CurveEvaluator.FirstVector(Point, GetDocument().AuxiliaryData);
        /// <summary>
        /// Each call enumerates the line's vectors again and takes index 0, while the next accessor
        /// takes index 1, so the line must yield at least two vectors.
        /// </summary>
        internal ExpVector GetLineStartVector () => CurveEvaluator.EnumerateVectors(Line, GetDocument().AuxiliaryData).ToArray()[0];
        internal ExpVector GetLineEndVector () => CurveEvaluator.EnumerateVectors(Line, GetDocument().AuxiliaryData).ToArray()[1];

        /// <summary>
        /// These positions are evaluated with a null vector set, unlike the Get...Vector methods,
        /// and only BuildTransformation uses them.
        /// </summary>
        private Vector3D p => CurveEvaluator.FirstVector(Point, null).ToVector3D();
        private Vector3D l1 => CurveEvaluator.EnumerateVectors(Line, null).ToArray()[0].ToVector3D();
        private Vector3D l2 => CurveEvaluator.EnumerateVectors(Line, null).ToArray()[1].ToVector3D();

        #endregion

        #region Equation

        internal override IEnumerable<Scalar> GetResiduals () {
            // One residual, which is zero when the point-to-line distance equals the value
            // parameter. HasChanges is passed on to the distance routine.
            yield return VectorMath3.PointLineDistance(GetPointVector(), GetLineStartVector(), GetLineEndVector(), GetDocument().HasChanges) - (Scalar) valueParam;
        }

        #endregion

        #region Solver Constraint

        /// <summary>
        /// Reads each position into a local once, so every enumeration runs a single time before
        /// the transformation is built.
        /// </summary>
        private protected override Transformation BuildTransformation () {
            Vector3D l1 = this.l1;
            Vector3D l2 = this.l2;
            Vector3D p = this.p;
            
            return PointLineTransformation(l1, l2, p, GetOrientation());
        }

        #endregion

        #region ConvertToSurrogate

        public override SketchItemSurrogate ConvertToSurrogate () {
            return new PointLineDistanceConstraintSurrogate(this);
        }

        #endregion

        #region ICloneable Members

        public override object Clone () {
            return new PointLineDistanceConstraint(this);
        }

        #endregion

        /// <summary>
        /// Makes the point entity 0: if a is a SketchPoint the order stays (a, b), otherwise it
        /// becomes (b, a) without checking b.
        /// </summary>
        internal override Constraint CreateConstraint (SketchCurve a, SketchCurve b = null) {
            if (a is SketchPoint) {
                return new PointLineDistanceConstraint(GetDocument(), a, b);
            }
            return new PointLineDistanceConstraint(GetDocument(), b, a);
        }

        public override void GetObjectData (SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            info.AddValue("MinusDirection", GetVariant());
        }

    }

}
