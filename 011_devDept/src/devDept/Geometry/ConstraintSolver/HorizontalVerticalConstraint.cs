using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// Keeps a line, or the segment between two points, along one axis of the sketch plane.
    /// </summary>
    [Serializable]
    public abstract class AxisAlignedConstraint : HVConstraint
    {
        internal AxisAlignedConstraint(Sketch model, SketchLine line) : base(model)
        {
            AddEntity(line);
        }

        internal AxisAlignedConstraint(Sketch model, SketchPoint point1, SketchPoint point2) : base(model)
        {
            AddEntity(point1);
            AddEntity(point2);
        }

        protected AxisAlignedConstraint(AxisAlignedConstraint another) : base(another)
        {
        }

        protected AxisAlignedConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>The two end points: those of the line, or the two points.</summary>
        internal void GetEnds(out ExpVector start, out ExpVector end)
        {
            if (GetEntity(0) is SketchLine line)
            {
                start = line.StartPoint.ToExpVector();
                end = line.EndPoint.ToExpVector();
            }
            else
            {
                start = GetEntity<SketchPoint>(0).ToExpVector();
                end = GetEntity<SketchPoint>(1).ToExpVector();
            }
        }
    }

    /// <summary>Keeps a line, or two points, along the X axis of the sketch plane.</summary>
    [Serializable]
    public class HorizontalConstraint : AxisAlignedConstraint
    {
        internal HorizontalConstraint(Sketch model, SketchLine line) : base(model, line)
        {
        }

        internal HorizontalConstraint(Sketch model, SketchPoint point1, SketchPoint point2) : base(model, point1, point2)
        {
        }

        protected HorizontalConstraint(HorizontalConstraint another) : base(another)
        {
        }

        protected HorizontalConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        internal override IEnumerable<Scalar> GetResiduals()
        {
            GetEnds(out ExpVector start, out ExpVector end);
            yield return end.y - start.y;
        }

        public override object Clone()
        {
            return new HorizontalConstraint(this);
        }
    }

    /// <summary>Keeps a line, or two points, along the Y axis of the sketch plane.</summary>
    [Serializable]
    public class VerticalConstraint : AxisAlignedConstraint
    {
        internal VerticalConstraint(Sketch model, SketchLine line) : base(model, line)
        {
        }

        internal VerticalConstraint(Sketch model, SketchPoint point1, SketchPoint point2) : base(model, point1, point2)
        {
        }

        protected VerticalConstraint(VerticalConstraint another) : base(another)
        {
        }

        protected VerticalConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        internal override IEnumerable<Scalar> GetResiduals()
        {
            GetEnds(out ExpVector start, out ExpVector end);
            yield return end.x - start.x;
        }

        public override object Clone()
        {
            return new VerticalConstraint(this);
        }
    }
}
