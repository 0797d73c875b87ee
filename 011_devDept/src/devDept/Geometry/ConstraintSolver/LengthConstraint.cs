using System;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// The length of one line: the distance between its two ends.
    /// </summary>
    [Serializable]
    public class LengthConstraint : PointsDistanceConstraint
    {
        protected LengthConstraint(LengthConstraint another) : base(another)
        {
        }

        internal LengthConstraint(Sketch sketch) : base(sketch)
        {
        }

        /// <summary>Holds the line at its current length.</summary>
        internal LengthConstraint(Sketch sketch, SketchLine line) : base(sketch, line)
        {
            SetCurrentValue();
        }

        protected LengthConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override object Clone()
        {
            return new LengthConstraint(this);
        }

        public override devDept.Serialization.SketchItemSurrogate ConvertToSurrogate()
        {
            return new devDept.Serialization.LengthConstraintSurrogate(this);
        }
    }
}
