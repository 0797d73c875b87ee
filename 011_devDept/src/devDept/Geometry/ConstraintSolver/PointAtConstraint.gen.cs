using System;
using System.Runtime.Serialization;
namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// Constraint between a SketchPoint and a SketchArc that imposes the Point to be located at the Angle expressed by one of its Boundaries.
    /// </summary>
    [Serializable]
    public class PointAtConstraint : PointOnConstraint
    {
        protected PointAtConstraint(PointOnConstraint another) : base(another) { }

        internal PointAtConstraint(Sketch model) : base(model)
        {
        }

        /// <summary>
        /// The base is told Reference is false, and the given value is stored as the boundary angle
        /// the point must sit at.
        /// </summary>
        internal PointAtConstraint(Sketch model, SketchCurve item1, SketchCurve item2, double value) : base(model, item1, item2, false)
        {
            SetValue(value);
        }

        protected PointAtConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        /// <summary>
        /// Gets or sets <see cref="PointOnConstraint"/> is reference.
        /// Always returns false
        /// </summary>
        public override bool Reference
        {
            // This constraint always drives geometry, so assigning true is turned into false and
            // reading never reports reference.
            get { return false; }
            set { base.Reference = false; }
        }

        /// <inheritdoc />
        public override devDept.Serialization.SketchItemSurrogate ConvertToSurrogate()
        {
            return new devDept.Serialization.PointAtConstraintSurrogate(this);
        }

        public override object Clone()
        {
            return new PointAtConstraint(this);
        }

        /// <summary>
        /// The point must be the first item, so the arguments are swapped when item1 is not a
        /// SketchPoint; the current Value is carried over.
        /// </summary>
        internal override Constraint CreateConstraint(SketchCurve item1, SketchCurve item2 = null)
        {
            PointAtConstraint result;
            if (item1 is SketchPoint)
                result = new PointAtConstraint(GetDocument(), item1, item2, valueParam.GetValue());
            else
                result = new PointAtConstraint(GetDocument(), item2, item1, valueParam.GetValue());

            return result;
        }
    }
}
