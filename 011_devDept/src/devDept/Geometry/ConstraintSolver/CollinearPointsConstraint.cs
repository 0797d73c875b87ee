/*
 * Holds three sketch points on one line by giving a single residual: the angle of the start-to-mid
 * direction minus the angle of the mid-to-end direction, both taken in the local plane. Entities
 * are stored in the order given, and index 2 is read as the end point through EvaluateAt.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    [Serializable]
    public class CollinearPointsConstraint : HVConstraint
    {
        internal CollinearPointsConstraint(Sketch manager)
            : base(manager)
        {
        }

        /// <summary>
        /// Argument order fixes entity indices 0, 1 and 2, so curve3 becomes the end point in the
        /// residual.
        /// </summary>
        internal CollinearPointsConstraint(Sketch manager, SketchCurve curve1, SketchCurve curve2, SketchCurve curve3)
            : base(manager)
        {
            AddEntity(curve1);
            AddEntity(curve2);
            AddEntity(curve3);
        }

        protected CollinearPointsConstraint(CollinearPointsConstraint another)
            : base(another)
        {
        }

        protected CollinearPointsConstraint(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        internal ExpVector GetEndPointVector()
        {
            // The end point is read from the document's AuxiliaryData vector set.
            return EvaluateAt(2, GetDocument().AuxiliaryData);
        }

        internal override IEnumerable<Scalar> GetResiduals()
        {
            // Each point is moved into the local plane frame, so the residual uses only that
            // plane's x and y.
            ExpVector start0 = TransformationFactory.ChangeCsName(GetLocalPlane(), GetStartPoint());
            ExpVector mid0 = TransformationFactory.ChangeCsName(GetLocalPlane(), GetMidPoint());
            ExpVector end0 = TransformationFactory.ChangeCsName(GetLocalPlane(), GetEndPointVector());
            // Zero when start->mid and mid->end point the same way. For example, start (0,0),
            // mid (2,1) and end (4,2) give 0.
            yield return Scalar.Atan2(mid0.y - start0.y, mid0.x - start0.x) - Scalar.Atan2(end0.y - mid0.y, end0.x - mid0.x);
        }

        internal override ExpVector EvaluateAt(int i, IVectorSet context)
        {
            // Index i selects an added entity, read as a SketchPoint.
            return CurveEvaluator.FirstVector(GetEntity<SketchPoint>(i), context);
        }

        #region ICloneable Members

        public override object Clone()
        {
            return new CollinearPointsConstraint(this);
        }

        #endregion

        #region ISurrogable Members

        public override Serialization.SketchItemSurrogate ConvertToSurrogate()
        {
            return new Serialization.CollinearPointsConstraintSurrogate(this);
        }

        #endregion
    }
}
