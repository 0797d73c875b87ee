/*
 * Defines coincident and collinear sketch constraints, each of which yields Scalar residual
 * expressions that are all zero when the constraint holds. Both kinds read their two entities by
 * index from the base Constraint. They evaluate those entities' points with
 * CurveEvaluator.VectorAtIndex, using the owning document's AuxiliaryData, and build the residuals
 * from coordinate differences. Each kind converts to its own serialization surrogate and clones
 * through its protected copy constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    [Serializable]
    public class CoincidentConstraint : Constraint
    {
        protected CoincidentConstraint(CoincidentConstraint another) : base(another) {}

        internal CoincidentConstraint(Sketch a) : base(a) { }
        /// <summary>
        /// Adds b before c, so b becomes entity 0 (FirstPoint) and c becomes entity 1
        /// (SecondPoint); the getters depend on this order.
        /// </summary>
        internal CoincidentConstraint(Sketch a, SketchCurve b, SketchCurve c) : base(a)
        {
            base.AddEntity(b);
            base.AddEntity(c);
        }

        #region "Serialization"
        protected CoincidentConstraint(SerializationInfo info, StreamingContext context) : base(info, context) {}
        #endregion

        public SketchPoint FirstPoint
        {
            get { return (SketchPoint)GetEntity(0); }
            set { SetEntity(0, value); }
        }
        public SketchPoint SecondPoint
        {
            get { return (SketchPoint)GetEntity(1); }
            set { SetEntity(1, value); }
        }
        /// <summary>
        /// Yields one difference per coordinate, so points (1,2) and (1,5) give 0 and -3. The z
        /// difference is yielded only while the document's HasChanges is true, so a caller gets
        /// either two or three residuals.
        /// </summary>
        internal override IEnumerable<Scalar> GetResiduals() 
        {
            ExpVector vectorP = CurveEvaluator.VectorAtIndex(FirstPoint, 0, GetDocument().AuxiliaryData);
            ExpVector vectorA = CurveEvaluator.VectorAtIndex(SecondPoint, 0, GetDocument().AuxiliaryData);

            yield return vectorP.x - vectorA.x;
            yield return vectorP.y - vectorA.y;
            if (GetDocument().HasChanges)
                yield return vectorP.z - vectorA.z;
        }
        /// <summary>
        /// Compares a with FirstPoint using ==; any other argument, even one that is neither point,
        /// gets FirstPoint back.
        /// </summary>
        internal SketchCurve GetOtherPoint(SketchCurve a)
        {
            if(FirstPoint == a)
                return SecondPoint;
            else
                return FirstPoint;
        }


        #region "Importer / Exporter"
        public override Serialization.SketchItemSurrogate ConvertToSurrogate()
        {
            return new Serialization.CoincidentConstraintSurrogate(this);
        }
        #endregion
        #region ICloneable Members

        public override Object Clone()
        {
            return new CoincidentConstraint(this);
        }

        #endregion
    }

    [Serializable]
    public class CollinearConstraint : Constraint
    {
        protected CollinearConstraint(CollinearConstraint another) : base(another) {}

        internal CollinearConstraint(Sketch a) : base(a) { }
        internal CollinearConstraint(Sketch a, SketchCurve b, SketchCurve c)
            : base(a)
        {
            base.AddEntity(b);
            base.AddEntity(c);
        }

        #region "Serialization"
        protected CollinearConstraint(SerializationInfo info, StreamingContext context) : base(info, context) {}
        #endregion

        /// <summary>
        /// Uses only the z parts of cross products, so just x and y matter. The first residual is
        /// zero when the two lines are parallel, and the second is zero when line a's second point
        /// lies on line b. Example: a from (0,0) to (2,0) and b from (3,0) to (5,0) give
        /// a1=b1=(-2,0) and s=(-3,0), so both residuals are 0.
        /// </summary>
        internal override IEnumerable<Scalar> GetResiduals() 
        {
             SketchCurve a = GetEntity<SketchLine>(0);
             SketchCurve b = GetEntity<SketchLine>(1);

             ExpVector a1 = CurveEvaluator.VectorAtIndex(a, 0, GetDocument().AuxiliaryData) - CurveEvaluator.VectorAtIndex(a, 1, GetDocument().AuxiliaryData);
             ExpVector b1 = CurveEvaluator.VectorAtIndex(b, 0, GetDocument().AuxiliaryData) - CurveEvaluator.VectorAtIndex(b, 1, GetDocument().AuxiliaryData);

             ExpVector s = CurveEvaluator.VectorAtIndex(a, 1, GetDocument().AuxiliaryData) - CurveEvaluator.VectorAtIndex(b, 1, GetDocument().AuxiliaryData);

             yield return ExpVector.Cross(a1, b1).z;
             yield return ExpVector.Cross(b1, s).z;
        } 

        #region "Importer / Exporter"
        public override Serialization.SketchItemSurrogate ConvertToSurrogate()
        {
            return new Serialization.CollinearConstraintSurrogate(this);
        }
        #endregion

        /// <summary>
        /// Builds a new collinear constraint on this constraint's document, keeping the two curves
        /// in the order they were passed.
        /// </summary>
        internal override Constraint CreateConstraint(SketchCurve sketchCurve, SketchCurve sketchCurve_2)
        {
            return new CollinearConstraint(GetDocument(), sketchCurve, sketchCurve_2);
        }


        #region ICloneable Members

        /// <summary>
        /// Uses the protected copy constructor, which passes this instance to the base Constraint
        /// copy constructor.
        /// </summary>
        public override Object Clone()
        {
            return new CollinearConstraint(this);
        }

        #endregion
    }
}
